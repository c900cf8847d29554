// Stands in for the VCDiff library: the variable-length integers of RFC 3284 section 2
// (base 128, most significant digit first, high bit set on every byte but the last).
using System;
using System.IO;

namespace VCDiff.Includes
{
	/// <summary>
	/// Reads and writes RFC 3284 integers.
	/// </summary>
	internal static class VarInt
	{
		/// <summary>
		/// Appends nValue to msOut.
		/// </summary>
		public static void Write(MemoryStream msOut, long nValue)
		{
			if (nValue < 0)
				throw new ArgumentOutOfRangeException("nValue");
			byte[] abDigits = new byte[10];
			int nCount = 0;
			do
			{
				abDigits[nCount++] = (byte)(nValue & 0x7F);
				nValue >>= 7;
			} while (nValue != 0);
			for (int i = nCount - 1; i >= 0; i--)
				msOut.WriteByte((byte)(i > 0 ? abDigits[i] | 0x80 : abDigits[i]));
		}

		/// <summary>
		/// The number of bytes nValue takes when written.
		/// </summary>
		public static int Length(long nValue)
		{
			int nCount = 1;
			while ((nValue >>= 7) != 0)
				nCount++;
			return nCount;
		}

		/// <summary>
		/// Reads an integer from a stream. Returns false at the end of the stream before the first
		/// byte; throws InvalidDataException for an integer cut short or too large.
		/// </summary>
		public static bool TryRead(Stream sIn, out long nValue)
		{
			nValue = 0;
			for (int i = 0; ; i++)
			{
				int b = sIn.ReadByte();
				if (b < 0)
				{
					if (i == 0)
						return false;
					throw new InvalidDataException("VCDIFF integer cut short");
				}
				if (i >= 9)
					throw new InvalidDataException("VCDIFF integer too large");
				nValue = (nValue << 7) | (long)(b & 0x7F);
				if ((b & 0x80) == 0)
					return true;
			}
		}

		/// <summary>
		/// Reads an integer from a stream; the end of the stream is an error.
		/// </summary>
		public static long Read(Stream sIn)
		{
			long nValue;
			if (!TryRead(sIn, out nValue))
				throw new InvalidDataException("VCDIFF delta cut short");
			return nValue;
		}

		/// <summary>
		/// Reads an integer from abBuf at nPos, below nEnd, and moves nPos past it.
		/// </summary>
		public static int Read(byte[] abBuf, ref int nPos, int nEnd)
		{
			long nValue = 0;
			for (int i = 0; ; i++)
			{
				if (nPos >= nEnd)
					throw new InvalidDataException("VCDIFF integer runs past its section");
				int b = abBuf[nPos++];
				nValue = (nValue << 7) | (long)(b & 0x7F);
				if (nValue > int.MaxValue)
					throw new InvalidDataException("VCDIFF integer too large");
				if ((b & 0x80) == 0)
					return (int)nValue;
			}
		}
	}
}
