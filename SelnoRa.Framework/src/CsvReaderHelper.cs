/*
 * Parses the whole file during construction through the base reader, with a header expected, and
 * appends each later row's field list in file order.
 */
using System.Collections.Generic;
using System.IO;

namespace SelnoRa.Framework
{
    // Reads a whole CSV file with a header line and keeps every row.
    public class CsvReaderHelper : CsvReader
    {
        private readonly List<List<string>> _rows = new List<List<string>>();

        public CsvReaderHelper(string fileName) : base(true)
        {
            using (StreamReader reader = new StreamReader(fileName))
                ReadCsvStream(reader, null);
        }

        public List<string>[] Data { get { return _rows.ToArray(); } }

        protected override bool NewLine(int index, List<string> fields, object userData)
        {
            _rows.Add(fields);
            // Returning true keeps the base loop reading until the file ends.
            return true;
        }
    }
}
