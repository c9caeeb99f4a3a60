/*
 * Supplies a MIME part body from a string, encoded as UTF-8 into a memory stream that Dispose
 * releases.
 */
using System.Text;

namespace Krystalware.UploadHelper
{
    public class StringMimePart : MimePart
    {
        private System.IO.Stream _data;

        public string StringData
        {
            set { _data = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(value)); }
        }

        public override System.IO.Stream Data
        {
            get { return _data; }
        }

        public override void Dispose()
        {
            if (_data != null)
                _data.Dispose();
            // Nulling the field makes a repeated Dispose do nothing.
            _data = null;
        }
    }
}
