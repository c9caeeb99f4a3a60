/*
 * Parses a whitespace-separated text table and passes each data row, as a list of strings, to the
 * subclass's NewLine, which stops the reading by returning false. The header line sets Headers and
 * decides how rows are split, and GetValue finds a cell in a row by its header name.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SelnoRa.Framework
{
    // Reads a text table whose first line names the columns. Where every header starts on a
    // multiple of the column width the rows are cut at those widths, otherwise at white space.
    public abstract class SpacedColumnReader
    {
        public enum ColumnType { Pandora }

        private readonly int _width;
        private bool _fixedWidth;

        protected SpacedColumnReader(ColumnType type, int width)
        {
            _width = width;
            Headers = new List<string>();
        }

        protected List<string> Headers { get; private set; }

        protected void ReadScStream(TextReader reader)
        {
            string line;
            bool headerRead = false;
            while ((line = reader.ReadLine()) != null)
            {
                // Blank lines are skipped both before and after the header.
                if (line.Trim().Length == 0)
                    continue;
                if (!headerRead)
                {
                    Headers = SplitSpaced(line);
                    _fixedWidth = IsFixedWidth(line);
                    headerRead = true;
                    continue;
                }
                List<string> row = _fixedWidth ? SplitFixed(line) : SplitSpaced(line);
                if (!NewLine(row, null))
                    break;
            }
        }

        private bool IsFixedWidth(string line)
        {
            // Example with width 10: headers starting at columns 0, 10 and 20 pass, while a header
            // starting at column 6 fails.
            for (int i = 0; i < line.Length; i++)
                if (line[i] != ' ' && (i == 0 || line[i - 1] == ' ') && i % _width != 0)
                    return false;
            return true;
        }

        private static List<string> SplitSpaced(string line)
        {
            return new List<string>(line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
        }

        private List<string> SplitFixed(string line)
        {
            List<string> row = new List<string>();
            // Each row gets exactly one cell per header: cells past the end of the line are "",
            // and text beyond the last header's width is dropped.
            for (int i = 0; i < Headers.Count; i++)
            {
                int start = i * _width;
                row.Add(start < line.Length ? line.Substring(start, Math.Min(_width, line.Length - start)).Trim() : "");
            }
            return row;
        }

        protected string GetValue(List<string> row, string header)
        {
            int ix = Headers.IndexOf(header);
            // Returns null when the header is unknown or when a spaced row has fewer cells than
            // there are headers; if a header name appears twice, the first one is used.
            return ix >= 0 && ix < row.Count ? row[ix] : null;
        }

        protected abstract bool NewLine(List<string> row, object userData);
    }
}
