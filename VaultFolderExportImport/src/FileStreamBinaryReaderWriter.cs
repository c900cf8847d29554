/*
 * A FileStream that creates one BinaryWriter and one BinaryReader over itself when first asked,
 * then hands back the same objects on later calls. CloseReaderWriter closes the file and can also
 * delete it, and it ignores any errors in either step.
 */
using System;
using System.IO;

namespace VaultFolderExportImport
{
	//Derived version of System.IO.FileStream that wraps in a binary reader and writer class.
	
	internal class FileStreamBinaryReaderWriter : FileStream
	{
		private BinaryWriter _bw = null;
		private BinaryReader _br = null;

		public FileStreamBinaryReaderWriter (String path, FileMode mode) :
			base (path, mode)
		{
		}

		public FileStreamBinaryReaderWriter (String path, FileMode mode, FileAccess access) :
			base (path, mode, access)
		{
		}

		public FileStreamBinaryReaderWriter(String path, FileMode mode, FileAccess access, FileShare share) :
			base (path, mode, access, share)
		{
		}

		/// <summary>
		/// Returns null when the stream was opened without write access. GetBinaryReader does the
		/// same when the stream lacks read access.
		/// </summary>
		public BinaryWriter GetBinaryWriter()
		{
			if (_bw == null && this.CanWrite)
			{
				_bw = new BinaryWriter (this);
			}
			return _bw;
		}

		public BinaryReader GetBinaryReader()
		{
			if (_br == null && this.CanRead)
			{
				_br = new BinaryReader (this);
			}
			return _br;
		}

		public void CloseReaderWriter(bool bDeleteFile)
		{
			String strDelFile = String.Empty;

			try
			{
				// The name is captured before closing so the file can still be located for
				// deletion afterwards.
				strDelFile = this.Name;
				if (this.CanRead)
				{
					this.Close();
				}
				// Once the first Close has run, CanRead and CanWrite report false, so the stream
				// is closed at most once here.
				if (this.CanWrite)
				{
					this.Close();
				}
			}
			catch
			{
			}

			try
			{
				if (bDeleteFile)
				{
					if (File.Exists (strDelFile))
					{
						File.Delete (strDelFile);
					}
				}
			}
			catch
			{
			}
		}

		public void CloseReaderWriter()
		{
			CloseReaderWriter (false);
		}

	}
}
