using System;

using VaultClientNetLib.ClientService;
using VaultAuth = VaultClientNetLib.ClientService.VaultAuth;
using VaultLib;

namespace VaultClientNetLib
{
	/// <summary>
	/// The calls of a connection that go to the server's administration service, and the
	/// label calls of folder export and import.
	/// </summary>
	public partial class VaultConnection
	{
		/// <summary>The page of the administration SOAP service below URLBase.</summary>
		public const string ADMIN_SERVICE_PAGE = "VaultAdminService.asmx";

		private VaultAdminService _adminSvc = null;
		private VaultService _adminSvcFor = null;

		/// <summary>
		/// The proxy of the server's administration service, in this connection's session (same
		/// cookies). The first time it is asked for after a login it logs in to the admin
		/// service with this connection's user and password, which marks the session an
		/// administrator's (the admin service's calls and the import's BeginTxImport need
		/// that); a user who is no administrator gets the server's refusal as a SoapException.
		/// </summary>
		public VaultAdminService AdminService
		{
			get
			{
				VaultService svc = Svc;
				if ( _adminSvc == null || _adminSvcFor != svc )
				{
					VaultAdminService adm = new VaultAdminService();
					adm.Url = _strURLBase + "/" + ADMIN_SERVICE_PAGE;
					adm.CookieContainer = svc.CookieContainer;
					adm.Proxy = _proxy;
					adm.Timeout = svc.Timeout;
					string strToken = string.Empty;
					adm.Login( MachineID, false, _strUserLogin, _strPassword, null, ref strToken );
					adm.VaultAuthValue = new VaultAuth();
					adm.VaultAuthValue.Token = strToken;
					_adminSvc = adm;
					_adminSvcFor = svc;
				}
				return _adminSvc;
			}
		}

		/// <summary>The server's public RSA key (an administrator's call).</summary>
		public int GetRSAKey( ref string strKey )
		{
			return AdminService.GetRSAKey( out strKey );
		}

		/// <summary>
		/// Moves the label nLabelID (strLabelName, applied at strItemPath) to the versions in
		/// items. dtLastChange is the label's last change known to the caller and comes back as the
		/// new one; on a conflict nIdxFailed names the item and strRootPathConflict the path.
		/// </summary>
		public int PromoteLabelItems( int nRepID, string strItemPath, long nLabelID, string strLabelName, ref VaultDateTime dtLastChange,
			VaultLabelPromotionItem[] items, out int nIdxFailed, out string strRootPathConflict )
		{
			return Svc.PromoteLabelItems( nRepID, strItemPath, nLabelID, strLabelName, items, ref dtLastChange, out nIdxFailed, out strRootPathConflict );
		}

		/// <summary>Rows nBegin..nEnd of result set nResultSet (1: the item's labels, 2: those below it) of a label query.</summary>
		public int GetLabelQueryItems( string strQryToken, int nResultSet, long nBegin, long nEnd, out VaultLabelItemX[] items )
		{
			return Svc.GetLabelQueryItems( strQryToken, nResultSet, nBegin, nEnd, out items );
		}

		/// <summary>Closes a label query on the server.</summary>
		public int EndLabelQuery( string strQryToken )
		{
			return Svc.EndLabelQuery( strQryToken );
		}

		/// <summary>
		/// Starts a transaction as an import: it is dated dtBeginTx and made in the name of the
		/// user nTxUserID. Only an administrator's session may (AdminService logs it in as one).
		/// </summary>
		public int BeginTxImport( int nRepID, VaultDateTime dtBeginTx, int nTxUserID, string strComment, ref VaultRequestItem[] requests, out string strTxID )
		{
			VaultAdminService adm = AdminService;
			return Svc.BeginTxImport( nRepID, dtBeginTx, nTxUserID, strComment, ref requests, out strTxID );
		}
	}
}
