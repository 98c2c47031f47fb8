/*
 * Parses the fixed header of a bmb byte image and looks up names stored in it. BmbRoot.Create
 * first reads the data flag byte directly. From it, utility.CreateBinaryReader picks either a
 * reader that uses BitConverter in host order or one that swaps bytes. Base.Mapping then fills the
 * Header struct field by field, advancing one shared position counter through the image. Name
 * lookups read a 4-byte entry from a table in the binary area, then read the zero-terminated
 * string it points to in the string area. Every read goes by explicit offset into the image array
 * that BmbRoot keeps.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Fenvarex.bm3core
{
	public class fileformat
	{
		public class bmb
		{
			/// <summary>
			/// Initialize must run before any Mapping call, because every overload reads through
			/// the stored reader. Each overload reads one value at position and advances position
			/// by that value's width, so consecutive calls walk consecutive fields.
			/// </summary>
			public class Base
			{
				// field
				private utility.IBMBinaryReader binaryReader;

				// inline method
				protected utility.IBMBinaryReader BinaryReader { get { return binaryReader; } }

				// method
				protected void Initialize(utility.IBMBinaryReader reader)
				{
					binaryReader = reader;
				}
				/// <summary>
				/// Reads the header in file order. The widths are 4, 4, 1, 1 and 2, then 29
				/// four-byte fields, for 128 bytes in all, so position ends 128 past its start.
				/// Each call resolves by field type: root_total_lifetime_offset_ is Int32 and goes
				/// to the int overload, pad_16_ goes to the Int16 one. Reordering these lines
				/// misreads every field after the change.
				/// </summary>
				protected void Mapping(ref int position, byte[] stream, ref bmb.Header header)
				{
					Mapping(ref position, stream, ref header.sign_, header);			// int4
					Mapping(ref position, stream, ref header.version_, header);			// int4
					// data_flag_ lands at byte 8, the same index BmbRoot.Create reads directly
					// before this mapping runs.
					Mapping(ref position, stream, ref header.data_flag_, header);		// int1
					Mapping(ref position, stream, ref header.runtime_flag_, header);	// int1
					Mapping(ref position, stream, ref header.pad_16_, header);			// int2

					Mapping(ref position, stream, ref header.node_offset_, header);		// int4
					Mapping(ref position, stream, ref header.texture_count_, header);	// int4
					Mapping(ref position, stream, ref header.texture_path_offset_, header);	// int4
					Mapping(ref position, stream, ref header.texture_name_offset_, header);	// int4
					Mapping(ref position, stream, ref header.pad1_, header);			// int4
					Mapping(ref position, stream, ref header.model_count_, header);		// int4
					Mapping(ref position, stream, ref header.model_path_offset_, header);	// int4
					Mapping(ref position, stream, ref header.model_name_offset_, header);	// int4
					Mapping(ref position, stream, ref header.pad2_, header);			// int4
					Mapping(ref position, stream, ref header.model_texture_count_, header);	// int4
					Mapping(ref position, stream, ref header.model_texture_path_offset_, header);	// int4
					Mapping(ref position, stream, ref header.model_texture_name_offset_, header);	// int4
					Mapping(ref position, stream, ref header.pad3_, header);			// int4
					Mapping(ref position, stream, ref header.bmsln_count_, header);		// int4
					Mapping(ref position, stream, ref header.bmsln_path_offset_, header);	// int4
					Mapping(ref position, stream, ref header.bmsln_name_offset_, header);	// int4
					Mapping(ref position, stream, ref header.pad4_, header);			// int4
					Mapping(ref position, stream, ref header.emitter_count_, header);	// int4
					Mapping(ref position, stream, ref header.emitter_offset_, header);	// int4
					Mapping(ref position, stream, ref header.pad5_, header);			// int4
					Mapping(ref position, stream, ref header.pad6_, header);		// int4
					Mapping(ref position, stream, ref header.root_userdata_offset_, header);	// int4
					Mapping(ref position, stream, ref header.root_advanced_frame_offset_, header);	// int4
					Mapping(ref position, stream, ref header.root_total_lifetime_offset_, header);	// int4
					Mapping(ref position, stream, ref header.root_whole_z_sort_offset_, header);	// int4
					Mapping(ref position, stream, ref header.root_version1_5_offset_, header);	// int4
					Mapping(ref position, stream, ref header.root_life_offset_, header);	// int4
					// string_offset_ is read only here, so the string overload of Mapping gives
					// correct results only after the whole header has been mapped.
					Mapping(ref position, stream, ref header.string_offset_, header);	// int4
					Mapping(ref position, stream, ref header.binary_offset_, header);	// int4
				}
				/// <summary>
				/// Reads a 4-byte index and returns the zero-terminated string at
				/// header.string_offset_ plus that index. position advances by the 4 index bytes
				/// only, not by the string's length.
				/// </summary>
				protected void Mapping(ref int position, byte[] stream, ref string v, Header header)
				{
					uint str_index = binaryReader.ReadUInt32(stream, position);
					v = binaryReader.ReadString(stream, (int)str_index, (int)header.string_offset_);
					position += 4;
				}
				protected void Mapping(ref int position, byte[] stream, ref byte v, Header header)
				{
					v = binaryReader.ReadByte(stream, position);
					position += 1;
				}
				protected void Mapping(ref int position, byte[] stream, ref Int16 v, Header header)
				{
					v = binaryReader.ReadInt16(stream, position);
					position += 2;
				}
				/// <summary>
				/// A 4-byte field is true when any bit is set, and 0 gives false.
				/// </summary>
				protected void Mapping(ref int position, byte[] stream, ref bool v, Header header)
				{
					v = System.Convert.ToBoolean(binaryReader.ReadUInt32(stream, position));
					position += 4;
				}
				/// <summary>
				/// offset is the field width. With 1 or 2, that many bytes are read and tested for
				/// non-zero. Any other width leaves v unchanged but still advances position, so
				/// offset 4 just skips four bytes.
				/// </summary>
				protected void Mapping(ref int position, byte[] stream, ref bool v, Header header, int offset)
				{
					switch (offset) {
					case 1: 
						v = System.Convert.ToBoolean(binaryReader.ReadByte(stream, position));
						break;
					case 2:
						v = System.Convert.ToBoolean(binaryReader.ReadUInt16(stream, position));
						break;
					}
					position += offset;
				}
				protected void Mapping(ref int position, byte[] stream, ref int v, Header header)
				{
					v = binaryReader.ReadInt32(stream, position);
					position += 4;
				}
				protected void Mapping(ref int position, byte[] stream, ref uint v, Header header)
				{
					v = binaryReader.ReadUInt32(stream, position);
					position += 4;
				}
				protected void Mapping(ref int position, byte[] stream, ref float v, Header header)
				{
					v = binaryReader.ReadSingle(stream, position);
					position += 4;
				}
			}

			// struct
			public struct Header
			{
				/// <summary>
				/// data_flag_ follows the two 4-byte fields sign_ and version_.
				/// </summary>
				public const int IndexOfDataFlag = 8;

				public enum ID : int
				{
					Sign = 0x424D4249,
					/// <summary>
					/// ReverseSign holds the bytes of Sign in reverse order, which is the value
					/// sign_ takes when read with the opposite byte order.
					/// </summary>
					ReverseSign = 0x49424D42,
					Version = 0x37,

					// data flag
					DataFlag_is_little_endian = 0x01,

					// runtime flag
					RuntimeFlag_is_mapped = 0x01,
				}

				public UInt32 sign_;							/* 0x424D4249 or 0x49424D42 */
				public UInt32 version_;							/* 0x37 */

				public byte   data_flag_;
				public byte   runtime_flag_;
				public Int16  pad_16_;

				public UInt32 node_offset_;
				public UInt32 texture_count_;
				public UInt32 texture_path_offset_;
				public UInt32 texture_name_offset_;
				public UInt32 pad1_;

				public UInt32 model_count_;
				public UInt32 model_path_offset_;
				public UInt32 model_name_offset_;
				public UInt32 pad2_;

				public UInt32 model_texture_count_;
				public UInt32 model_texture_path_offset_;
				public UInt32 model_texture_name_offset_;
				public UInt32 pad3_;

				public UInt32 bmsln_count_;
				public UInt32 bmsln_path_offset_;
				public UInt32 bmsln_name_offset_;
				public UInt32 pad4_;

				public UInt32 emitter_count_;
				public UInt32 emitter_offset_;
				public UInt32 pad5_;

				public UInt32 pad6_;
				public UInt32 root_userdata_offset_;
				public UInt32 root_advanced_frame_offset_;
				public Int32 root_total_lifetime_offset_;
				public Int32 root_whole_z_sort_offset_;
				public UInt32 root_version1_5_offset_;
				public UInt32 root_life_offset_;
				public UInt32 string_offset_;
				public UInt32 binary_offset_;

				/// <summary>
				/// The header Mapping does not fill these fields, so after BmbRoot.Create they hold
				/// their defaults, 0 and false.
				/// </summary>
				public Int32 root_advanced_frame_value_;
				public Int32 root_total_lifetime_value_;
				public bool root_whole_z_sort_value_;
				public bool root_version1_5_value_;
				public Int32 root_life_value_;
			}
		}
	}

	public class utility
	{
		// method
		public static int align(int size, int align)
		{
			// Rounds size up to a multiple of align by adding align - 1 and clearing the low bits.
			// This is correct only when align is a power of two: align(13, 4) = 16 & ~3 = 16, and
			// align(16, 4) = 19 & ~3 = 16.
			return (size + (align - 1)) & ~(align - 1);
		}

		public static IBMBinaryReader CreateBinaryReader(System.IO.Stream stream, bool isBinLittle, System.Text.Encoding encoding)
		{
			bool is_straight = false;

			// A little-endian flag selects the reader that uses BitConverter in host order, and
			// any other flag selects the byte-swapping reader.
			is_straight = isBinLittle;
			if (is_straight)
			{
				return new BMBinaryReaderStraight(stream, encoding, isBinLittle);
			}
			return new BMBinaryReaderReverse(stream, encoding, isBinLittle);
		}

		/// <summary>
		/// There are two sets of reads. The parameterless ones consume from the wrapped stream and
		/// move its position. The (byte[], offset) ones read the array at the given offset and move
		/// nothing, so callers track offsets themselves, as Base.Mapping does.
		/// </summary>
		public interface IBMBinaryReader
		{
			Encoding Encoding { get; }
			bool IsLittleEndian { get; }
			bool IsStraight { get; }

			byte ReadByte();
			sbyte ReadSByte();
			float ReadSingle();
			double ReadDouble();

			UInt16 ReadUInt16();
			Int16 ReadInt16();
			UInt32 ReadUInt32();
			Int32 ReadInt32();
			UInt64 ReadUInt64();
			Int64 ReadInt64();

			string ReadString();

			byte ReadByte(byte[] stream, int offset);
			sbyte ReadSByte(byte[] stream, int offset);
			Int16 ReadInt16(byte[] stream, int offset);
			UInt16 ReadUInt16(byte[] stream, int offset);
			Int32 ReadInt32(byte[] stream, int offset);
			UInt32 ReadUInt32(byte[] stream, int offset);
			float ReadSingle(byte[] stream, int offset);
			string ReadString(byte[] stream, int offset, int string_offset);
		}

		/// <summary>
		/// Stream reads are the inherited BinaryReader ones, which are little-endian. Array reads
		/// use BitConverter, which follows the host's byte order.
		/// </summary>
		private class BMBinaryReaderStraight : System.IO.BinaryReader, utility.IBMBinaryReader
		{
			// field
			private Encoding encoding;
			private bool isLittleEndian;
			private byte[] values = new byte[8];

			// constructor
			public BMBinaryReaderStraight(System.IO.Stream stream, Encoding encoding, bool isLittleEndian) :
				   base(stream, encoding)
			{
				this.encoding = encoding;
				this.isLittleEndian = isLittleEndian;
			}

			// property
			public Encoding Encoding { get { return encoding; } }
			public bool IsLittleEndian { get { return isLittleEndian; } }
			public bool IsStraight { get { return true; } }
			public byte ReadByte(byte[] image, int offset)
			{
				return image[offset];
			}
			public sbyte ReadSByte(byte[] image, int offset)
			{
				return (sbyte)image[offset];
			}
			public Int16 ReadInt16(byte[] image, int offset)
			{
				return BitConverter.ToInt16(image, offset);
			}
			public UInt16 ReadUInt16(byte[] image, int offset)
			{
				return BitConverter.ToUInt16(image, offset);
			}
			public Int32 ReadInt32(byte[] image, int offset)
			{
				return BitConverter.ToInt32(image, offset);
			}
			public UInt32 ReadUInt32(byte[] image, int offset)
			{
				return BitConverter.ToUInt32(image, offset);
			}
			public float ReadSingle(byte[] image, int offset)
			{
				return BitConverter.ToSingle(image, offset);
			}
			/// <summary>
			/// Reads characters from string_offset + offset until a zero character or 512
			/// characters. Each character takes char_size bytes, from
			/// BishamonConfig.GetPlatformCharSize(), but ToChar uses only values[0] and values[1].
			/// With size 1 the high byte is zeroed, and with size 4 the third and fourth bytes are
			/// consumed but ignored. With size 2 on a little-endian host, bytes 41 00 42 00 00 00
			/// yield "AB".
			/// </summary>
			public string ReadString(byte[] image, int offset, int string_offset)
			{
				string ret_str = string.Empty;
				int i, pos = (string_offset + offset);
				int char_size = BishamonConfig.GetPlatformCharSize();

				for (i = 0; i < 512; i++)
				{
					if (char_size == 1)
					{
						values[0] = image[pos++]; values[1] = 0;
					}
					else
					if (char_size == 2)
					{
						values[0] = image[pos++]; values[1] = image[pos++]; values[2] = 0;
					}
					else
					{
						values[0] = image[pos++]; values[1] = image[pos++]; values[2] = image[pos++]; values[3] = image[pos++]; values[4] = 0;
					}

					char c = BitConverter.ToChar(values, 0);
					if (c == 0)
					{
						break;
					}
					ret_str += c;
				}

				return ret_str;
			}
		};

		/// <summary>
		/// Before BitConverter converts any multi-byte value, from the stream or the array, its
		/// bytes are stored into values in reverse order. Array bytes 12 34 at offset become values
		/// {34, 12}, so ReadInt16 on a little-endian host returns 0x1234.
		/// </summary>
		private class BMBinaryReaderReverse : System.IO.BinaryReader, utility.IBMBinaryReader
		{
			// field
			private Encoding encoding;
			private bool isLittleEndian;
			private byte[] values = new byte[8];

			// constructor
			public BMBinaryReaderReverse(System.IO.Stream stream, Encoding encoding, bool isLittleEndian) :
				   base(stream, encoding)
			{
				this.encoding = encoding;
				this.isLittleEndian = isLittleEndian;
			}

			// property
			public Encoding Encoding { get { return encoding; } }
			public bool IsLittleEndian { get { return isLittleEndian; } }
			public bool IsStraight { get { return false; } }
			/// <summary>
			/// Single bytes need no swapping, so these overrides and the length-prefixed ReadString
			/// only call the base.
			/// </summary>
			public override byte ReadByte()
			{
				return base.ReadByte();
			}
			public override sbyte ReadSByte()
			{
				return base.ReadSByte();
			}
			public override double ReadDouble()
			{
				return (BitConverter.ToDouble(ReverseRead8(), 0));
			}
			public override Int16 ReadInt16()
			{
				return (BitConverter.ToInt16(ReverseRead2(), 0));
			}
			public override Int32 ReadInt32()
			{
				return (BitConverter.ToInt32(ReverseRead4(), 0));
			}
			public override Int64 ReadInt64()
			{
				return (BitConverter.ToInt64(ReverseRead8(), 0));
			}
			public override float ReadSingle()
			{
				return (BitConverter.ToSingle(ReverseRead4(), 0));
			}
			public override String ReadString()
			{
				return base.ReadString();
			}
			public override UInt16 ReadUInt16()
			{
				return (BitConverter.ToUInt16(ReverseRead2(), 0));
			}
			public override UInt32 ReadUInt32()
			{
				return (BitConverter.ToUInt32(ReverseRead4(), 0));
			}
			public override UInt64 ReadUInt64()
			{
				return (BitConverter.ToUInt64(ReverseRead8(), 0));
			}

			// new methods
			private byte[] ReverseRead2()
			{
				// Filling from the highest index down makes the first byte read the most
				// significant. The returned array is the shared buffer, so it is overwritten by
				// the next read.
				values[1] = base.ReadByte();
				values[0] = base.ReadByte();
				return values;
			}
			private byte[] ReverseRead4()
			{
				values[3] = base.ReadByte();
				values[2] = base.ReadByte();
				values[1] = base.ReadByte();
				values[0] = base.ReadByte();
				return values;
			}
			private byte[] ReverseRead8()
			{
				values[7] = base.ReadByte();
				values[6] = base.ReadByte();
				values[5] = base.ReadByte();
				values[4] = base.ReadByte();
				values[3] = base.ReadByte();
				values[2] = base.ReadByte();
				values[1] = base.ReadByte();
				values[0] = base.ReadByte();
				return values;
			}

			public byte ReadByte(byte[] image, int offset)
			{
				return image[offset];
			}
			public sbyte ReadSByte(byte[] image, int offset)
			{
				return (sbyte)image[offset];
			}
			public Int16 ReadInt16(byte[] image, int offset)
			{
				values[1] = image[offset];
				values[0] = image[offset + 1];

				return BitConverter.ToInt16(values, 0);
			}
			public UInt16 ReadUInt16(byte[] image, int offset)
			{
				values[1] = image[offset];
				values[0] = image[offset + 1];
				return BitConverter.ToUInt16(values, 0);
			}
			public Int32 ReadInt32(byte[] image, int offset)
			{
				values[3] = image[offset];
				values[2] = image[offset + 1];
				values[1] = image[offset + 2];
				values[0] = image[offset + 3];
				return BitConverter.ToInt32(values, 0);
			}
			public UInt32 ReadUInt32(byte[] image, int offset)
			{
				values[3] = image[offset];
				values[2] = image[offset + 1];
				values[1] = image[offset + 2];
				values[0] = image[offset + 3];
				return BitConverter.ToUInt32(values, 0);
			}
			public float ReadSingle(byte[] image, int offset)
			{
				values[3] = image[offset];
				values[2] = image[offset + 1];
				values[1] = image[offset + 2];
				values[0] = image[offset + 3];
				return BitConverter.ToSingle(values, 0);
			}
			/// <summary>
			/// Same scan as the straight reader, but each character's bytes are reversed before
			/// conversion. With char_size 4 the bytes land in values[3..0], so ToChar sees the last
			/// two of the four.
			/// </summary>
			public string ReadString(byte[] image, int offset, int string_offset)
			{
				string ret_str = string.Empty;
				int i, pos = (string_offset + offset);
				int char_size = BishamonConfig.GetPlatformCharSize();

				for (i = 0; i < 512; i++)
				{
					if (char_size == 1)
					{
						// values[1] is zeroed so ToChar, which reads two bytes, only sees this
						// character.
						values[0] = image[pos++]; values[1] = 0;
					}
					else 
					if (char_size == 2)
					{
						values[1] = image[pos++]; values[0] = image[pos++];
					}
					else
					{
						values[3] = image[pos++]; values[2] = image[pos++]; values[1] = image[pos++]; values[0] = image[pos++];
					}

					char c = BitConverter.ToChar(values, 0);
					if (c == 0)
					{
						break;
					}
					ret_str += c;
				}

				return ret_str;
			}
		};
	}

	public class resource
	{ 
		/// <summary>
		/// Keeps the mapped header and the image it came from. Name lookups index into stream_
		/// using offsets taken from header_.
		/// </summary>
		public class BmbRoot : fileformat.bmb.Base
		{
			// field
			private fileformat.bmb.Header header_;
			private byte[] stream_;

			// constructor
			public BmbRoot()
			{
				header_ = new fileformat.bmb.Header();
			}

			// factory method
			public static BmbRoot Create(byte[] image)
			{
				BmbRoot root = new BmbRoot();

				// The byte order must be known before anything wider than a byte can be read, so
				// this one byte is read directly. Bit 0 set means little-endian.
				byte data_flag = image[fileformat.bmb.Header.IndexOfDataFlag];
				bool is_little_endian = ((data_flag & 0x01) != 0) ? true : false;

				// Encoding.Unicode affects only the BinaryReader's own char and string reads,
				// while the array-based ReadString builds characters itself.
				utility.IBMBinaryReader reader = utility.CreateBinaryReader(new MemoryStream(image), is_little_endian, Encoding.Unicode);

				root.Initialize(reader);

				int index = 0;
				// header_ is passed by ref, so Mapping fills the root's own struct rather than a
				// copy.
				root.Mapping(ref index, image, ref root.header_);
				root.stream_ = image;

				// An image with the wrong signature or version is only logged, and the root is
				// still returned with whatever the mapping read.
				if (root.IsValidateData() == false) {
					Debug.LogError("ERROR:Invalidate bmb image.");
				}

				return root;
			}

			// inline method
			public fileformat.bmb.Header BmbHeader { get { return header_; } }
			public byte[] Stream { get { return stream_; } }
			/// <summary>
			/// BmbHeader returns a struct copy each time. The unchecked cast turns a count above
			/// int.MaxValue into a negative number.
			/// </summary>
			public int TextureCount { get { return (int)BmbHeader.texture_count_; } }
			public int ModelCount { get { return (int)BmbHeader.model_count_; } }
			public int ModelTextureCount { get { return (int)BmbHeader.model_texture_count_; } }
			public int BmslnCount { get { return (int)BmbHeader.bmsln_count_; } }
			public int EmitterCount { get { return (int)BmbHeader.emitter_count_; } }

			// method
			public string TextureNameFromIndex(int index)
			{
				return GetBmbString(index, BmbHeader.texture_name_offset_);
			}
			public string ModelNameFromIndex(int index)
			{
				return GetBmbString(index, BmbHeader.model_name_offset_);
			}
			public string ModelTextureNameFromIndex(int index)
			{
				return GetBmbString(index, BmbHeader.model_texture_name_offset_);
			}
			public string BmslnNameFromIndex(int index)
			{
				return GetBmbString(index, BmbHeader.bmsln_name_offset_);
			}

			// local method
			private string GetBmbString(int index, uint target_offset)
			{
				// With binary_offset_ 128, target_offset 16 and index 2, pos is 152. If the int
				// read there is 40 and string_offset_ is 600, the string starts at byte 640.
				int pos = 0;
				int offset = 0;

				// get pos
				pos = (int)(BmbHeader.binary_offset_ + target_offset + (4 * index));
				Mapping (ref pos, Stream, ref offset, BmbHeader);

				// get string
				return BinaryReader.ReadString(Stream, offset, (int)BmbHeader.string_offset_);
			}
			private bool IsValidateData()
			{
				// Only Sign is accepted, so an image whose sign_ reads as ReverseSign fails here.
				return (BmbHeader.sign_ == (uint)fileformat.bmb.Header.ID.Sign && BmbHeader.version_ == (uint)fileformat.bmb.Header.ID.Version);
			}
			private bool IsInitializedData()
			{
				// True when bit 0 of runtime_flag_ is set.
				return ((BmbHeader.runtime_flag_ & (uint)fileformat.bmb.Header.ID.RuntimeFlag_is_mapped) == 1);
			}
		}
	}
}
