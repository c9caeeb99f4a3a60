using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SelnoRa.Framework
{
    // Reads comma-separated text: '#' lines are comments, the first other line is the header (when
    // asked for) and every further line a row of trimmed fields, padded to the header's length.
    public abstract class CsvReader
    {
        private readonly bool _hasHeader;

        protected CsvReader(bool hasHeader)
        {
            _hasHeader = hasHeader;
            Headers = new List<string>();
        }

        public List<string> Headers { get; private set; }

        public void ReadCsvStream(TextReader reader, object userData)
        {
            Headers = new List<string>();
            bool headerRead = !_hasHeader;
            int row = 0;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;
                if (line.StartsWith("#"))
                {
                    if (!NewComment(line, userData))
                        break;
                    continue;
                }
                List<string> fields = Split(line);
                if (!headerRead)
                {
                    Headers = fields;
                    headerRead = true;
                    continue;
                }
                while (fields.Count < Headers.Count)
                    fields.Add("");
                if (!NewLine(row++, fields, userData))
                    break;
            }
        }

        // A field that starts with a double quote may hold commas up to its closing quote; ""
        // inside it stands for one quote. A quote elsewhere is plain text.
        private static List<string> Split(string line)
        {
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"')
                    field.Append(line[++i]);
                else if (line[i] == '"' && (quoted || field.ToString().Trim().Length == 0))
                    quoted = !quoted;
                else if (line[i] == ',' && !quoted)
                {
                    fields.Add(field.ToString().Trim());
                    field.Clear();
                }
                else
                    field.Append(line[i]);
            }
            fields.Add(field.ToString().Trim());
            return fields;
        }

        protected virtual bool NewComment(string line, object userData)
        {
            return true;
        }

        protected abstract bool NewLine(int index, List<string> fields, object userData);
    }
}
