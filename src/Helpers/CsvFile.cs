using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace WelneLia.Helpers
{
    /// <summary>
    /// A row of field values. LineText holds the raw text of the line last read into or written
    /// from the row.
    /// </summary>
    public class CsvRow : List<string>
    {
        public string LineText { get; set; }
    }
    public class CsvFileWriter : StreamWriter
    {
        public CsvFileWriter(Stream stream)
            : base(stream)
        {
        }
        public CsvFileWriter(string filename)
            : base(filename)
        {
        }

        /// <summary>
        /// Writes a single row to a CSV file.
        /// </summary>
        /// <param name="row">The row to be written</param>
        public void WriteRow(CsvRow row)
        {
            // Values must not be null, since each one is searched for quotes and commas. A value
            // a"b,c is written as "a""b,c"; a value with neither character is written as it is.
            StringBuilder builder = new StringBuilder();
            bool firstColumn = true;
            foreach (string value in row)
            {
                // Add separator if this isn't the first value
                if (!firstColumn)
                    builder.Append(',');
                // Implement special handling for values that contain comma or quote
                // Enclose in quotes and double up any double quotes
                if (value.IndexOfAny(new char[] { '"', ',' }) != -1)
                    builder.AppendFormat("\"{0}\"", value.Replace("\"", "\"\""));
                else
                    builder.Append(value);
                firstColumn = false;
            }
            // LineText is set before writing, so the caller can see the exact text sent to the
            // stream.
            row.LineText = builder.ToString();
            WriteLine(row.LineText);
        }
    }
    public class CsvFileReader : StreamReader
    {
        public CsvFileReader(Stream stream)
        : base(stream)
        {
        }
        public CsvFileReader(string filename)
        : base(filename)
        {
        }

        /// <summary>
        /// Reads a row of data from a CSV file
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool ReadRow(CsvRow row)
        {
            // ReadLine gives null at end of stream. An empty line also returns false, so a blank
            // line in the middle of a file ends reading just as the end of the file does.
            row.LineText = ReadLine();
            if (String.IsNullOrEmpty(row.LineText))
                return false;

            int pos = 0;
            // Counts the fields filled. Entries already in the row are overwritten and extras are
            // removed below, so one CsvRow can be reused for every line.
            int rows = 0;

            // The loop ends when no comma follows a value. A comma at the end of the line brings
            // one more pass, which reads the empty last field.
            while (pos <= row.LineText.Length)
            {

                string value;

                // Special handling for quoted field
                if (pos < row.LineText.Length && row.LineText[pos] == '"')
                {
                    // Skip initial quote
                    pos++;

                    // Parse quoted value
                    int start = pos;
                    // A quote that is never closed takes the rest of the line as the value.
                    while (pos < row.LineText.Length)
                    {
                        // Test for quote character
                        if (row.LineText[pos] == '"')
                        {
                            // Found one
                            pos++;

                            // If two quotes together, keep one
                            // Otherwise, indicates end of value
                            if (pos >= row.LineText.Length || row.LineText[pos] != '"')
                            {
                                // Steps back onto the closing quote so the substring below stops
                                // before it; the skip loop after the field then moves past it. For
                                // "a""b",c the value spans a""b and becomes a"b.
                                pos--;
                                break;
                            }
                        }
                        pos++;
                    }
                    value = row.LineText.Substring(start, pos - start);
                    value = value.Replace("\"\"", "\"");
                }
                else
                {
                    // Parse unquoted value
                    int start = pos;
                    while (pos < row.LineText.Length && row.LineText[pos] != ',')
                        pos++;
                    value = row.LineText.Substring(start, pos - start);
                }

                // Add field to list
                if (rows < row.Count)
                    row[rows] = value;
                else
                    row.Add(value);
                rows++;

                // Eat up to and including next comma
                while (pos < row.LineText.Length && row.LineText[pos] != ',')
                    pos++;
                if (pos < row.LineText.Length)
                    pos++;
                else
                    break;
            }
            // Delete any unused items
            while (row.Count > rows)
                row.RemoveAt(rows);

            // Return true if any columns read
            return (row.Count > 0);
        }

    }
}
