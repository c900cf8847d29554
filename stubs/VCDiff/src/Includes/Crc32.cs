// Stands in for the VCDiff library: running CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320,
// initial value and final XOR 0xFFFFFFFF, as zlib and PKZIP compute it) of a delta's target.
using System;

namespace VCDiff.Includes
{
	/// <summary>
	/// Running CRC-32 over bytes fed in pieces; Value gives the finished checksum of everything fed so far.
	/// </summary>
	internal sealed class Crc32
	{
		private static readonly uint[] s_aTable = BuildTable();
		private uint _nState = 0xFFFFFFFF;

		private static uint[] BuildTable()
		{
			uint[] aTable = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = ((c & 1) != 0) ? (0xEDB88320 ^ (c >> 1)) : (c >> 1);
				aTable[n] = c;
			}
			return aTable;
		}

		/// <summary>
		/// Adds nCount bytes of abData starting at nOffset.
		/// </summary>
		public void Update(byte[] abData, int nOffset, int nCount)
		{
			uint c = _nState;
			int nEnd = nOffset + nCount;
			for (int i = nOffset; i < nEnd; i++)
				c = s_aTable[(c ^ abData[i]) & 0xFF] ^ (c >> 8);
			_nState = c;
		}

		/// <summary>
		/// The CRC-32 of the bytes added so far.
		/// </summary>
		public uint Value
		{
			get { return _nState ^ 0xFFFFFFFF; }
		}
	}
}
