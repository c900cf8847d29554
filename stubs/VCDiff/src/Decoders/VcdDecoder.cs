// Stands in for the VCDiff library: VCDIFF (RFC 3284) decoder. Handles the default code table, the
// near/same address caches, windows against the source (VCD_SOURCE) or earlier target (VCD_TARGET),
// and xdelta3's application header and per-window Adler-32. Secondary compression and custom code
// tables are refused.
using System;
using System.IO;
using VCDiff.Includes;

namespace VCDiff.Decoders
{
	/// <summary>
	/// Rebuilds a target from a source and a VCDIFF delta.
	/// </summary>
	internal sealed class VcdDecoder
	{
		private const int VCD_DECOMPRESS = 0x01;
		private const int VCD_CODETABLE = 0x02;
		private const int VCD_APPHEADER = 0x04;
		private const int VCD_SOURCE = 0x01;
		private const int VCD_TARGET = 0x02;
		private const int VCD_ADLER32 = 0x04;
		private const int MaxWindow = 1 << 30;

		private readonly Stream _sSource;
		private readonly long _nSourceBase;
		private readonly Stream _sDelta;
		private readonly Stream _sTarget;
		private readonly Stream _sTargetRead;
		private readonly long _nTargetReadBase;
		private readonly Crc32 _crc;
		private readonly AddressCache _cache = new AddressCache();

		/// <summary>
		/// sSource (seekable, may be null for an empty source) is read from its current position;
		/// the delta is read from its current position and the target written at its current
		/// position. sTargetRead gives back what was written (the target itself when it can be
		/// read and sought, else a copy); crc, when not null, receives every target byte.
		/// </summary>
		public VcdDecoder(Stream sSource, Stream sDelta, Stream sTarget, Stream sTargetRead, Crc32 crc)
		{
			_sSource = sSource;
			_nSourceBase = (sSource != null) ? sSource.Position : 0;
			_sDelta = sDelta;
			_sTarget = sTarget;
			_sTargetRead = sTargetRead;
			_nTargetReadBase = (sTargetRead != null) ? sTargetRead.Position : 0;
			_crc = crc;
		}

		/// <summary>
		/// Decodes the whole delta. Throws InvalidDataException for a malformed delta and
		/// NotSupportedException for features this decoder lacks.
		/// </summary>
		public void Decode()
		{
			ReadHeader();
			int nWinIndicator;
			long nTargetDone = 0;
			while ((nWinIndicator = _sDelta.ReadByte()) >= 0)
				nTargetDone += DecodeWindow(nWinIndicator, nTargetDone);
			_sTarget.Flush();
		}

		private void ReadHeader()
		{
			byte[] abMagic = ReadExactly(_sDelta, 4);
			if (abMagic[0] != 0xD6 || abMagic[1] != 0xC3 || abMagic[2] != 0xC4 || abMagic[3] != 0x00)
				throw new InvalidDataException("not a VCDIFF delta");
			int nHdrIndicator = _sDelta.ReadByte();
			if (nHdrIndicator < 0 || (nHdrIndicator & ~(VCD_DECOMPRESS | VCD_CODETABLE | VCD_APPHEADER)) != 0)
				throw new InvalidDataException("bad VCDIFF header indicator");
			if ((nHdrIndicator & VCD_DECOMPRESS) != 0)
				throw new NotSupportedException("VCDIFF secondary compression is not supported");
			if ((nHdrIndicator & VCD_CODETABLE) != 0)
				throw new NotSupportedException("VCDIFF application code tables are not supported");
			if ((nHdrIndicator & VCD_APPHEADER) != 0)
			{
				long nAppLen = VarInt.Read(_sDelta);
				if (nAppLen > MaxWindow)
					throw new InvalidDataException("VCDIFF application header too large");
				ReadExactly(_sDelta, (int)nAppLen);
			}
		}

		private int DecodeWindow(int nWinIndicator, long nTargetDone)
		{
			if ((nWinIndicator & ~(VCD_SOURCE | VCD_TARGET | VCD_ADLER32)) != 0 || (nWinIndicator & (VCD_SOURCE | VCD_TARGET)) == (VCD_SOURCE | VCD_TARGET))
				throw new InvalidDataException("bad VCDIFF window indicator");

			byte[] abSegment = new byte[0];
			if ((nWinIndicator & (VCD_SOURCE | VCD_TARGET)) != 0)
			{
				long nSegSize = VarInt.Read(_sDelta);
				long nSegPos = VarInt.Read(_sDelta);
				if (nSegSize > MaxWindow)
					throw new InvalidDataException("VCDIFF source segment too large");
				if ((nWinIndicator & VCD_SOURCE) != 0)
				{
					if (_sSource == null && nSegSize > 0)
						throw new InvalidDataException("VCDIFF delta needs a source");
					abSegment = ReadAt(_sSource, _nSourceBase + nSegPos, (int)nSegSize);
				}
				else
				{
					if (nSegPos + nSegSize > nTargetDone)
						throw new InvalidDataException("VCDIFF target segment beyond the target written");
					abSegment = ReadAt(_sTargetRead, _nTargetReadBase + nSegPos, (int)nSegSize);
				}
			}

			long nDeltaLen = VarInt.Read(_sDelta);
			if (nDeltaLen > MaxWindow)
				throw new InvalidDataException("VCDIFF window too large");
			byte[] abDelta = ReadExactly(_sDelta, (int)nDeltaLen);
			int nEnd = abDelta.Length;
			int nPos = 0;
			int nTargetLen = VarInt.Read(abDelta, ref nPos, nEnd);
			if (nTargetLen > MaxWindow)
				throw new InvalidDataException("VCDIFF target window too large");
			if (nPos >= nEnd)
				throw new InvalidDataException("VCDIFF window cut short");
			if (abDelta[nPos++] != 0)
				throw new NotSupportedException("VCDIFF secondary compression is not supported");
			int nDataLen = VarInt.Read(abDelta, ref nPos, nEnd);
			int nInstLen = VarInt.Read(abDelta, ref nPos, nEnd);
			int nAddrLen = VarInt.Read(abDelta, ref nPos, nEnd);
			bool bAdler = (nWinIndicator & VCD_ADLER32) != 0;
			uint nAdlerWant = 0;
			if (bAdler)
			{
				if (nPos + 4 > nEnd)
					throw new InvalidDataException("VCDIFF window cut short");
				nAdlerWant = ((uint)abDelta[nPos] << 24) | ((uint)abDelta[nPos + 1] << 16) | ((uint)abDelta[nPos + 2] << 8) | abDelta[nPos + 3];
				nPos += 4;
			}
			if ((long)nPos + nDataLen + nInstLen + nAddrLen != nEnd)
				throw new InvalidDataException("VCDIFF section lengths do not match the window length");

			int nData = nPos, nDataEnd = nPos + nDataLen;
			int nInst = nDataEnd, nInstEnd = nInst + nInstLen;
			int nAddr = nInstEnd, nAddrEnd = nEnd;
			byte[] abOut = new byte[nTargetLen];
			int nOut = 0;
			int nSegLen = abSegment.Length;
			CodeTable table = CodeTable.Default;
			_cache.Reset();

			while (nInst < nInstEnd)
			{
				int nOp = abDelta[nInst++];
				for (int nHalf = 0; nHalf < 2; nHalf++)
				{
					byte nType = (nHalf == 0) ? table.Type1[nOp] : table.Type2[nOp];
					if (nType == CodeTable.NOOP)
						continue;
					int nSize = (nHalf == 0) ? table.Size1[nOp] : table.Size2[nOp];
					int nMode = (nHalf == 0) ? table.Mode1[nOp] : table.Mode2[nOp];
					if (nSize == 0)
						nSize = VarInt.Read(abDelta, ref nInst, nInstEnd);
					if (nSize > nTargetLen - nOut)
						throw new InvalidDataException("VCDIFF instruction runs past the target window");
					switch (nType)
					{
						case CodeTable.ADD:
							if (nSize > nDataEnd - nData)
								throw new InvalidDataException("VCDIFF ADD runs past the data section");
							Buffer.BlockCopy(abDelta, nData, abOut, nOut, nSize);
							nData += nSize;
							break;
						case CodeTable.RUN:
							if (nData >= nDataEnd)
								throw new InvalidDataException("VCDIFF RUN runs past the data section");
							byte bRun = abDelta[nData++];
							for (int i = 0; i < nSize; i++)
								abOut[nOut + i] = bRun;
							break;
						default:
							int nFrom = _cache.Decode(nMode, nSegLen + nOut, abDelta, ref nAddr, nAddrEnd);
							if (nFrom + nSize <= nSegLen)
							{
								Buffer.BlockCopy(abSegment, nFrom, abOut, nOut, nSize);
							}
							else
							{
								// may read target bytes this very COPY writes (overlap repeats them)
								for (int i = 0; i < nSize; i++, nFrom++)
									abOut[nOut + i] = (nFrom < nSegLen) ? abSegment[nFrom] : abOut[nFrom - nSegLen];
							}
							break;
					}
					nOut += nSize;
				}
			}
			if (nOut != nTargetLen || nData != nDataEnd || nAddr != nAddrEnd)
				throw new InvalidDataException("VCDIFF window does not fill its target");
			if (bAdler && Adler32(abOut) != nAdlerWant)
				throw new InvalidDataException("VCDIFF window checksum mismatch");

			_sTarget.Write(abOut, 0, nTargetLen);
			if (_sTargetRead != null && _sTargetRead != _sTarget)
				_sTargetRead.Write(abOut, 0, nTargetLen);
			if (_crc != null)
				_crc.Update(abOut, 0, nTargetLen);
			return nTargetLen;
		}

		private static uint Adler32(byte[] abData)
		{
			uint a = 1, b = 0;
			int i = 0;
			while (i < abData.Length)
			{
				int nBlock = Math.Min(5552, abData.Length - i);
				for (int k = 0; k < nBlock; k++, i++)
				{
					a += abData[i];
					b += a;
				}
				a %= 65521;
				b %= 65521;
			}
			return (b << 16) | a;
		}

		// Reads nLen bytes at nOffset and puts the stream's position back where it was.
		private static byte[] ReadAt(Stream s, long nOffset, int nLen)
		{
			if (nLen == 0)
				return new byte[0];
			long nSaved = s.Position;
			s.Position = nOffset;
			byte[] abBuf = ReadExactly(s, nLen);
			s.Position = nSaved;
			return abBuf;
		}

		private static byte[] ReadExactly(Stream s, int nLen)
		{
			byte[] abBuf = new byte[nLen];
			int nDone = 0;
			while (nDone < nLen)
			{
				int nRead = s.Read(abBuf, nDone, nLen - nDone);
				if (nRead <= 0)
					throw new InvalidDataException("VCDIFF delta or source cut short");
				nDone += nRead;
			}
			return abBuf;
		}
	}
}
