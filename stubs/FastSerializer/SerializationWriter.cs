// Stand-in for FastSerializer (FastSerializer.Serialization, not served): a small working binary
// writer over a MemoryStream. Numbers are written as BinaryWriter writes them; strings, arrays and
// objects carry a one-byte tag (0 = null). A byte array's tag is 207, which FilterSandbox looks for.
// Objects are written with BinaryFormatter, so any [Serializable] object round-trips.
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace FastSerializer.Serialization
{
    internal static class Tags
    {
        public const byte Null = 0;
        public const byte String = 1;
        public const byte Object = 2;
        public const byte Int32Array = 3;
        public const byte ByteArray = 207;
    }

    public class SerializationWriter : BinaryWriter
    {
        public SerializationWriter() : base(new MemoryStream()) { }

        public override void Write(string value)
        {
            if (value == null)
            {
                base.Write(Tags.Null);
                return;
            }
            base.Write(Tags.String);
            base.Write(value);
        }

        public override void Write(byte[] value)
        {
            if (value == null)
            {
                base.Write(Tags.Null);
                return;
            }
            base.Write(Tags.ByteArray);
            base.Write(value.Length);
            base.Write(value, 0, value.Length);
        }

        public void Write(int[] value)
        {
            if (value == null)
            {
                base.Write(Tags.Null);
                return;
            }
            base.Write(Tags.Int32Array);
            base.Write(value.Length);
            foreach (var item in value)
                base.Write(item);
        }

        public void Write(DateTime value)
        {
            base.Write(value.ToBinary());
        }

        public void WriteObject(object value)
        {
            if (value == null)
            {
                base.Write(Tags.Null);
                return;
            }
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                base.Write(Tags.Object);
                base.Write((int)stream.Length);
                base.Write(stream.GetBuffer(), 0, (int)stream.Length);
            }
        }

        public byte[] ToArray()
        {
            Flush();
            return ((MemoryStream)BaseStream).ToArray();
        }
    }

    public class SerializationReader : BinaryReader
    {
        public SerializationReader(byte[] data) : base(new MemoryStream(data)) { }

        public SerializationReader(Stream stream) : base(stream) { }

        private byte ReadTag(byte expected)
        {
            var tag = base.ReadByte();
            if (tag != Tags.Null && tag != expected)
                throw new InvalidDataException("Unexpected data tag " + tag + " where " + expected + " was expected.");
            return tag;
        }

        public override string ReadString()
        {
            return ReadTag(Tags.String) == Tags.Null ? null : base.ReadString();
        }

        public byte[] ReadByteArray()
        {
            if (ReadTag(Tags.ByteArray) == Tags.Null)
                return null;
            var length = base.ReadInt32();
            var value = base.ReadBytes(length);
            if (value.Length != length)
                throw new EndOfStreamException();
            return value;
        }

        public int[] ReadInt32Array()
        {
            if (ReadTag(Tags.Int32Array) == Tags.Null)
                return null;
            var value = new int[base.ReadInt32()];
            for (var i = 0; i < value.Length; i++)
                value[i] = base.ReadInt32();
            return value;
        }

        public DateTime ReadDateTime()
        {
            return DateTime.FromBinary(base.ReadInt64());
        }

        public object ReadObject()
        {
            if (ReadTag(Tags.Object) == Tags.Null)
                return null;
            var length = base.ReadInt32();
            using (var stream = new MemoryStream(base.ReadBytes(length)))
                return new BinaryFormatter().Deserialize(stream);
        }
    }
}
