using System;
using System.IO;
using System.Net;

using VaultLib;

namespace VaultClientNetLib
{
	/// <summary>
	/// The file download of a connection: BeginDownloadFiles has the server prepare the
	/// requested versions, GetDownloadFileStream fetches them (each a VaultStreamHeader and
	/// its data, then with CRC=1 the data's CRC-32), EndDownloadFiles ends the download. A
	/// large tree delta comes through the same page (ReadTreeDeltaDownload).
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

		/// <summary>
		/// A large tree delta comes as a download: its root is an empty folder named after the
		/// download ID, and the download holds the root folder's delta (VaultFolderDelta.Write)
		/// VCDIFF-encoded against nothing. Fetches it (and ends the download), decodes it and
		/// reads it back into delta.Root; any other delta (root "$") is left as it is.
		/// </summary>
		private void ReadTreeDeltaDownload( VaultRepositoryDelta delta )
		{
			if ( delta == null || delta.Root == null || delta.Root.Name == VaultConstItemPath.cnRoot )
			{
				return;
			}
			MemoryStream msDelta = new MemoryStream();
			try
			{
				using ( HttpWebResponse http = GetDownloadFileStream( delta.Root.Name, false ) )
				using ( Stream s = http.GetResponseStream() )
				{
					string strToken;
					long nBytes = 0;
					uint nCRC;
					if ( ReadDownloadFileFromStream( s, msDelta, out strToken, 0, ref nBytes, null, false, out nCRC ) == false )
					{
						throw new InvalidDataException( "The tree delta's download " + delta.Root.Name + " is incomplete." );
					}
				}
			}
			finally
			{
				// frees the session's download, so the next one can begin
				EndDownloadFiles( delta.Root.Name );
			}
			msDelta.Position = 0;
			MemoryStream msFolder = new MemoryStream();
			VCDiff.VCDiff dif = new VCDiff.VCDiff();
			dif.SetSource();
			dif.SetDelta( msDelta );
			dif.SetTarget( msFolder );
			if ( dif.Apply() == false )
			{
				throw new InvalidDataException( "The tree delta's download " + delta.Root.Name + " could not be decoded." );
			}
			msFolder.Position = 0;
			delta.Root = new VaultFolderDelta();
			delta.Root.Read( new BinaryReader( msFolder ) );
		}
	}
}
