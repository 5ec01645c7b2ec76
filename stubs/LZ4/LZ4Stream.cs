// Stand-in for lz4net's LZ4Stream (the lz4net package is not served here).
// Only the members XonLog1 calls; the compression itself is handed on to K4os.Compression.LZ4.Streams.
using System;
using System.IO;
using System.IO.Compression;

using K4os.Compression.LZ4.Streams;

namespace LZ4
{
    [Flags]
    public enum LZ4StreamFlags
    {
        None = 0,
    }

    public class LZ4Stream : Stream
    {
        readonly Stream _inner;

        /// <summary>
        /// The flags argument is ignored, and both K4os streams are opened with leaveOpen false, so
        /// disposing this stream always disposes the inner stream too.
        /// </summary>
        public LZ4Stream(Stream innerStream, CompressionMode compressionMode, LZ4StreamFlags flags, int blockSize)
        {
            _inner = compressionMode == CompressionMode.Compress
                ? (Stream)K4os.Compression.LZ4.Streams.LZ4Stream.Encode(innerStream, new LZ4EncoderSettings { BlockSize = blockSize }, false)
                : K4os.Compression.LZ4.Streams.LZ4Stream.Decode(innerStream, new LZ4DecoderSettings(), false);
        }

        public override bool CanRead => _inner.CanRead;
        public override bool CanSeek => false;
        public override bool CanWrite => _inner.CanWrite;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override int Read(byte[] buffer, int offset, int count) => _inner.Read(buffer, offset, count);
        public override void Write(byte[] buffer, int offset, int count) => _inner.Write(buffer, offset, count);
        public override void Flush() => _inner.Flush();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
