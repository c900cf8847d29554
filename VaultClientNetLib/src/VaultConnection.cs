using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Web.Services.Protocols;

using VaultClientNetLib.ClientService;
using VaultAuth = VaultClientNetLib.ClientService.VaultAuth;
using VaultLib;

namespace VaultClientNetLib
{
	/// <summary>
	/// A user's connection to a server: the SOAP proxy of its VaultService.asmx with the
	/// session's cookies and the login token, and the base URL the upload and download pages
	/// hang off ("http://host/VaultService").
	/// </summary>
	public partial class VaultConnection
	{
		/// <summary>
		/// What a connection is for: a person's client (Normal), an administrator's tools (All),
		/// or a shadow folder service that only reads (Shadow_Read).
		/// </summary>
		public enum AccessLevelType
		{
			Normal		= 0,
			All			= 1,
			Shadow_Read	= 2
		}

		/// <summary>The page of the SOAP service below URLBase.</summary>
		public const string SERVICE_PAGE = "VaultService.asmx";

		/// <summary>The cookie the upload and download pages take the login token from (the server's AuthHeader setting).</summary>
		public const string AUTH_COOKIE_NAME = "VaultAuth";

		/// <summary>The page the files of a download are fetched from, below URLBase.</summary>
		public const string DOWNLOAD_PAGE = "VaultFileDownload.aspx";

		/// <summary>The query parameter naming the download (the server's DownloadQryParam setting).</summary>
		public const string DOWNLOAD_QUERY_PARAM = "DownloadID";

		private AccessLevelType _accessLevel;
		private VaultService _svc = null;
		private string _strURLBase = null;
		private string _strUserLogin = string.Empty;
		private string _strPassword = string.Empty;
		private bool _bConnected = false;
		private IWebProxy _proxy = WebRequest.DefaultWebProxy;
		private bool _bExpectContinue = true;
		private bool _bUseHTTP11 = true;
		private bool _bRequestDBRepositoryDelta = true;

		public VaultConnection( AccessLevelType accessLevel )
		{
			_accessLevel = accessLevel;
		}

		public VaultConnection() : this( AccessLevelType.Normal )
		{
		}

		#region Properties

		/// <summary>The access the connection was made for.</summary>
		public AccessLevelType AccessLevel
		{
			get { return _accessLevel; }
		}

		/// <summary>The server's base URL ("http://host/VaultService"); null before a login.</summary>
		public string URLBase
		{
			get { return _strURLBase; }
		}

		/// <summary>True between a successful login and the logout.</summary>
		public bool Connected
		{
			get { return _bConnected; }
		}

		/// <summary>The login name of the user.</summary>
		public string UserLogin
		{
			get { return _strUserLogin; }
		}

		/// <summary>The password the user logged in with.</summary>
		public string Password
		{
			get { return _strPassword; }
		}

		/// <summary>True when the server is reached over HTTPS.</summary>
		public bool UsingSSL
		{
			get { return _strURLBase != null && _strURLBase.StartsWith( "https:", StringComparison.OrdinalIgnoreCase ); }
		}

		/// <summary>The web proxy the connection goes through (the system's by default).</summary>
		public IWebProxy Proxy
		{
			get { return _proxy; }
			set
			{
				_proxy = value;
				if ( _svc != null )
				{
					_svc.Proxy = value;
				}
			}
		}

		/// <summary>The SOAP proxy; null before a login.</summary>
		public VaultService Service
		{
			get { return _svc; }
		}

		/// <summary>The cookies of the server session (the login token among them).</summary>
		public CookieContainer Cookies
		{
			get { return ( _svc != null ) ? _svc.CookieContainer : null; }
		}

		/// <summary>The name this machine is known by to the server.</summary>
		public static string MachineID
		{
			get
			{
				try
				{
					return Dns.GetHostEntry( Dns.GetHostName() ).HostName;
				}
				catch ( Exception )
				{
					return Environment.MachineName;
				}
			}
		}

		#endregion

		/// <summary>
		/// Chooses the proxy: nSetting 0 the system's, 1 none, 2 strServer:strPort.
		/// </summary>
		public void ResetProxy( int nSetting, string strServer, string strPort )
		{
			switch ( nSetting )
			{
				case 1:
					Proxy = null;
					break;
				case 2:
					Proxy = new WebProxy( strServer + ( string.IsNullOrEmpty( strPort ) ? string.Empty : ":" + strPort ), true );
					break;
				default:
					Proxy = WebRequest.DefaultWebProxy;
					break;
			}
		}

		/// <summary>
		/// Takes the network settings: requests with a body first send "Expect: 100-continue"
		/// (bExpectContinue), requests go as HTTP/1.1 (bUseHTTP11) or HTTP/1.0, and a tree delta
		/// missing from the server's cache is built from the database (bRequestDBRepositoryDelta)
		/// instead of from an empty tree.
		/// </summary>
		public void ResetNetworkSettings( bool bExpectContinue, bool bUseHTTP11, bool bRequestDBRepositoryDelta )
		{
			_bExpectContinue = bExpectContinue;
			_bUseHTTP11 = bUseHTTP11;
			_bRequestDBRepositoryDelta = bRequestDBRepositoryDelta;
		}

		/// <summary>The request req with the HTTP version and Expect: 100-continue the network settings give.</summary>
		internal HttpWebRequest NetworkRequest( WebRequest req )
		{
			HttpWebRequest http = (HttpWebRequest)req;
			http.ProtocolVersion = _bUseHTTP11 ? HttpVersion.Version11 : HttpVersion.Version10;
			http.ServicePoint.Expect100Continue = _bExpectContinue;
			return http;
		}

		#region Login

		/// <summary>
		/// Logs in to the server at strURLBase (the folder of VaultService.asmx; a URL naming
		/// the page itself is taken as well). Returns the server's status (0 on success); a
		/// refusal comes as a SoapException with the status in its message.
		/// </summary>
		public int Login( string strURLBase, string strUserLogin, string strPassword )
		{
			string strBase = strURLBase.TrimEnd( '/' );
			if ( strBase.EndsWith( "/" + SERVICE_PAGE, StringComparison.OrdinalIgnoreCase ) )
			{
				strBase = strBase.Substring( 0, strBase.Length - SERVICE_PAGE.Length - 1 );
			}
			VaultService svc = new VaultService();
			svc.Url = strBase + "/" + SERVICE_PAGE;
			svc.CookieContainer = new CookieContainer();
			svc.Proxy = _proxy;
			svc.Connection = this;
			svc.VaultAuthValue = new VaultAuth();

			string strToken = string.Empty;
			int nStatus = svc.Login( MachineID, false, strUserLogin, strPassword, null, ref strToken );
			if ( nStatus == 0 )
			{
				svc.VaultAuthValue.Token = strToken;
				svc.CookieContainer.Add( new Uri( strBase + "/" ), new Cookie( AUTH_COOKIE_NAME, strToken ) );
				_svc = svc;
				_strURLBase = strBase;
				_strUserLogin = strUserLogin;
				_strPassword = strPassword;
				_bConnected = true;
			}
			return nStatus;
		}

		/// <summary>
		/// Ends the server session; the connection is closed even when the server fails.
		/// </summary>
		public int Logout()
		{
			int nStatus = 0;
			if ( _svc != null && _bConnected )
			{
				try
				{
					nStatus = _svc.Logout();
				}
				finally
				{
					_bConnected = false;
				}
			}
			_bConnected = false;
			return nStatus;
		}

		private VaultService Svc
		{
			get
			{
				if ( _svc == null || _bConnected == false )
				{
					throw new InvalidOperationException( "The connection is not logged in." );
				}
				return _svc;
			}
		}

		#endregion

		#region Repository calls

		/// <summary>The repositories the user may see.</summary>
		public int GetRepositories( out VaultRepositoryInfo[] reps )
		{
			reps = new VaultRepositoryInfo[0];
			int nStatus = Svc.GetRepositories( ref reps );
			if ( reps == null )
			{
				reps = new VaultRepositoryInfo[0];
			}
			return nStatus;
		}

		/// <summary>One repository's information (bRefresh is accepted for callers; the server always answers afresh).</summary>
		public int GetRepositoryInfo( int nRepID, bool bRefresh, out VaultRepositoryInfo rep )
		{
			return Svc.GetRepositoryInfo( nRepID, out rep );
		}

		/// <summary>
		/// The changes of a repository's tree from nBaseRevision to nTargetRevision (-1: the
		/// latest): nNewRevision is the revision reached, dtLastCheck the server time to send
		/// with the next request. A delta missing from the server's cache is built as the network
		/// settings say (ResetNetworkSettings).
		/// </summary>
		public int GetRepositoryStructure( int nRepID, long nBaseRevision, long nTargetRevision, out long nNewRevision,
			VaultDateTime dtLastClientCheck, out VaultDateTime dtLastCheck, out VaultRepositoryDelta delta )
		{
			nNewRevision = 0;
			dtLastCheck = ( dtLastClientCheck != null ) ? dtLastClientCheck : VaultDate.EmptyDate();
			delta = null;
			int nStatus = Svc.GetRepositoryStructure( nRepID, nBaseRevision, nTargetRevision, dtLastClientCheck, ref dtLastCheck, ref nNewRevision, ref delta, _bRequestDBRepositoryDelta );
			ReadTreeDeltaDownload( delta );
			return nStatus;
		}

		/// <summary>
		/// The changes of a repository's tree (see the other overload); bUseDBDeltaOnCacheMiss
		/// lets the server build the delta from the database when its cache lacks it.
		/// </summary>
		public int GetRepositoryStructure( int nRepID, long nBaseRevision, long nTargetRevision, bool bUseDBDeltaOnCacheMiss,
			ref long nNewRevision, VaultDateTime dtLastClientCheck, ref VaultDateTime dtLastCheck, ref VaultRepositoryDelta delta )
		{
			int nStatus = Svc.GetRepositoryStructure( nRepID, nBaseRevision, nTargetRevision, dtLastClientCheck, ref dtLastCheck, ref nNewRevision, ref delta, bUseDBDeltaOnCacheMiss );
			ReadTreeDeltaDownload( delta );
			return nStatus;
		}

		/// <summary>
		/// A folder's tree at one of its versions (bWithCurrentName: under its current name).
		/// </summary>
		public int GetBranchStructure( int nRepID, string strItemPath, long nObjID, long nObjVersion, ref VaultFolderDelta delta, bool bWithCurrentName )
		{
			return Svc.GetFolderStructure( nRepID, strItemPath, nObjID, nObjVersion, bWithCurrentName, ref delta );
		}

		/// <summary>The repository paths the user cloaked.</summary>
		public int ListCloakedObjects( int nRepID, out string[] strPaths )
		{
			string[][] cloaked = new string[0][];
			int nStatus = Svc.ListCloakedObjects( nRepID, ref cloaked );
			strPaths = new string[( cloaked != null ) ? cloaked.Length : 0];
			for ( int i = 0; i < strPaths.Length; i++ )
			{
				// each row is { path, object ID } (the server's name/value pairs)
				strPaths[i] = ( cloaked[i] != null && cloaked[i].Length > 0 ) ? cloaked[i][0] : string.Empty;
			}
			return nStatus;
		}

		/// <summary>
		/// The check outs changed since nRevision (updated); bRefreshList says the list must be
		/// replaced rather than updated.
		/// </summary>
		public int GetCheckOutListChanges( int nRepID, ref long nRevision, ref VaultDateTime dtLastLockDate, out bool bRefreshList,
			out VaultCheckOutItem[] items, out VaultCheckOutRelease[] released )
		{
			return Svc.GetCheckOutListChanges( nRepID, ref nRevision, ref dtLastLockDate, out bRefreshList, out items, out released );
		}

		/// <summary>The user's options of a category (names and values in the same order).</summary>
		public int GetUserOptions( int nCategoryID, ref string[] names, ref string[] values )
		{
			int nStatus = Svc.GetUserOptions( nCategoryID, ref names, ref values );
			names = ( names != null ) ? names : new string[0];
			values = ( values != null ) ? values : new string[0];
			return nStatus;
		}

		/// <summary>Stores the user's options of a category.</summary>
		public int SetUserOptions( int nCategoryID, string[] names, string[] values )
		{
			return Svc.SetUserOptions( nCategoryID, names, values );
		}

		/// <summary>The user's notification criteria, with the paths watched in repository nRepID.</summary>
		public int GetNotificationCriteriaOptions( int nRepID, out NotificationCriteriaOptions nco )
		{
			return Svc.GetNotificationCriteriaOptions( nRepID, out nco );
		}

		/// <summary>Stores the user's options of a category and the notification criteria (paths of repository nRepID).</summary>
		public int SetUserOptionsAndNotificationCriteria( int nRepID, int nCategoryID, string[] names, string[] values, UpdateNotificationCriteriaOptions unco )
		{
			return Svc.SetUserOptionsAndNotificationCriteria( nRepID, nCategoryID, names, values, unco );
		}

		/// <summary>
		/// Opens the stream of the files the server prepared for download strDownloadID (each a
		/// stream header and its data; with bWithCRC each file's CRC-32 follows its data). The
		/// server session's cookies and the login token go with the request.
		/// </summary>
		public HttpWebResponse GetDownloadFileStream( string strDownloadID, bool bWithCRC )
		{
			string strUrl = _strURLBase + "/" + DOWNLOAD_PAGE + "?" + DOWNLOAD_QUERY_PARAM + "=" + Uri.EscapeDataString( strDownloadID ) + ( bWithCRC ? "&CRC=1" : string.Empty );
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create( strUrl );
			req.CookieContainer = Svc.CookieContainer;
			req.Proxy = _proxy;
			NetworkRequest( req );
			req.Method = "GET";
			req.Timeout = Svc.Timeout;
			return (HttpWebResponse)req.GetResponse();
		}

		/// <summary>Tells the server the download strDownloadID is over.</summary>
		public int EndDownloadFiles( string strDownloadID )
		{
			return Svc.EndDownloadFiles( strDownloadID );
		}

		/// <summary>Changes the user's password; the server compares and stores both as hashed with the login.</summary>
		public int ChangePassword( string strOldPassword, string strNewPassword )
		{
			int nStatus = Svc.ChangePassword( VaultUserCrypt.HashPassword( _strUserLogin, strOldPassword ), VaultUserCrypt.HashPassword( _strUserLogin, strNewPassword ) );
			if ( nStatus == 0 )
			{
				_strPassword = strNewPassword;
			}
			return nStatus;
		}

		/// <summary>Cloaks (bCloak) or uncloaks a repository folder for the user.</summary>
		public int CloakObject( int nRepID, string strItemPath, bool bCloak )
		{
			return bCloak ? Svc.CloakObject( nRepID, strItemPath ) : Svc.UnCloakObject( nRepID, strItemPath );
		}

		/// <summary>The address the server mails the user's notifications to, and whether they hold diffs.</summary>
		public int GetUserEmailOptions( ref string strEmailAddress, ref bool bIncludeDiffs )
		{
			return Svc.GetUserEmailOptions( ref strEmailAddress, ref bIncludeDiffs );
		}

		/// <summary>Sets the address the server mails the user's notifications to.</summary>
		public int SetUserEmailOptions( string strEmailAddress, bool bIncludeDiffs )
		{
			return Svc.SetUserEmailOptions( strEmailAddress, bIncludeDiffs );
		}

		/// <summary>Checks out the files of requests (each response tells how it went).</summary>
		public int CheckOutFiles( int nRepID, ref VaultRequestCheckOut[] requests )
		{
			return Svc.CheckOutFiles( nRepID, ref requests );
		}

		/// <summary>Undoes the check outs of requests (each response tells how it went).</summary>
		public int UndoCheckOut( int nRepID, ref VaultRequestUndoCheckOut[] requests )
		{
			return Svc.UndoCheckOut( nRepID, ref requests );
		}

		/// <summary>The user's watchers (e-mail subscriptions) in a repository.</summary>
		public int ListWatchers( int nRepID, ref VaultWatcher[] watchers )
		{
			return Svc.ListWatchers( nRepID, ref watchers );
		}

		/// <summary>Subscribes the user to changes below strPath.</summary>
		public int SubscribeWatcher( int nRepID, string strPath, VaultWatcherType watcherType )
		{
			return Svc.SubscribeWatcher( nRepID, strPath, watcherType );
		}

		/// <summary>Ends the user's subscription to the object nObjID.</summary>
		public int UnsubscribeWatcher( long nObjID, VaultWatcherType watcherType )
		{
			return Svc.UnsubscribeWatcher( nObjID, watcherType );
		}

		/// <summary>The server's version information (vsv comes back filled in).</summary>
		public void GetServerVersionInfo( ref VaultServiceVersionBase vsv )
		{
			Svc.GetVersionInfo( ref vsv );
		}

		/// <summary>The deleted items below strPath (with bRecursive, in all folders below it).</summary>
		public int ListDeletedObjects( int nRepID, string strPath, bool bRecursive, ref VaultDeletedObject[] items )
		{
			return Svc.ListDeletedObjects( nRepID, strPath, bRecursive, ref items );
		}

		/// <summary>Adds a label as the user nTxUserID (an import keeps the original author).</summary>
		public int AddLabelImport( int nRepID, ref VaultLabelItem label, int nTxUserID )
		{
			return Svc.AddLabelImport( nRepID, ref label, nTxUserID );
		}

		/// <summary>The shelvesets of the user nUserID in a repository.</summary>
		public int GetShelvesetList( int nUserID, int nRepID, ref ShelvesetSummary[] summaries )
		{
			return Svc.GetShelveSetList( nUserID, nRepID, ref summaries );
		}

		/// <summary>One shelveset with its items.</summary>
		public int GetShelvesetDetails( int nUserID, int nRepID, string strName, ref ShelvesetDetails details )
		{
			return Svc.GetShelveSetDetails( nUserID, nRepID, strName, ref details );
		}

		/// <summary>Deletes a shelveset.</summary>
		public int DeleteShelveset( int nUserID, int nRepID, string strName )
		{
			return Svc.DeleteShelveSet( nUserID, nRepID, strName );
		}

		/// <summary>Renames a shelveset; summary comes back as it is now.</summary>
		public int RenameShelveset( int nUserID, int nRepID, string strName, string strNewName, ref ShelvesetSummary summary )
		{
			return Svc.RenameShelveSet( nUserID, nRepID, strName, strNewName, ref summary );
		}

		#endregion

		#region Status codes

		private static readonly Regex _reStatus = new Regex( @"(?<code>-?\d+) : (?<text>.*)", RegexOptions.Singleline );

		/// <summary>
		/// The status code a server fault carries (its message starts "code : text"); -1 for an
		/// exception that is no server fault or carries none.
		/// </summary>
		public static int GetSoapExceptionStatusCodeInt( Exception e )
		{
			if ( e is SoapException )
			{
				Match m = _reStatus.Match( e.Message );
				int nCode;
				if ( m.Success && int.TryParse( m.Groups["code"].Value, out nCode ) )
				{
					return nCode;
				}
			}
			return -1;
		}

		/// <summary>
		/// The text of a server status code, for a message to the user.
		/// </summary>
		public static string GetSoapExceptionMessage( int nStatusCode )
		{
			return VaultLib.SoapExceptions.GetSoapExceptionMessage( nStatusCode );
		}

		/// <summary>
		/// The text of a server certificate problem (a CertificateProblem code of the .NET
		/// certificate policy).
		/// </summary>
		public static string GetCertificateProblemMessage( int nProblem )
		{
			switch ( (uint)nProblem )
			{
				case 0x800B0101: return "The server's certificate has expired or is not yet valid.";
				case 0x800B010F: return "The name on the server's certificate does not match the server's address.";
				case 0x800B0109: return "The server's certificate was issued by an authority that is not trusted.";
				case 0x800B010C: return "The server's certificate was revoked.";
				case 0x80096004: return "The signature of the server's certificate is not valid.";
				case 0x800B0110: return "The server's certificate is not meant for this use.";
				default: return string.Format( "The server's certificate has a problem (0x{0:X8}).", nProblem );
			}
		}

		#endregion
	}
}
