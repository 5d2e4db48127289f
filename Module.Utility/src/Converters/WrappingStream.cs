using System;
using System.IO;

namespace Module.Utility.Converters
{
    /// <summary>
    /// A stream that passes every call to the stream it wraps and lets go of it when disposed, so a
    /// BitmapImage that keeps its StreamSource does not keep the underlying buffer alive.
    /// </summary>
    public class WrappingStream : Stream
    {
        private Stream _streamBase;

        public WrappingStream(Stream streamBase)
        {
            if (streamBase == null)
            {
                throw new ArgumentNullException("streamBase");
            }

            _streamBase = streamBase;
        }

        public override bool CanRead { get { return _streamBase != null && _streamBase.CanRead; } }

        public override bool CanSeek { get { return _streamBase != null && _streamBase.CanSeek; } }

        public override bool CanWrite { get { return _streamBase != null && _streamBase.CanWrite; } }

        public override long Length { get { return WrappedStream.Length; } }

        public override long Position
        {
            get { return WrappedStream.Position; }
            set { WrappedStream.Position = value; }
        }

        private Stream WrappedStream
        {
            get
            {
                if (_streamBase == null)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                return _streamBase;
            }
        }

        public override void Flush()
        {
            WrappedStream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return WrappedStream.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return WrappedStream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            WrappedStream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            WrappedStream.Write(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            // Only the reference is dropped; the owner of the wrapped stream disposes it.
            _streamBase = null;
            base.Dispose(disposing);
        }
    }
}
