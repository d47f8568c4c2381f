/*
 * Wraps the socket stream that the TCP client writes through. With a positive bytes-per-second
 * limit, Write waits before each chunk long enough to keep the bytes written in the current
 * one-second window within the limit; with no limit it passes everything straight through.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace GALVILOR.NET
{
    public class ThrottledStream : Stream
    {
        private readonly Stream _baseStream;
        private readonly long _bytesPerSecond;
        private readonly Stopwatch _window = Stopwatch.StartNew();
        private long _bytesInWindow;

        public ThrottledStream(Stream baseStream) : this(baseStream, 0)
        {
        }

        public ThrottledStream(Stream baseStream, long bytesPerSecond)
        {
            _baseStream = baseStream;
            _bytesPerSecond = bytesPerSecond;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (_bytesPerSecond > 0)
            {
                // A window that is over starts afresh, so idle time earns no burst beyond a second.
                if (_window.ElapsedMilliseconds >= 1000)
                {
                    _window.Restart();
                    _bytesInWindow = 0;
                }
                _bytesInWindow += count;
                long wait = _bytesInWindow * 1000 / _bytesPerSecond - _window.ElapsedMilliseconds;
                if (wait > 0)
                    Thread.Sleep((int)wait);
            }
            _baseStream.Write(buffer, offset, count);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _baseStream.Read(buffer, offset, count);
        }

        public override void Flush()
        {
            _baseStream.Flush();
        }

        public override bool CanRead
        {
            get { return _baseStream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return _baseStream.CanWrite; }
        }

        public override long Length
        {
            get { throw new System.NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new System.NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new System.NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _baseStream.Dispose();
            base.Dispose(disposing);
        }
    }
}
