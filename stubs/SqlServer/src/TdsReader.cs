// Stands in for SQL Server: reads the little-endian fields of a TDS message the client sent.
using System;
using System.IO;
using System.Text;

namespace SqlServer
{
	/// <summary>
	/// Cursor over the payload of one TDS message.
	/// </summary>
	internal sealed class TdsReader
	{
		readonly byte[] _data;
		int _nPos;

		public TdsReader(byte[] data, int nPos)
		{
			_data = data;
			_nPos = nPos;
		}

		public int Position { get { return _nPos; } set { _nPos = value; } }
		public bool AtEnd { get { return _nPos >= _data.Length; } }
		public byte Peek() { return _data[_nPos]; }

		void Need(int n)
		{
			if (n < 0 || _nPos + n > _data.Length)
				throw new InvalidDataException("TDS message is shorter than its fields");
		}

		public byte ReadByte() { Need(1); return _data[_nPos++]; }
		public ushort ReadUInt16() { Need(2); ushort n = BitConverter.ToUInt16(_data, _nPos); _nPos += 2; return n; }
		public short ReadInt16() { return (short)ReadUInt16(); }
		public int ReadInt32() { Need(4); int n = BitConverter.ToInt32(_data, _nPos); _nPos += 4; return n; }
		public uint ReadUInt32() { return (uint)ReadInt32(); }
		public long ReadInt64() { Need(8); long n = BitConverter.ToInt64(_data, _nPos); _nPos += 8; return n; }
		public float ReadSingle() { Need(4); float f = BitConverter.ToSingle(_data, _nPos); _nPos += 4; return f; }
		public double ReadDouble() { Need(8); double d = BitConverter.ToDouble(_data, _nPos); _nPos += 8; return d; }

		public byte[] ReadBytes(int n)
		{
			Need(n);
			byte[] b = new byte[n];
			Array.Copy(_data, _nPos, b, 0, n);
			_nPos += n;
			return b;
		}

		public string ReadUnicode(int nChars) { return Encoding.Unicode.GetString(ReadBytes(nChars * 2)); }
		public string ReadBVarChar() { return ReadUnicode(ReadByte()); }
		public string ReadUsVarChar() { return ReadUnicode(ReadUInt16()); }

		/// <summary>Reads a PLP value (partially length-prefixed chunks); null for PLP NULL.</summary>
		public byte[] ReadPlp()
		{
			ulong nTotal = (ulong)ReadInt64();
			if (nTotal == ulong.MaxValue)
				return null;
			MemoryStream ms = new MemoryStream();
			for (;;)
			{
				int nChunk = ReadInt32();
				if (nChunk == 0)
					break;
				Need(nChunk);
				ms.Write(_data, _nPos, nChunk);
				_nPos += nChunk;
			}
			return ms.ToArray();
		}

		/// <summary>Skips ALL_HEADERS (TDS 7.2+) and returns the transaction descriptor it carries, 0 if none.</summary>
		public long SkipAllHeaders()
		{
			int nStart = _nPos;
			int nTotal = ReadInt32();
			long nDescriptor = 0;
			while (_nPos < nStart + nTotal)
			{
				int nHdrStart = _nPos;
				int nLen = ReadInt32();
				ushort nType = ReadUInt16();
				// Only the transaction-descriptor header (type 2) is read; others, such as a
				// query-notification request, are skipped, where SQL Server acts on them.
				if (nType == 2)
					nDescriptor = ReadInt64();
				_nPos = nHdrStart + nLen;
			}
			_nPos = nStart + nTotal;
			return nDescriptor;
		}
	}
}
