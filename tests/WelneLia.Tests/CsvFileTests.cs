/*
 * Writes one row holding a value with a comma, one with embedded quotes, one plain value and one
 * empty value, then reads it back. Values that need quoting are wrapped in quotes with their inner
 * quotes doubled, and plain and empty values are written bare. The row it reads into already holds
 * five values, so the test also checks that ReadRow replaces them.
 */
using System.IO;
using WelneLia.Helpers;
using Xunit;

namespace WelneLia.Tests
{
    public class CsvFileTests
    {
        [Fact]
        public void QuotedValuesAreWrittenAndReadBack()
        {
            var stream = new MemoryStream();
            var row = new CsvRow { "CN=Doe\\, Jane", "say \"hi\"", "plain", "" };
            using (var writer = new CsvFileWriter(stream))
            {
                writer.WriteRow(row);
            }
            Assert.Equal("\"CN=Doe\\, Jane\",\"say \"\"hi\"\"\",plain,", row.LineText);

            var read = new CsvRow { "left", "over", "from", "before", "extra" };
            using (var reader = new CsvFileReader(new MemoryStream(stream.ToArray())))
            {
                Assert.True(reader.ReadRow(read));
                Assert.False(reader.ReadRow(new CsvRow()));
            }
            Assert.Equal(new[] { "CN=Doe\\, Jane", "say \"hi\"", "plain", "" }, read.ToArray());
        }
    }
}
