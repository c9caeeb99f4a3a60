/*
 * Wraps a stream in GZipStream for gzip decompression when reading or compression when writing;
 * disposing the wrapper also closes the wrapped stream.
 */
using System.IO;
using System.IO.Compression;

namespace SelnoRa.Model {
    public static class GzipStreamFactory {
        public static Stream CreateInflator(Stream compressedStream) {
            return new GZipStream(compressedStream, CompressionMode.Decompress);
        }

        public static Stream CreateDeflator(Stream uncompressedStream) {
            return new GZipStream(uncompressedStream, CompressionMode.Compress);
        }
    }
}
