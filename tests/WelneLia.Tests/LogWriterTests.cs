using System;
using System.IO;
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
            File.AppendAllText(path, new string('x', 1024 * 1024));
            LogWriterHelper.WriteLog(path, "second");

            string[] archived = Directory.GetFiles(logs, name + "_*.txt");
            Assert.Contains("Message :first", File.ReadAllText(Assert.Single(archived)));
            string current = File.ReadAllText(path);
            Assert.Contains("Message :second", current);
            Assert.DoesNotContain("first", current);
        }
    }
}
