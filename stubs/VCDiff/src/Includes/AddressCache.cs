// Stands in for the VCDiff library: the COPY address caches of RFC 3284 section 5.1-5.4
// (near cache of 4 slots, same cache of 3*256 slots, modes SELF, HERE, near and same).
using System;
using System.IO;

namespace VCDiff.Includes
{
	/// <summary>
	/// Address cache shared by encoder and decoder; reset at the start of every window.
	/// </summary>
	internal sealed class AddressCache
	{
		/// <summary>Mode: address written as is.</summary>
		public const int VCD_SELF = 0;
		/// <summary>Mode: address written as distance back from the current position.</summary>
		public const int VCD_HERE = 1;

		private readonly int[] _anNear = new int[CodeTable.NearSize];
		private readonly int[] _anSame = new int[CodeTable.SameSize * 256];
		private int _nNextSlot;

		/// <summary>
		/// Empties the cache, as at the start of a window.
		/// </summary>
		public void Reset()
		{
			Array.Clear(_anNear, 0, _anNear.Length);
			Array.Clear(_anSame, 0, _anSame.Length);
			_nNextSlot = 0;
		}

		private void Update(int nAddr)
		{
			_anNear[_nNextSlot] = nAddr;
			_nNextSlot = (_nNextSlot + 1) % CodeTable.NearSize;
			_anSame[nAddr % _anSame.Length] = nAddr;
		}

		/// <summary>
		/// Chooses the cheapest mode for nAddr at position nHere, appends the encoded address to
		/// msAddr, updates the cache and returns the mode.
		/// </summary>
		public int Encode(int nAddr, int nHere, MemoryStream msAddr)
		{
			int nBestMode = VCD_SELF;
			int nBestValue = nAddr;
			int nBestLen = VarInt.Length(nAddr);

			int nHereLen = VarInt.Length(nHere - nAddr);
			if (nHereLen < nBestLen)
			{
				nBestMode = VCD_HERE;
				nBestValue = nHere - nAddr;
				nBestLen = nHereLen;
			}
			for (int i = 0; i < CodeTable.NearSize; i++)
			{
				int nDiff = nAddr - _anNear[i];
				if (nDiff >= 0 && VarInt.Length(nDiff) < nBestLen)
				{
					nBestMode = 2 + i;
					nBestValue = nDiff;
					nBestLen = VarInt.Length(nDiff);
				}
			}
			int nSlot = nAddr % _anSame.Length;
			bool bSame = _anSame[nSlot] == nAddr && nBestLen > 1;
			if (bSame)
			{
				nBestMode = 2 + CodeTable.NearSize + nSlot / 256;
				msAddr.WriteByte((byte)(nSlot % 256));
			}
			else
			{
				VarInt.Write(msAddr, nBestValue);
			}
			Update(nAddr);
			return nBestMode;
		}

		/// <summary>
		/// Reads an address of mode nMode at position nHere from abBuf (nPos moves on, below nEnd),
		/// updates the cache and returns the address.
		/// </summary>
		public int Decode(int nMode, int nHere, byte[] abBuf, ref int nPos, int nEnd)
		{
			int nAddr;
			if (nMode == VCD_SELF)
			{
				nAddr = VarInt.Read(abBuf, ref nPos, nEnd);
			}
			else if (nMode == VCD_HERE)
			{
				nAddr = nHere - VarInt.Read(abBuf, ref nPos, nEnd);
			}
			else if (nMode < 2 + CodeTable.NearSize)
			{
				nAddr = _anNear[nMode - 2] + VarInt.Read(abBuf, ref nPos, nEnd);
			}
			else if (nMode < 2 + CodeTable.NearSize + CodeTable.SameSize)
			{
				if (nPos >= nEnd)
					throw new InvalidDataException("VCDIFF address runs past its section");
				nAddr = _anSame[(nMode - 2 - CodeTable.NearSize) * 256 + abBuf[nPos++]];
			}
			else
			{
				throw new InvalidDataException("VCDIFF address mode out of range");
			}
			if (nAddr < 0 || nAddr >= nHere)
				throw new InvalidDataException("VCDIFF COPY address out of range");
			Update(nAddr);
			return nAddr;
		}
	}
}
