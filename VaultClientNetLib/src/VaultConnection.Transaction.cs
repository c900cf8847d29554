using System;
using System.IO;
using System.Net;

using VaultLib;

namespace VaultClientNetLib
{
	/// <summary>
	/// Changing a repository: BeginTx has the server check the requests (file requests get a
	/// token each), UploadFile sends each file's content to the upload page, EndTx commits
	/// or aborts.
	/// </summary>
	public partial class VaultConnection
	{
		/// <summary>The page file contents are sent to, below URLBase.</summary>
		public const string UPLOAD_PAGE = "VaultFileUpload.aspx";

		/// <summary>The query parameter naming the transaction (the server's TxQryParam setting).</summary>
		public const string TX_QUERY_PARAM = "TxID";

		/// <summary>The query parameter naming the file (the server's FileQryParam setting).</summary>
		public const string FILE_QUERY_PARAM = "FileID";

		/// <summary>
		/// Starts a transaction of requests with strComment; each request's response tells
		/// whether it can be done.
		/// </summary>
		public int BeginTx( int nRepID, string strComment, ref VaultRequestItem[] requests, out string strTxID )
		{
			return Svc.BeginTx( nRepID, strComment, ref requests, out strTxID );
		}

		/// <summary>
		/// Commits or aborts (txAction) the transaction strTxID; nNewRevision is the
		/// repository's revision after a commit.
		/// </summary>
		public int EndTx( string strTxID, VaultTxAction txAction, out VaultDateTime dtTxBegin, out long nNewRevision, out VaultResponseItem[] responses )
		{
			return Svc.EndTx( strTxID, (int)txAction, out dtTxBegin, out nNewRevision, out responses );
		}

		/// <summary>
		/// Sends the content of strPath (a delta, as BeginTx's request said) for the file
		/// strFileToken of transaction strTxID. A refusal throws a WebException; the server puts
		/// its reason in the VaultError header.
		/// </summary>
		public void UploadFile( string strTxID, string strFileToken, string strPath )
		{
			using ( FileStream fs = new FileStream( strPath, FileMode.Open, FileAccess.Read ) )
			{
				UploadFile( strTxID, strFileToken, fs, fs.Length );
			}
		}

		/// <summary>
		/// Sends nLength bytes of sIn, from its current position, for the file strFileToken of
		/// transaction strTxID (see the other overload).
		/// </summary>
		public void UploadFile( string strTxID, string strFileToken, Stream sIn, long nLength )
		{
			string strUrl = _strURLBase + "/" + UPLOAD_PAGE + "?" + TX_QUERY_PARAM + "=" + Uri.EscapeDataString( strTxID ) + "&" + FILE_QUERY_PARAM + "=" + Uri.EscapeDataString( strFileToken );
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create( strUrl );
			req.CookieContainer = Svc.CookieContainer;
			req.Proxy = _proxy;
			NetworkRequest( req );
			req.Method = "POST";
			req.ContentType = "application/octet-stream";
			req.Timeout = Svc.Timeout;
			req.ContentLength = nLength;
			using ( Stream s = req.GetRequestStream() )
			{
				byte[] buf = new byte[64 * 1024];
				long nLeft = nLength;
				while ( nLeft > 0 )
				{
					int nRead = sIn.Read( buf, 0, (int)Math.Min( buf.Length, nLeft ) );
					if ( nRead <= 0 )
					{
						throw new EndOfStreamException( "The content of " + strFileToken + " ends early." );
					}
					s.Write( buf, 0, nRead );
					nLeft -= nRead;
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
	}
}
