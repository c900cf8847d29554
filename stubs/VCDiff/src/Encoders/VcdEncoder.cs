// Stands in for the VCDiff library: VCDIFF (RFC 3284) encoder. Cuts the target into windows, finds
// matches in the source and in the window already passed through hash tables of 8-byte keys, and
// writes ADD, RUN and COPY instructions with the default code table and address caches.
using System;
using System.Collections.Generic;
using System.IO;
using VCDiff.Includes;

namespace VCDiff.Encoders
{
	/// <summary>
	/// Writes a VCDIFF delta that rebuilds a target from a source held in memory.
	/// </summary>
	internal sealed class VcdEncoder
	{
		private const int WindowSize = 1 << 23;
		private const int KeyLen = 8;
		private const int MinMatch = 8;
		private const int MinRun = 8;
		private const int VCD_SOURCE = 0x01;
		private const int MaxCandidates = 16;
		private const int GoodMatch = 256;

		private struct Inst
		{
			public byte Type;
			public int Size;
			public int Addr;		// ADD: offset in window; RUN: the byte; COPY: source or window offset
			public bool FromSource;
		}

		private readonly byte[] _abSource;
		private readonly int _nSourceLen;
		private readonly bool _bFast;
		private readonly int[] _anSourceTable;
		private readonly int _nSourceBits;
		private readonly int _nSourceStep;
		private readonly int[] _anSourceChain;		// per indexed source position: the previous one with the same hash, plus 1
		private readonly AddressCache _cache = new AddressCache();

		/// <summary>
		/// abSource holds the source (nSourceLen bytes, none for an empty source). bFast skips all
		/// matching: the target is written as ADD and RUN only.
		/// </summary>
		public VcdEncoder(byte[] abSource, int nSourceLen, bool bFast)
		{
			_abSource = abSource;
			_nSourceLen = nSourceLen;
			_bFast = bFast;
			if (!bFast && nSourceLen >= KeyLen)
			{
				_nSourceBits = Bits(nSourceLen, 24);
				_anSourceTable = new int[1 << _nSourceBits];
				_nSourceStep = Math.Max(1, nSourceLen >> (_nSourceBits - 1));
				_anSourceChain = new int[nSourceLen / _nSourceStep + 1];
				for (int p = 0; p + KeyLen <= nSourceLen; p += _nSourceStep)
				{
					int h = Hash(BitConverter.ToUInt64(abSource, p), _nSourceBits);
					_anSourceChain[p / _nSourceStep] = _anSourceTable[h];
					_anSourceTable[h] = p + 1;
				}
			}
		}

		private static int Bits(int nLen, int nMax)
		{
			int nBits = 10;
			while (nBits < nMax && (1 << (nBits - 1)) < nLen)
				nBits++;
			return nBits;
		}

		private static int Hash(ulong nKey, int nBits)
		{
			return (int)((nKey * 0x9E3779B97F4A7C15UL) >> (64 - nBits));
		}

		/// <summary>
		/// Reads the target from its current position to its end and writes the delta to sDelta;
		/// crc, when not null, receives every target byte.
		/// </summary>
		public void Encode(Stream sTarget, Stream sDelta, Crc32 crc)
		{
			sDelta.Write(new byte[] { 0xD6, 0xC3, 0xC4, 0x00, 0x00 }, 0, 5);
			byte[] abWin = new byte[WindowSize];
			int nLen;
			bool bFirst = true;
			// an empty target still gets one (empty) window: decoders refuse a delta without any
			while ((nLen = Fill(sTarget, abWin)) > 0 || bFirst)
			{
				if (crc != null)
					crc.Update(abWin, 0, nLen);
				EncodeWindow(abWin, nLen, sDelta);
				bFirst = false;
			}
			sDelta.Flush();
		}

		private static int Fill(Stream s, byte[] abBuf)
		{
			int nDone = 0;
			int nRead;
			while (nDone < abBuf.Length && (nRead = s.Read(abBuf, nDone, abBuf.Length - nDone)) > 0)
				nDone += nRead;
			return nDone;
		}

		private void EncodeWindow(byte[] w, int n, Stream sDelta)
		{
			List<Inst> listInst = FindInstructions(w, n);

			// the source segment covers just the source bytes the COPYs use
			int nLo = int.MaxValue, nHi = 0;
			foreach (Inst inst in listInst)
			{
				if (inst.Type == CodeTable.COPY && inst.FromSource)
				{
					nLo = Math.Min(nLo, inst.Addr);
					nHi = Math.Max(nHi, inst.Addr + inst.Size);
				}
			}
			int nSegLen = (nHi > 0) ? nHi - nLo : 0;

			MemoryStream msData = new MemoryStream();
			MemoryStream msInst = new MemoryStream();
			MemoryStream msAddr = new MemoryStream();
			CodeTable table = CodeTable.Default;
			_cache.Reset();
			int nOut = 0;
			int nLastOpPos = -1;
			Inst lastInst = new Inst();
			int nLastMode = 0;
			foreach (Inst inst in listInst)
			{
				int nMode = 0;
				if (inst.Type == CodeTable.ADD)
				{
					msData.Write(w, inst.Addr, inst.Size);
				}
				else if (inst.Type == CodeTable.RUN)
				{
					msData.WriteByte((byte)inst.Addr);
				}
				else
				{
					int nAddr = inst.FromSource ? inst.Addr - nLo : nSegLen + inst.Addr;
					nMode = _cache.Encode(nAddr, nSegLen + nOut, msAddr);
				}
				nOut += inst.Size;

				// join with the previous instruction when the table has an opcode for the pair
				if (nLastOpPos >= 0)
				{
					int nPair = table.Pair(lastInst.Type, lastInst.Size, nLastMode, inst.Type, inst.Size, nMode);
					if (nPair >= 0)
					{
						msInst.GetBuffer()[nLastOpPos] = (byte)nPair;
						nLastOpPos = -1;
						continue;
					}
				}
				bool bInline;
				int nOp = table.Single(inst.Type, inst.Size, nMode, out bInline);
				nLastOpPos = bInline ? (int)msInst.Length : -1;
				lastInst = inst;
				nLastMode = nMode;
				msInst.WriteByte((byte)nOp);
				if (!bInline)
					VarInt.Write(msInst, inst.Size);
			}

			MemoryStream msBody = new MemoryStream();
			VarInt.Write(msBody, n);
			msBody.WriteByte(0);				// Delta_Indicator: no secondary compression
			VarInt.Write(msBody, msData.Length);
			VarInt.Write(msBody, msInst.Length);
			VarInt.Write(msBody, msAddr.Length);
			msData.WriteTo(msBody);
			msInst.WriteTo(msBody);
			msAddr.WriteTo(msBody);

			MemoryStream msHead = new MemoryStream();
			msHead.WriteByte((byte)(nSegLen > 0 ? VCD_SOURCE : 0));
			if (nSegLen > 0)
			{
				VarInt.Write(msHead, nSegLen);
				VarInt.Write(msHead, nLo);
			}
			VarInt.Write(msHead, msBody.Length);
			msHead.WriteTo(sDelta);
			msBody.WriteTo(sDelta);
		}

		// Measures the match of target position i with source position c (extended back no further
		// than nAddStart) and keeps it when it beats the best so far.
		private void TrySource(byte[] w, int n, int i, int nAddStart, int c, ref byte nBestType, ref bool bBestSource, ref int nBestStart, ref int nBestLen, ref int nBestAddr)
		{
			if (c < 0 || c + KeyLen > _nSourceLen || BitConverter.ToUInt64(_abSource, c) != BitConverter.ToUInt64(w, i))
				return;
			int nFwd = KeyLen;
			while (i + nFwd < n && c + nFwd < _nSourceLen && w[i + nFwd] == _abSource[c + nFwd])
				nFwd++;
			int nBack = 0;
			while (i - nBack > nAddStart && c - nBack > 0 && w[i - nBack - 1] == _abSource[c - nBack - 1])
				nBack++;
			if (nFwd + nBack > nBestLen)
			{
				nBestType = CodeTable.COPY;
				bBestSource = true;
				nBestStart = i - nBack;
				nBestLen = nFwd + nBack;
				nBestAddr = c - nBack;
			}
		}

		private List<Inst> FindInstructions(byte[] w, int n)
		{
			List<Inst> listInst = new List<Inst>();
			int nTargetBits = Bits(n, 22);
			int[] anTargetTable = _bFast ? null : new int[1 << nTargetBits];
			int[] anTargetChain = _bFast ? null : new int[n];
			int nLastSourceEnd = -1, nLastTargetEnd = 0;
			int nAddStart = 0;
			int i = 0;
			while (i + KeyLen <= n)
			{
				int nBestStart = i, nBestLen = 0, nBestAddr = 0;
				byte nBestType = CodeTable.NOOP;
				bool bBestSource = false;

				int nRun = 1;
				while (i + nRun < n && w[i + nRun] == w[i])
					nRun++;
				if (nRun >= MinRun)
				{
					nBestType = CodeTable.RUN;
					nBestLen = nRun;
					nBestAddr = w[i];
				}

				if (!_bFast)
				{
					ulong nKey = BitConverter.ToUInt64(w, i);
					// first the source byte that would follow the last source COPY at this distance
					// (a changed stretch of equal length), then the source positions with this key
					if (nLastSourceEnd >= 0)
						TrySource(w, n, i, nAddStart, nLastSourceEnd + (i - nLastTargetEnd), ref nBestType, ref bBestSource, ref nBestStart, ref nBestLen, ref nBestAddr);
					if (_anSourceTable != null)
					{
						int c = _anSourceTable[Hash(nKey, _nSourceBits)] - 1;
						for (int k = 0; c >= 0 && k < MaxCandidates && nBestLen < GoodMatch; k++)
						{
							TrySource(w, n, i, nAddStart, c, ref nBestType, ref bBestSource, ref nBestStart, ref nBestLen, ref nBestAddr);
							c = _anSourceChain[c / _nSourceStep] - 1;
						}
					}
					int h = Hash(nKey, nTargetBits);
					int t = anTargetTable[h] - 1;
					anTargetChain[i] = t + 1;
					anTargetTable[h] = i + 1;
					for (int k = 0; t >= 0 && k < MaxCandidates && nBestLen < GoodMatch; k++)
					{
						if (BitConverter.ToUInt64(w, t) == nKey)
						{
							int nFwd = KeyLen;
							while (i + nFwd < n && w[i + nFwd] == w[t + nFwd])
								nFwd++;
							int nBack = 0;
							while (i - nBack > nAddStart && t - nBack > 0 && w[i - nBack - 1] == w[t - nBack - 1])
								nBack++;
							if (nFwd + nBack > nBestLen)
							{
								nBestType = CodeTable.COPY;
								bBestSource = false;
								nBestStart = i - nBack;
								nBestLen = nFwd + nBack;
								nBestAddr = t - nBack;
							}
						}
						t = anTargetChain[t] - 1;
					}
				}

				if (nBestLen < MinMatch)
				{
					i++;
					continue;
				}
				if (nBestStart > nAddStart)
					listInst.Add(new Inst { Type = CodeTable.ADD, Size = nBestStart - nAddStart, Addr = nAddStart });
				listInst.Add(new Inst { Type = nBestType, Size = nBestLen, Addr = nBestAddr, FromSource = bBestSource });
				int nNext = nBestStart + nBestLen;
				if (!_bFast)
				{
					for (int p = i + 1; p < nNext && p + KeyLen <= n; p++)
					{
						int h = Hash(BitConverter.ToUInt64(w, p), nTargetBits);
						anTargetChain[p] = anTargetTable[h];
						anTargetTable[h] = p + 1;
					}
				}
				if (bBestSource && nBestType == CodeTable.COPY)
				{
					nLastSourceEnd = nBestAddr + nBestLen;
					nLastTargetEnd = nNext;
				}
				i = nAddStart = nNext;
			}
			if (n > nAddStart)
				listInst.Add(new Inst { Type = CodeTable.ADD, Size = n - nAddStart, Addr = nAddStart });
			return listInst;
		}
	}
}
