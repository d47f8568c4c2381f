/*
 * Reads comma-separated rows from a stream for DBManager.UploadCSV, one line per row. A cell in
 * double quotes may hold commas, and two double quotes inside such a cell stand for one.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GALVILOR.DAL
{
    public class CsvRow : List<string>
    {
        /// <summary>
        /// The line the cells were read from, as it stood in the file.
        /// </summary>
        public string LineText { get; set; }
    }

    public class CsvFileReader : StreamReader
    {
        public CsvFileReader(Stream stream) : base(stream)
        {
        }

        /// <summary>
        /// Replaces the cells of row with those of the next line; returns false when no line is
        /// left. For example the line 1,"a,""b""" gives the cells 1 and a,"b".
        /// </summary>
        public bool ReadRow(CsvRow row)
        {
            row.Clear();
            row.LineText = ReadLine();
            if (row.LineText == null)
                return false;

            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < row.LineText.Length; i++)
            {
                char c = row.LineText[i];
                if (c == '"' && quoted && i + 1 < row.LineText.Length && row.LineText[i + 1] == '"')
                {
                    cell.Append('"');
                    i++;
                }
                else if (c == '"')
                    quoted = !quoted;
                else if (c == ',' && !quoted)
                {
                    row.Add(cell.ToString());
                    cell.Clear();
                }
                else
                    cell.Append(c);
            }
            row.Add(cell.ToString());
            return true;
        }
    }
}
