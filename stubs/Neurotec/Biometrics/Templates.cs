// Stand-in for the vendor SDK's templates (Neurotec.Biometrics.NTemplate, NLTemplate, NFTemplate,
// NETemplate). A template holds records and is saved in this stand-in's own byte layout; a
// template built from bytes saves back to the same bytes. Bytes in any other layout are refused
// with an ArgumentException. Nothing here reads or writes the vendor's own layout.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
    /// <summary>The records of one modality: "NST" and a kind letter, the record count, then each
    /// record as its length and bytes.</summary>
    public abstract class NRecordTemplate<TRecord> : IDisposable
        where TRecord : NRecord
    {
        private readonly char kind;
        private readonly Collection<TRecord> records = new Collection<TRecord>();

        protected NRecordTemplate(char kind)
        {
            this.kind = kind;
        }

        protected NRecordTemplate(char kind, byte[] data, Func<byte[], TRecord> createRecord)
            : this(kind)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            using (BinaryReader reader = TemplateFormat.Open(data, kind))
            {
                int count = TemplateFormat.ReadCount(reader);
                for (int i = 0; i < count; i++)
                {
                    records.Add(createRecord(TemplateFormat.ReadBlock(reader)));
                }
                TemplateFormat.End(reader);
            }
        }

        public Collection<TRecord> Records
        {
            get { return records; }
        }

        public NBuffer Save()
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = TemplateFormat.Create(stream, kind))
            {
                writer.Write(records.Count);
                foreach (TRecord record in records)
                {
                    TemplateFormat.WriteBlock(writer, record.Data);
                }
                writer.Flush();
                return new NBuffer(stream.ToArray());
            }
        }

        public void Dispose()
        {
        }
    }

    public sealed class NLTemplate : NRecordTemplate<NLRecord>
    {
        public NLTemplate()
            : base('L')
        {
        }

        public NLTemplate(byte[] data)
            : base('L', data, bytes => new NLRecord(bytes))
        {
        }
    }

    public sealed class NFTemplate : NRecordTemplate<NFRecord>
    {
        public NFTemplate()
            : base('F')
        {
        }

        public NFTemplate(byte[] data)
            : base('F', data, bytes => new NFRecord(bytes))
        {
        }
    }

    public sealed class NETemplate : NRecordTemplate<NERecord>
    {
        public NETemplate()
            : base('E')
        {
        }

        public NETemplate(byte[] data)
            : base('E', data, bytes => new NERecord(bytes))
        {
        }
    }

    /// <summary>Face, finger and iris templates together: "NST0", then each part as its length
    /// and bytes (length 0 where the part is absent).</summary>
    public sealed class NTemplate : IDisposable
    {
        public NTemplate()
        {
        }

        public NTemplate(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            using (BinaryReader reader = TemplateFormat.Open(data, '0'))
            {
                byte[] part = TemplateFormat.ReadBlock(reader);
                Faces = part.Length == 0 ? null : new NLTemplate(part);
                part = TemplateFormat.ReadBlock(reader);
                Fingers = part.Length == 0 ? null : new NFTemplate(part);
                part = TemplateFormat.ReadBlock(reader);
                Irises = part.Length == 0 ? null : new NETemplate(part);
                TemplateFormat.End(reader);
            }
        }

        public NLTemplate Faces { get; set; }

        public NFTemplate Fingers { get; set; }

        public NETemplate Irises { get; set; }

        public NBuffer Save()
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = TemplateFormat.Create(stream, '0'))
            {
                TemplateFormat.WriteBlock(writer, Faces == null ? new byte[0] : Faces.Save().Data);
                TemplateFormat.WriteBlock(writer, Fingers == null ? new byte[0] : Fingers.Save().Data);
                TemplateFormat.WriteBlock(writer, Irises == null ? new byte[0] : Irises.Save().Data);
                writer.Flush();
                return new NBuffer(stream.ToArray());
            }
        }

        public void Dispose()
        {
        }
    }

    internal static class TemplateFormat
    {
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("NST");

        internal static BinaryWriter Create(Stream stream, char kind)
        {
            BinaryWriter writer = new BinaryWriter(stream, Encoding.ASCII, true);
            writer.Write(Magic);
            writer.Write((byte)kind);
            return writer;
        }

        internal static BinaryReader Open(byte[] data, char kind)
        {
            if (data.Length < Magic.Length + 1 || data[0] != Magic[0] || data[1] != Magic[1] || data[2] != Magic[2] || data[3] != (byte)kind)
            {
                throw new ArgumentException("The data is not a template of this kind.", "data");
            }
            BinaryReader reader = new BinaryReader(new MemoryStream(data, Magic.Length + 1, data.Length - Magic.Length - 1));
            return reader;
        }

        internal static int ReadCount(BinaryReader reader)
        {
            if (reader.BaseStream.Length - reader.BaseStream.Position < 4)
            {
                throw new ArgumentException("The template data is cut short.", "data");
            }
            int count = reader.ReadInt32();
            if (count < 0)
            {
                throw new ArgumentException("The template data is not valid.", "data");
            }
            return count;
        }

        internal static byte[] ReadBlock(BinaryReader reader)
        {
            int length = ReadCount(reader);
            byte[] block = reader.ReadBytes(length);
            if (block.Length != length)
            {
                throw new ArgumentException("The template data is cut short.", "data");
            }
            return block;
        }

        internal static void WriteBlock(BinaryWriter writer, byte[] block)
        {
            writer.Write(block.Length);
            writer.Write(block);
        }

        internal static void End(BinaryReader reader)
        {
            if (reader.BaseStream.Position != reader.BaseStream.Length)
            {
                throw new ArgumentException("The template data has trailing bytes.", "data");
            }
        }
    }
}
