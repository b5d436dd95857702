/*
 * Reads a Delphi record from a file or a stream into a class or struct T. The public instance
 * fields of T are read in declaration order, as the record's fields lie in the file:
 *   Boolean, Byte (1 byte), SmallInt (2), Integer/Cardinal (4), Int64 (8), Single (4), Double (8),
 *   all little-endian; TColor (DelphiColor, 4 bytes: R, G, B, flags);
 *   ShortString (string[N], [DelphiString(N)]): a length byte then N characters (Latin-1);
 *   static arrays ([DelphiArray(...)]): elements in Delphi order, the last index running fastest.
 *   A dimension is a number or the name of an Integer field read earlier (dynamic sizes).
 * packed = true reads a packed record; false aligns each field to its own size (at most 8), as
 * Delphi lays out an unpacked record, and pads the record's end to its largest alignment.
 * The reader is left just after the record.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Milabex.IO.Delphi
{
	public class DelphiFileLoader<T> where T : new()
	{
		private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
		private readonly bool packed;

		public DelphiFileLoader(bool packed)
		{
			this.packed = packed;
		}

		public T Load(string path)
		{
			using (var stream = File.OpenRead(path))
			using (var reader = new BinaryReader(stream))
				return Load(reader);
		}

		public T Load(BinaryReader reader)
		{
			object record = new T();
			long offset = 0;
			int maxAlign = 1;
			foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance).OrderBy(f => f.MetadataToken))
			{
				var elementType = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
				int align = packed ? 1 : Math.Min(AlignmentOf(elementType), 8);
				maxAlign = Math.Max(maxAlign, align);
				offset += Skip(reader, (align - offset % align) % align);

				var arrayAttribute = field.GetCustomAttribute<DelphiArrayAttribute>();
				if (field.FieldType.IsArray)
				{
					if (arrayAttribute == null)
						throw new InvalidDataException($"{typeof(T).Name}.{field.Name}: an array needs [DelphiArray]");
					var lengths = arrayAttribute.Dimensions.Select(d => DimensionOf(d, record)).ToArray();
					var array = Array.CreateInstance(elementType, lengths);
					var index = new int[lengths.Length];
					for (long n = 0; n < array.Length; n++)
					{
						array.SetValue(ReadValue(reader, elementType, field, ref offset), index);
						for (int d = lengths.Length - 1; d >= 0 && ++index[d] == lengths[d]; d--)
							index[d] = 0;
					}
					field.SetValue(record, array);
				}
				else
				{
					field.SetValue(record, ReadValue(reader, elementType, field, ref offset));
				}
			}
			Skip(reader, (maxAlign - offset % maxAlign) % maxAlign);
			return (T)record;
		}

		private static int DimensionOf(object dimension, object record)
		{
			if (dimension is int size)
				return size;
			var sizeField = typeof(T).GetField((string)dimension);
			return Convert.ToInt32(sizeField.GetValue(record));
		}

		private static int AlignmentOf(Type type)
		{
			if (type == typeof(string) || type == typeof(bool) || type == typeof(byte))
				return 1;
			if (type == typeof(DelphiColor))
				return 4;
			return System.Runtime.InteropServices.Marshal.SizeOf(type);
		}

		private static long Skip(BinaryReader reader, long count)
		{
			if (count > 0)
				reader.ReadBytes((int)count);
			return count;
		}

		private static object ReadValue(BinaryReader reader, Type type, FieldInfo field, ref long offset)
		{
			if (type == typeof(string))
			{
				var stringAttribute = field.GetCustomAttribute<DelphiStringAttribute>();
				if (stringAttribute == null)
					throw new InvalidDataException($"{typeof(T).Name}.{field.Name}: a string needs [DelphiString]");
				var bytes = reader.ReadBytes(stringAttribute.Length + 1);
				if (bytes.Length < stringAttribute.Length + 1)
					throw new EndOfStreamException();
				offset += bytes.Length;
				return Latin1.GetString(bytes, 1, Math.Min(bytes[0], stringAttribute.Length));
			}
			if (type == typeof(DelphiColor))
			{
				offset += 4;
				return DelphiColor.FromTColor(reader.ReadInt32());
			}
			offset += AlignmentOf(type);
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return reader.ReadByte() != 0;
				case TypeCode.Byte: return reader.ReadByte();
				case TypeCode.Int16: return reader.ReadInt16();
				case TypeCode.UInt16: return reader.ReadUInt16();
				case TypeCode.Int32: return reader.ReadInt32();
				case TypeCode.UInt32: return reader.ReadUInt32();
				case TypeCode.Int64: return reader.ReadInt64();
				case TypeCode.Single: return reader.ReadSingle();
				case TypeCode.Double: return reader.ReadDouble();
				default: throw new NotSupportedException($"{typeof(T).Name}.{field.Name}: {type.Name} is not a Delphi field type");
			}
		}
	}

	/// <summary>A Delphi ShortString field: string[Length] (a length byte, then Length characters).</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class DelphiStringAttribute : Attribute
	{
		public DelphiStringAttribute(int length) { Length = length; }
		public int Length { get; }
	}

	/// <summary>A Delphi static array: each dimension is a length or the name of an earlier Integer field.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class DelphiArrayAttribute : Attribute
	{
		public DelphiArrayAttribute(params object[] dimensions) { Dimensions = dimensions; }
		public object[] Dimensions { get; }
	}

	/// <summary>A Delphi TColor ($00BBGGRR): red in the low byte. System colours (high byte set) keep their RGB bytes.</summary>
	public struct DelphiColor
	{
		public byte A, R, G, B;

		public static DelphiColor FromTColor(int value)
		{
			return new DelphiColor { A = 255, R = (byte)value, G = (byte)(value >> 8), B = (byte)(value >> 16) };
		}
	}
}
