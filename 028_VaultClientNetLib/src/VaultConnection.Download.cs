using System;
using System.IO;

using VaultLib;

namespace VaultClientNetLib
{
	/// <summary>
	/// The file download of a connection: BeginDownloadFiles has the server prepare the
	/// requested versions, GetDownloadFileStream fetches them (each a VaultStreamHeader and
	/// its data, then with CRC=1 the data's CRC-32), EndDownloadFiles ends the download.
	/// </summary>
	public partial class VaultConnection
	{
		/// <summary>
		/// Has the server prepare the files of requests for download: each request's response
		/// tells its status (1590: ready) and its token; strDownloadID names the download.
		/// </summary>
		public int BeginDownloadFiles( int nRepID, ref VaultRequestGetFile[] requests, ref string strDownloadID )
		{
			return Svc.BeginDownloadFiles( nRepID, ref requests, ref strDownloadID );
		}

		/// <summary>
		/// Reads one piece of a download stream: its header (strToken gets the file's token)
		/// and its data (the header's length), copied to sOut. nBytesExpected is what the caller
		/// expects (a delta may be longer or shorter); nBytesTransferred counts the bytes copied; with bCalcCRC
		/// nCalcCRC is the data's CRC-32. False (strToken null) at the end of the stream, false
		/// too when it ends inside the data.
		/// </summary>
		public bool ReadDownloadFileFromStream( Stream sIn, Stream sOut, out string strToken, long nBytesExpected, ref long nBytesTransferred,
			IProgress<long> progress, bool bCalcCRC, out uint nCalcCRC )
		{
			nCalcCRC = 0;
			VaultStreamHeader header = VaultStreamHeader.ReadFromStream( sIn );
			strToken = ( header != null ) ? header.FileToken : null;
			if ( header == null )
			{
				return false;
			}
			long nLength = header.Length;
			uint crc = 0xFFFFFFFFu;
			byte[] buf = new byte[64 * 1024];
			long nLeft = nLength;
			while ( nLeft > 0 )
			{
				int nRead = sIn.Read( buf, 0, (int)Math.Min( buf.Length, nLeft ) );
				if ( nRead <= 0 )
				{
					return false;
				}
				sOut.Write( buf, 0, nRead );
				if ( bCalcCRC )
				{
					crc = FileCRC32.Update( crc, buf, nRead );
				}
				nLeft -= nRead;
				nBytesTransferred += nRead;
				if ( progress != null )
				{
					progress.Report( nBytesTransferred );
				}
			}
			nCalcCRC = crc ^ 0xFFFFFFFFu;
			return true;
		}
	}
}
