// Stands in for SQL Server: the TDS TYPE_INFO of a column or parameter and the encoding of its values (MS-TDS 2.2.5.4, 2.2.5.5).
using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServer
{
	/// <summary>
	/// A TDS data type (type byte, maximum length, precision, scale, collation) that reads and writes values of its kind.
	/// </summary>
	internal sealed class TdsType
	{
		public const byte NULLTYPE = 0x1F, INT1 = 0x30, BIT = 0x32, INT2 = 0x34, INT4 = 0x38, DATETIM4 = 0x3A, FLT4 = 0x3B, MONEY = 0x3C,
			DATETIME = 0x3D, FLT8 = 0x3E, MONEY4 = 0x7A, INT8 = 0x7F, GUID = 0x24, INTN = 0x26, BITN = 0x68, FLTN = 0x6D, MONEYN = 0x6E,
			DATETIMN = 0x6F, DECIMALN = 0x6A, NUMERICN = 0x6C, DATEN = 0x28, TIMEN = 0x29, DATETIME2N = 0x2A, DATETIMEOFFSETN = 0x2B,
			BIGVARBINARY = 0xA5, BIGVARCHAR = 0xA7, BIGBINARY = 0xAD, BIGCHAR = 0xAF, NVARCHAR = 0xE7, NCHAR = 0xEF,
			TEXT = 0x23, NTEXT = 0x63, IMAGE = 0x22, XML = 0xF1, SSVARIANT = 0x62;

		/// <summary>SQL_Latin1_General_CP1_CI_AS.</summary>
		public static readonly byte[] DefaultCollation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
		static readonly DateTime s_dt1900 = new DateTime(1900, 1, 1);
		static Encoding s_ansi;

		public byte Type;
		public int MaxLength;
		public byte Precision;
		public byte Scale;
		public byte[] Collation;

		public TdsType(byte type, int maxLength)
		{
			Type = type;
			MaxLength = maxLength;
			if (IsChar)
				Collation = DefaultCollation;
		}

		/// <summary>Single-byte text (varchar, char, text) uses code page 1252.</summary>
		static Encoding Ansi
		{
			get
			{
				if (s_ansi == null)
				{
					try { s_ansi = Encoding.GetEncoding(1252); }
					catch (Exception) { s_ansi = Encoding.GetEncoding(28591); }
				}
				return s_ansi;
			}
		}

		public bool IsChar { get { return Type == BIGVARCHAR || Type == BIGCHAR || Type == NVARCHAR || Type == NCHAR || Type == TEXT || Type == NTEXT; } }
		public bool IsUnicode { get { return Type == NVARCHAR || Type == NCHAR || Type == NTEXT || Type == XML; } }
		public bool IsBinary { get { return Type == BIGVARBINARY || Type == BIGBINARY || Type == IMAGE; } }
		public bool IsPlp { get { return Type == XML || (MaxLength == 0xFFFF && (Type == BIGVARBINARY || Type == BIGVARCHAR || Type == NVARCHAR)); } }
		public bool IsLong { get { return Type == TEXT || Type == NTEXT || Type == IMAGE; } }
		bool IsUShortLen { get { return Type == BIGVARBINARY || Type == BIGVARCHAR || Type == BIGBINARY || Type == BIGCHAR || Type == NVARCHAR || Type == NCHAR; } }

		/// <summary>Reads a TYPE_INFO as a client sends it in an RPC parameter.</summary>
		public static TdsType Read(TdsReader r)
		{
			TdsType t = new TdsType(r.ReadByte(), 0);
			switch (t.Type)
			{
				case NULLTYPE: break;
				case INT1: case BIT: t.MaxLength = 1; break;
				case INT2: t.MaxLength = 2; break;
				case INT4: case DATETIM4: case FLT4: case MONEY4: t.MaxLength = 4; break;
				case MONEY: case DATETIME: case FLT8: case INT8: t.MaxLength = 8; break;
				case GUID: case INTN: case BITN: case FLTN: case MONEYN: case DATETIMN: t.MaxLength = r.ReadByte(); break;
				case DECIMALN: case NUMERICN: t.MaxLength = r.ReadByte(); t.Precision = r.ReadByte(); t.Scale = r.ReadByte(); break;
				case DATEN: t.MaxLength = 3; break;
				case TIMEN: case DATETIME2N: case DATETIMEOFFSETN: t.Scale = r.ReadByte(); break;
				case BIGVARBINARY: case BIGBINARY: t.MaxLength = r.ReadUInt16(); break;
				case BIGVARCHAR: case BIGCHAR: case NVARCHAR: case NCHAR: t.MaxLength = r.ReadUInt16(); t.Collation = r.ReadBytes(5); break;
				case TEXT: case NTEXT: t.MaxLength = r.ReadInt32(); t.Collation = r.ReadBytes(5); break;
				case IMAGE: t.MaxLength = r.ReadInt32(); break;
				case XML:
					t.MaxLength = 0xFFFF;
					if (r.ReadByte() != 0)
					{
						// XML schema names are read and dropped, so typed XML is treated as
						// untyped, unlike SQL Server, which validates the value against the schema
						// collection.
						r.ReadBVarChar();
						r.ReadBVarChar();
						r.ReadUsVarChar();
					}
					break;
				default:
					throw new NotSupportedException(string.Format("TDS parameter type 0x{0:X2} is not supported", t.Type));
			}
			return t;
		}

		/// <summary>Reads a parameter value of this type; null for NULL.</summary>
		public object ReadValue(TdsReader r)
		{
			int nLen;
			switch (Type)
			{
				case NULLTYPE: return null;
				case INT1: return r.ReadByte();
				case BIT: return r.ReadByte() != 0;
				case INT2: return r.ReadInt16();
				case INT4: return r.ReadInt32();
				case INT8: return r.ReadInt64();
				case FLT4: return r.ReadSingle();
				case FLT8: return r.ReadDouble();
				case MONEY: return DecodeMoney(r, 8);
				case MONEY4: return DecodeMoney(r, 4);
				case DATETIME: return DecodeDateTime(r, 8);
				case DATETIM4: return DecodeDateTime(r, 4);
			}
			if (IsPlp)
				return Decode(r.ReadPlp());
			if (IsLong)
			{
				nLen = r.ReadInt32();
				return nLen < 0 ? null : Decode(r.ReadBytes(nLen));
			}
			if (IsUShortLen)
			{
				nLen = r.ReadUInt16();
				return nLen == 0xFFFF ? null : Decode(r.ReadBytes(nLen));
			}
			nLen = r.ReadByte();
			if (nLen == 0)
				return null;
			switch (Type)
			{
				case INTN:
					switch (nLen)
					{
						case 1: return r.ReadByte();
						case 2: return r.ReadInt16();
						case 4: return r.ReadInt32();
						default: return r.ReadInt64();
					}
				case BITN: return r.ReadByte() != 0;
				case FLTN: return nLen == 4 ? (object)r.ReadSingle() : r.ReadDouble();
				case MONEYN: return DecodeMoney(r, nLen);
				case DATETIMN: return DecodeDateTime(r, nLen);
				case GUID: return new Guid(r.ReadBytes(16));
				case DECIMALN:
				case NUMERICN:
				{
					bool bPositive = r.ReadByte() != 0;
					byte[] mag = r.ReadBytes(nLen - 1);
					byte[] le = new byte[mag.Length + 1];
					Array.Copy(mag, le, mag.Length);
					BigInteger m = new BigInteger(le);
					return ToDecimal(bPositive ? m : -m, Scale);
				}
				case DATEN: return new DateTime(1, 1, 1).AddDays(ReadUInt24(r));
				case TIMEN: return new TimeSpan(ReadTime(r, nLen));
				case DATETIME2N:
				{
					long nTicks = ReadTime(r, nLen - 3);
					return new DateTime(1, 1, 1).AddDays(ReadUInt24(r)).AddTicks(nTicks);
				}
				case DATETIMEOFFSETN:
				{
					long nTicks = ReadTime(r, nLen - 5);
					DateTime dtUtc = new DateTime(1, 1, 1).AddDays(ReadUInt24(r)).AddTicks(nTicks);
					short nOffset = r.ReadInt16();
					return new DateTimeOffset(dtUtc.AddMinutes(nOffset), TimeSpan.FromMinutes(nOffset));
				}
			}
			throw new NotSupportedException(string.Format("TDS parameter type 0x{0:X2} is not supported", Type));
		}

		object Decode(byte[] data)
		{
			if (data == null)
				return null;
			if (IsBinary)
				return data;
			// The collation read with a value is not consulted: single-byte text always decodes
			// with code page 1252 or Latin-1, while SQL Server uses the collation's code page.
			return (IsUnicode ? Encoding.Unicode : Ansi).GetString(data);
		}

		static int ReadUInt24(TdsReader r)
		{
			byte[] b = r.ReadBytes(3);
			return b[0] | (b[1] << 8) | (b[2] << 16);
		}

		long ReadTime(TdsReader r, int nLen)
		{
			byte[] b = r.ReadBytes(nLen);
			long n = 0;
			for (int i = nLen - 1; i >= 0; i--)
				n = (n << 8) | b[i];
			for (int i = Scale; i < 7; i++)
				n *= 10;
			return n;
		}

		static decimal DecodeMoney(TdsReader r, int nLen)
		{
			if (nLen == 4)
				return r.ReadInt32() / 10000m;
			long nHi = r.ReadInt32();
			uint nLo = r.ReadUInt32();
			return ((nHi << 32) | nLo) / 10000m;
		}

		static DateTime DecodeDateTime(TdsReader r, int nLen)
		{
			if (nLen == 4)
				return s_dt1900.AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16());
			int nDays = r.ReadInt32();
			uint nTicks300 = r.ReadUInt32();
			return s_dt1900.AddDays(nDays).AddTicks((long)Math.Round(nTicks300 * 10000000.0 / 300.0 / 10000.0) * 10000);
		}

		static decimal ToDecimal(BigInteger m, int nScale)
		{
			// Values beyond what a .NET decimal holds lose low digits or overflow, whereas SQL
			// Server keeps up to 38 digits.
			while (nScale > 28 || BigInteger.Abs(m) > new BigInteger(decimal.MaxValue))
			{
				if (nScale == 0)
					throw new OverflowException("decimal value out of range");
				m = BigInteger.Divide(m, 10);
				nScale--;
			}
			bool bNeg = m.Sign < 0;
			byte[] b = BigInteger.Abs(m).ToByteArray();
			byte[] b12 = new byte[12];
			Array.Copy(b, b12, Math.Min(12, b.Length));
			return new decimal(BitConverter.ToInt32(b12, 0), BitConverter.ToInt32(b12, 4), BitConverter.ToInt32(b12, 8), bNeg, (byte)nScale);
		}

		/// <summary>The scale a decimal value carries.</summary>
		public static int ScaleOf(decimal d)
		{
			return (decimal.GetBits(d)[3] >> 16) & 0xFF;
		}

		/// <summary>Writes this TYPE_INFO (COLMETADATA, RETURNVALUE).</summary>
		public void WriteInfo(TokenWriter w)
		{
			w.Byte(Type);
			switch (Type)
			{
				case GUID: case INTN: case BITN: case FLTN: case MONEYN: case DATETIMN: w.Byte((byte)MaxLength); break;
				case DECIMALN: case NUMERICN: w.Byte((byte)MaxLength); w.Byte(Precision); w.Byte(Scale); break;
				case TIMEN: case DATETIME2N: case DATETIMEOFFSETN: w.Byte(Scale); break;
				case XML: w.Byte(0); break;
				case SSVARIANT: w.Int(MaxLength); break;
				default:
					if (IsUShortLen)
						w.UShort((ushort)MaxLength);
					else if (IsLong)
						w.Int(MaxLength);
					if (IsChar)
						w.Bytes(Collation ?? DefaultCollation);
					break;
			}
		}

		/// <summary>Writes a value (converted to this type) as a ROW or RETURNVALUE carries it.</summary>
		public void WriteValue(TokenWriter w, object v)
		{
			if (v is DBNull)
				v = null;
			if (Type == SSVARIANT)
			{
				WriteVariant(w, v == null ? null : SqlVariant.FromJson(ToText(v)));
				return;
			}
			if (IsPlp || IsUShortLen || IsLong)
			{
				byte[] data = null;
				if (v != null)
				{
					if (IsBinary)
						data = ToBytes(v);
					else
						data = (IsUnicode ? Encoding.Unicode : Ansi).GetBytes(ToText(v));
				}
				if (IsPlp)
					w.Plp(data);
				else if (IsLong)
				{
					// text, ntext, image in a row: text pointer and timestamp precede the data
					if (data == null)
						w.Byte(0);
					else
					{
						w.Byte(16);
						// Text pointer and timestamp are sent as zeros, where SQL Server sends a
						// real pointer and timestamp for the stored value.
						w.Bytes(new byte[16]);
						w.Bytes(new byte[8]);
						w.Int(data.Length);
						w.Bytes(data);
					}
				}
				else if (data == null)
					w.UShort(0xFFFF);
				else
				{
					w.UShort((ushort)data.Length);
					w.Bytes(data);
				}
				return;
			}
			if (v == null)
			{
				w.Byte(0);
				return;
			}
			CultureInfo ci = CultureInfo.InvariantCulture;
			switch (Type)
			{
				case INTN:
					w.Byte((byte)MaxLength);
					switch (MaxLength)
					{
						case 1: w.Byte(Convert.ToByte(v, ci)); break;
						case 2: w.Short(Convert.ToInt16(v, ci)); break;
						case 4: w.Int(Convert.ToInt32(v, ci)); break;
						default: w.Long(Convert.ToInt64(v, ci)); break;
					}
					break;
				case BITN:
					w.Byte(1);
					w.Byte((byte)(ToBool(v) ? 1 : 0));
					break;
				case FLTN:
					w.Byte((byte)MaxLength);
					if (MaxLength == 4)
						w.Bytes(BitConverter.GetBytes(Convert.ToSingle(v, ci)));
					else
						w.Bytes(BitConverter.GetBytes(Convert.ToDouble(v, ci)));
					break;
				case MONEYN:
				{
					long n = (long)Math.Round(Convert.ToDecimal(v, ci) * 10000m);
					w.Byte((byte)MaxLength);
					if (MaxLength == 4)
						w.Int((int)n);
					else
					{
						w.Int((int)(n >> 32));
						w.Int((int)n);
					}
					break;
				}
				case DATETIMN:
				{
					DateTime dt = ToDateTime(v);
					w.Byte((byte)MaxLength);
					if (MaxLength == 4)
					{
						w.UShort((ushort)(dt.Date - s_dt1900).Days);
						w.UShort((ushort)Math.Round(dt.TimeOfDay.TotalMinutes));
					}
					else
					{
						int nDays = (int)Math.Floor((dt - s_dt1900).TotalDays);
						long nTicks300 = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
						if (nTicks300 >= 300L * 86400)
						{
							nDays++;
							nTicks300 = 0;
						}
						w.Int(nDays);
						w.Int((int)nTicks300);
					}
					break;
				}
				case GUID:
					w.Byte(16);
					w.Bytes((v is Guid ? (Guid)v : new Guid(v.ToString())).ToByteArray());
					break;
				case DECIMALN:
				case NUMERICN:
				{
					decimal d = Convert.ToDecimal(v, ci);
					int[] bits = decimal.GetBits(d);
					BigInteger m = ((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0];
					int nScale = ScaleOf(d);
					if (nScale < Scale)
						m *= BigInteger.Pow(10, Scale - nScale);
					else if (nScale > Scale)
					{
						BigInteger div = BigInteger.Pow(10, nScale - Scale);
						m = BigInteger.Divide(m + div / 2, div);
					}
					byte[] b = m.ToByteArray();
					byte[] b16 = new byte[16];
					Array.Copy(b, b16, Math.Min(16, b.Length));
					w.Byte(17);
					w.Byte((byte)(d < 0 ? 0 : 1));
					w.Bytes(b16);
					break;
				}
				case DATEN:
				case DATETIME2N:
				case TIMEN:
				case DATETIMEOFFSETN:
				{
					DateTime dt = Type == TIMEN ? new DateTime(1, 1, 1).Add(v is TimeSpan ? (TimeSpan)v : ToDateTime(v).TimeOfDay) : ToDateTime(v);
					int nTimeLen = Scale <= 2 ? 3 : Scale <= 4 ? 4 : 5;
					int nLen = Type == DATEN ? 3 : Type == TIMEN ? nTimeLen : Type == DATETIME2N ? nTimeLen + 3 : nTimeLen + 5;
					w.Byte((byte)nLen);
					if (Type != DATEN)
					{
						long n = dt.TimeOfDay.Ticks;
						for (int i = Scale; i < 7; i++)
							n /= 10;
						for (int i = 0; i < nTimeLen; i++)
							w.Byte((byte)(n >> (8 * i)));
					}
					if (Type != TIMEN)
					{
						int nDays = (dt.Date - new DateTime(1, 1, 1)).Days;
						w.Byte((byte)nDays);
						w.Byte((byte)(nDays >> 8));
						w.Byte((byte)(nDays >> 16));
					}
					// The offset is always written as zero and the clock time comes from
					// DateTimeOffset.DateTime, so the value's offset is dropped; SQL Server sends
					// UTC time plus the stored offset.
					if (Type == DATETIMEOFFSETN)
						w.Short(0);
					break;
				}
				default:
					throw new NotSupportedException(string.Format("TDS type 0x{0:X2} cannot be written", Type));
			}
		}

		/// <summary>A sql_variant value (MS-TDS 2.2.5.5.4): its length, then base type, property bytes and the value
		/// (int, bigint, bit, float or nvarchar).</summary>
		static void WriteVariant(TokenWriter w, object v)
		{
			if (v == null)
			{
				w.Int(0);
				return;
			}
			CultureInfo ci = CultureInfo.InvariantCulture;
			if (v is string)
			{
				byte[] data = Encoding.Unicode.GetBytes((string)v);
				w.Int(2 + 7 + data.Length);
				w.Byte(NVARCHAR);
				w.Byte(7);
				w.Bytes(DefaultCollation);
				w.UShort(8000);
				w.Bytes(data);
			}
			else if (v is bool)
			{
				w.Int(2 + 1);
				w.Byte(BIT);
				w.Byte(0);
				w.Byte((byte)((bool)v ? 1 : 0));
			}
			else if (v is int)
			{
				w.Int(2 + 4);
				w.Byte(INT4);
				w.Byte(0);
				w.Int((int)v);
			}
			else if (v is long)
			{
				w.Int(2 + 8);
				w.Byte(INT8);
				w.Byte(0);
				w.Long((long)v);
			}
			else
			{
				// Any other value, a decimal for one, goes out as float, where SQL Server keeps
				// the variant's own base type.
				w.Int(2 + 8);
				w.Byte(FLT8);
				w.Byte(0);
				w.Bytes(BitConverter.GetBytes(Convert.ToDouble(v, ci)));
			}
		}

		static bool ToBool(object v)
		{
			string s = v as string;
			if (s != null)
				return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase) || s == "t";
			return Convert.ToBoolean(v, CultureInfo.InvariantCulture);
		}

		static DateTime ToDateTime(object v)
		{
			if (v is DateTimeOffset)
				return ((DateTimeOffset)v).DateTime;
			return Convert.ToDateTime(v, CultureInfo.InvariantCulture);
		}

		static byte[] ToBytes(object v)
		{
			byte[] b = v as byte[];
			if (b != null)
				return b;
			if (v is Guid)
				return ((Guid)v).ToByteArray();
			string s = v as string;
			if (s != null)
				return Encoding.Unicode.GetBytes(s);
			throw new InvalidCastException("cannot send " + v.GetType().Name + " as binary");
		}

		/// <summary>Text form of a value for character columns.</summary>
		public static string ToText(object v)
		{
			if (v is string)
				return (string)v;
			if (v is bool)
				return (bool)v ? "1" : "0";
			if (v is DateTime)
				return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
			if (v is byte[])
				return BitConverter.ToString((byte[])v).Replace("-", "");
			System.Collections.IEnumerable list = v as System.Collections.IEnumerable;
			if (list != null)
			{
				StringBuilder sb = new StringBuilder("{");
				foreach (object o in list)
					sb.Append(sb.Length > 1 ? "," : "").Append(o == null || o is DBNull ? "NULL" : ToText(o));
				return sb.Append('}').ToString();
			}
			return Convert.ToString(v, CultureInfo.InvariantCulture);
		}
	}
}
