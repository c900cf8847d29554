using System;
using System.IO;
using System.Net;

using VaultLib;

namespace VaultClientNetLib
{
	/// <summary>
	/// Saving shelvesets (their items' content goes to the upload page under the shelve
	/// token) and fetching a shelved file's content.
	/// </summary>
	public partial class VaultConnection
	{
		/// <summary>The query parameter naming the shelve session of an upload.</summary>
		public const string SHELVE_QUERY_PARAM = "ShelveToken";

		/// <summary>
		/// Starts saving the shelveset ss (bReplace: over one of the same name); each item
		/// with content gets its FileToken, and strShelveID names the save.
		/// </summary>
		public int BeginSaveShelveSet( ShelvesetDetails ss, bool bReplace, out string strShelveID )
		{
			return Svc.BeginSaveShelveSet( ss, bReplace, out strShelveID );
		}

		/// <summary>Ends the save strShelveID; nShelvesetID is the saved shelveset.</summary>
		public int EndSaveShelveSet( string strShelveID, out long nShelvesetID )
		{
			return Svc.EndSaveShelveSet( strShelveID, out nShelvesetID );
		}

		/// <summary>
		/// Sends strPath as the content of the shelveset item strFileToken of the save
		/// strShelveID. A refusal throws a WebException.
		/// </summary>
		public void UploadShelvedFile( string strShelveID, string strFileToken, string strPath )
		{
			string strUrl = _strURLBase + "/" + UPLOAD_PAGE + "?" + SHELVE_QUERY_PARAM + "=" + Uri.EscapeDataString( strShelveID ) + "&" + FILE_QUERY_PARAM + "=" + Uri.EscapeDataString( strFileToken );
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create( strUrl );
			req.CookieContainer = Svc.CookieContainer;
			req.Proxy = _proxy;
			NetworkRequest( req );
			req.Method = "POST";
			req.ContentType = "application/octet-stream";
			req.Timeout = Svc.Timeout;
			using ( FileStream fs = new FileStream( strPath, FileMode.Open, FileAccess.Read ) )
			{
				req.ContentLength = fs.Length;
				using ( Stream s = req.GetRequestStream() )
				{
					VaultStreamCopy.CopyStream( fs, s, 64 * 1024 );
				}
			}
			using ( HttpWebResponse resp = (HttpWebResponse)req.GetResponse() )
			{
				if ( resp.StatusCode != HttpStatusCode.OK )
				{
					throw new WebException( "The upload of " + strFileToken + " failed: " + resp.Headers["VaultError"] );
				}
			}
		}

		/// <summary>
		/// Starts a download of shelved files of the shelveset nShelvesetID (fetched then as
		/// any download, with GetDownloadFileStream).
		/// </summary>
		public int BeginDownloadShelvedFiles( int nRepID, long nShelvesetID, ref VaultRequestGetShelvedFile[] requests, ref string strDownloadID )
		{
			return Svc.BeginDownloadShelvedFiles( nRepID, nShelvesetID, ref requests, ref strDownloadID );
		}
	}
}
