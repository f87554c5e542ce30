/*
 * Checks that LogWriterHelper.WriteLog moves a log to an archive once it has grown too large, and
 * that it can still write while another reader holds the file open. Each test uses its own
 * GUID-named file under Logs, so archives from other runs cannot match.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using WelneLia.Helpers;
using Xunit;

namespace WelneLia.Tests
{
    public class LogWriterTests
    {
        [Fact]
        public void ALogIsArchivedOncePastLogFileSize()
        {
            string logs = HeatApplicationFolder.Value() + "Logs";
            Directory.CreateDirectory(logs);
            string name = "Roll" + Guid.NewGuid().ToString("N");
            string path = Path.Combine(logs, name + ".txt");

            LogWriterHelper.WriteLog(path, "first");
            // One MiB is appended around the helper, so the file is already over the size limit
            // before the second write, as long as the limit is no more than that.
            File.AppendAllText(path, new string('x', 1024 * 1024));
            LogWriterHelper.WriteLog(path, "second");

            // The archive keeps the log's name followed by "_" and a suffix; Single requires
            // exactly one archive.
            string[] archived = Directory.GetFiles(logs, name + "_*.txt");
            Assert.Contains("Message :first", File.ReadAllText(Assert.Single(archived)));
            string current = File.ReadAllText(path);
            Assert.Contains("Message :second", current);
            Assert.DoesNotContain("first", current);
        }

        [Fact]
        public async Task ALogIsWrittenWhileAViewerHoldsItOpen()
        {
            string logs = HeatApplicationFolder.Value() + "Logs";
            Directory.CreateDirectory(logs);
            string path = Path.Combine(logs, "Viewed" + Guid.NewGuid().ToString("N") + ".txt");
            LogWriterHelper.WriteLog(path, "first");

            // FileShare.ReadWrite lets the writer still open the file while this reader holds it.
            using (var viewer = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                Task write = Task.Run(() => LogWriterHelper.WriteLog(path, "second"));
                // A write that waits for the viewer to let go is still running after ten seconds.
                Assert.Same(write, await Task.WhenAny(write, Task.Delay(TimeSpan.FromSeconds(10))));
                // The reader has not read anything yet, so ReadToEnd returns the whole file,
                // including the line written while it was open.
                Assert.Contains("Message :second", new StreamReader(viewer).ReadToEnd());
            }
        }
    }
}
