/*
 * Wraps a caller-supplied stream as this MIME part's data and disposes that stream when the part
 * is disposed.
 */
using System.IO;

namespace Krystalware.UploadHelper
{
    public class StreamMimePart : MimePart
    {
        private Stream _data = null;

        public void SetStream(Stream stream)
        {
            _data = stream;
        }

        public override Stream Data
        {
            get { return _data; }
        }

        public override void Dispose()
        {
            if (_data != null)
                _data.Dispose();
            // After disposal, Data returns null and a second Dispose does nothing.
            _data = null;
        }
    }
}
