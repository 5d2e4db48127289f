// Stand-in for the vendor SDK's memory buffer (Neurotec.IO.NBuffer): a byte array, with only the
// members the project calls.
using System;
using System.IO;

namespace Neurotec.IO
{
    public sealed class NBuffer : IDisposable
    {
        private readonly byte[] data;

        public NBuffer(long size)
        {
            data = new byte[size];
        }

        internal NBuffer(byte[] data)
        {
            this.data = data;
        }

        internal byte[] Data
        {
            get { return data; }
        }

        public long LongSize
        {
            get { return data.LongLength; }
        }

        public byte[] ToArray()
        {
            return (byte[])data.Clone();
        }

        public void WriteTo(Stream stream)
        {
            stream.Write(data, 0, data.Length);
        }

        public void Dispose()
        {
        }
    }
}
