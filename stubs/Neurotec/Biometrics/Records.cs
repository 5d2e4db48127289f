// Stand-in for the vendor SDK's biometric records (Neurotec.Biometrics.NLRecord, NFRecord,
// NERecord): a record is kept as the bytes it was made from and saved back as the same bytes.
// No engine here creates or reads the contents of a record.
using System;
using System.Collections.Generic;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
    public abstract class NRecord : ICloneable
    {
        private readonly byte[] data;

        protected NRecord(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            this.data = (byte[])data.Clone();
        }

        internal byte[] Data
        {
            get { return data; }
        }

        public NBuffer Save()
        {
            return new NBuffer((byte[])data.Clone());
        }

        public abstract object Clone();
    }

    /// <summary>A face record.</summary>
    public sealed class NLRecord : NRecord
    {
        internal NLRecord(byte[] data)
            : base(data)
        {
        }

        public override object Clone()
        {
            return new NLRecord(Data);
        }
    }

    /// <summary>A fingerprint record. Its contents are not read, so it has no minutiae.</summary>
    public sealed class NFRecord : NRecord
    {
        private readonly List<NFMinutia> minutiae = new List<NFMinutia>();

        internal NFRecord(byte[] data)
            : base(data)
        {
        }

        public NFPosition Position { get; set; }

        public IList<NFMinutia> Minutiae
        {
            get { return minutiae; }
        }

        public override object Clone()
        {
            return new NFRecord(Data) { Position = Position };
        }
    }

    /// <summary>An iris record.</summary>
    public sealed class NERecord : NRecord
    {
        public NERecord(byte[] data)
            : base(data)
        {
        }

        public NEPosition Position { get; set; }

        public override object Clone()
        {
            return new NERecord(Data) { Position = Position };
        }
    }

    public struct NFMinutia
    {
        public int X { get; set; }

        public int Y { get; set; }
    }

    /// <summary>Details of a fingerprint match; no matcher here produces them.</summary>
    public sealed class NFMatchingDetails
    {
        private NFMatchingDetails()
        {
        }
    }
}
