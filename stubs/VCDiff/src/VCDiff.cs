// Stands in for the VCDiff library (delta encoding of file versions): the VCDiff.VCDiff class with
// the members VaultServiceAPILib calls. Deltas are plain VCDIFF (RFC 3284) with the default code
// table and no secondary compression, so Debian's xdelta3 reads and writes the same format.
using System;
using System.Collections.Generic;
using System.IO;
using VCDiff.Decoders;
using VCDiff.Encoders;
using VCDiff.Includes;

namespace VCDiff
{
	/// <summary>
	/// Creates a VCDIFF delta from a source and a target (Create) or rebuilds the target from the
	/// source and a delta (Apply). Set the streams first; each is used from its current position.
	/// Without a source (SetSource() or none set) the delta describes the target on its own.
	/// </summary>
	public class VCDiff
	{
		private Stream _sSource;
		private Stream _sDelta;
		private Stream _sTarget;
		private string _strWorkingFolderPath;
		private bool _bFastEncoderHack;
		private bool _bRunningCRC = true;
		private uint _nTargetCRC;

		/// <summary>
		/// Uses an empty source: Create writes a delta holding the whole target, Apply expects one.
		/// </summary>
		public void SetSource()
		{
			_sSource = null;
		}

		/// <summary>
		/// Uses sSource, from its current position to its end, as the source (base version).
		/// </summary>
		public void SetSource(Stream sSource)
		{
			_sSource = sSource;
		}

		/// <summary>
		/// The delta stream: written by Create, read by Apply.
		/// </summary>
		public void SetDelta(Stream sDelta)
		{
			_sDelta = sDelta;
		}

		/// <summary>
		/// The target stream (new version): read by Create, written by Apply.
		/// </summary>
		public void SetTarget(Stream sTarget)
		{
			_sTarget = sTarget;
		}

		/// <summary>
		/// Folder for work files: a copy of a source that cannot be sought, and of a target that
		/// cannot be read back. The system temp folder when not set.
		/// </summary>
		public string WorkingFolderPath
		{
			get { return _strWorkingFolderPath; }
			set { _strWorkingFolderPath = value; }
		}

		/// <summary>
		/// When true, Create looks for no matches and writes the target as plain ADD and RUN
		/// instructions: fast, and the delta stays as large as the target.
		/// </summary>
		public bool FastEncoderHack
		{
			get { return _bFastEncoderHack; }
			set { _bFastEncoderHack = value; }
		}

		/// <summary>
		/// CRC-32 of the target read by the last Create or written by the last Apply (0 after
		/// TurnOffRunningCRC).
		/// </summary>
		public uint TargetCRC
		{
			get { return _nTargetCRC; }
		}

		/// <summary>
		/// Stops Create and Apply from computing TargetCRC, which saves time.
		/// </summary>
		public void TurnOffRunningCRC()
		{
			_bRunningCRC = false;
		}

		/// <summary>
		/// Writes to the delta stream a delta that rebuilds the target from the source. Returns false
		/// when a stream is missing or reading or writing fails.
		/// </summary>
		public bool Create()
		{
			_nTargetCRC = 0;
			if (_sTarget == null || _sDelta == null)
				return false;
			try
			{
				byte[] abSource = ReadAll(_sSource);
				Crc32 crc = _bRunningCRC ? new Crc32() : null;
				VcdEncoder encoder = new VcdEncoder(abSource, abSource.Length, _bFastEncoderHack);
				encoder.Encode(_sTarget, _sDelta, crc);
				if (crc != null)
					_nTargetCRC = crc.Value;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Rebuilds the target from the source and the delta, writing it to the target stream, which
		/// is left at its end. Returns false when a stream is missing, the delta is malformed or does
		/// not fit the source, or reading or writing fails.
		/// </summary>
		public bool Apply()
		{
			_nTargetCRC = 0;
			if (_sTarget == null || _sDelta == null)
				return false;
			List<string> listWorkFiles = new List<string>();
			List<Stream> listWorkStreams = new List<Stream>();
			try
			{
				Stream sSource = _sSource;
				if (sSource != null && !sSource.CanSeek)
				{
					sSource = OpenWorkFile(listWorkFiles, listWorkStreams);
					sSource.SetLength(0);
					_sSource.CopyTo(sSource);
					sSource.Position = 0;
				}
				Stream sTargetRead = _sTarget;
				if (!_sTarget.CanRead || !_sTarget.CanSeek)
					sTargetRead = OpenWorkFile(listWorkFiles, listWorkStreams);

				Crc32 crc = _bRunningCRC ? new Crc32() : null;
				VcdDecoder decoder = new VcdDecoder(sSource, _sDelta, _sTarget, sTargetRead, crc);
				decoder.Decode();
				if (crc != null)
					_nTargetCRC = crc.Value;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				foreach (Stream s in listWorkStreams)
					s.Close();
				foreach (string strFile in listWorkFiles)
				{
					try { File.Delete(strFile); }
					catch (IOException) { }
				}
			}
		}

		private Stream OpenWorkFile(List<string> listWorkFiles, List<Stream> listWorkStreams)
		{
			string strFolder = _strWorkingFolderPath;
			if (string.IsNullOrEmpty(strFolder))
				strFolder = Path.GetTempPath();
			Directory.CreateDirectory(strFolder);
			string strFile = Path.Combine(strFolder, "vcd" + Guid.NewGuid().ToString("N") + ".tmp");
			listWorkFiles.Add(strFile);
			Stream s = new FileStream(strFile, FileMode.CreateNew, FileAccess.ReadWrite);
			listWorkStreams.Add(s);
			return s;
		}

		// The source from its current position to its end; empty when there is none.
		private static byte[] ReadAll(Stream s)
		{
			if (s == null)
				return new byte[0];
			if (s.CanSeek)
			{
				long nLen = s.Length - s.Position;
				if (nLen > int.MaxValue - 64)
					throw new IOException("source too large for one delta");
				byte[] abBuf = new byte[nLen];
				int nDone = 0, nRead;
				while (nDone < abBuf.Length && (nRead = s.Read(abBuf, nDone, abBuf.Length - nDone)) > 0)
					nDone += nRead;
				if (nDone != abBuf.Length)
					Array.Resize(ref abBuf, nDone);
				return abBuf;
			}
			MemoryStream ms = new MemoryStream();
			s.CopyTo(ms);
			return ms.ToArray();
		}
	}
}
