using System;
using System.Net;

using VaultClientNetLib.DragnetService;
using VaultLib;

namespace VaultClientNetLib
{
	/// <summary>
	/// The connection's way to the work item service of the same server.
	/// </summary>
	public partial class VaultConnection
	{
		/// <summary>The page of the work item service below DragnetURLBase.</summary>
		public const string DRAGNET_SERVICE_PAGE = "DragnetWebService.asmx";

		/// <summary>The cookie the server keeps the ID of the connection's session in.</summary>
		public const string SESSION_COOKIE_NAME = "ASP.NET_SessionId";

		private DragnetWebService _dragnetSvc = null;

		/// <summary>
		/// The server's ID of the session this connection logged in on (the server records it
		/// with the login); null when the server sent none.
		/// </summary>
		public string SessionID
		{
			get
			{
				VaultClientNetLib.ClientService.VaultService svc = Svc;
				Cookie c = svc.CookieContainer.GetCookies( new Uri( svc.Url ) )[SESSION_COOKIE_NAME];
				return ( c != null ) ? c.Value : null;
			}
		}

		/// <summary>
		/// The base URL of the server's work item service ("http://host/VaultPro"): the
		/// server's host with the work item folder; null before a login.
		/// </summary>
		public string DragnetURLBase
		{
			get
			{
				if ( _strURLBase == null )
				{
					return null;
				}
				Uri u = new Uri( _strURLBase );
				return u.GetLeftPart( UriPartial.Authority ) + "/" + Brander.VirtualWorkItemDirName;
			}
		}

		/// <summary>
		/// The proxy of the work item service, sending this connection's server session ID as
		/// its login ticket (made on first use after each login).
		/// </summary>
		public DragnetWebService DragnetServiceInstance
		{
			get
			{
				VaultClientNetLib.ClientService.VaultService svc = Svc;
				string strSessionID = SessionID;
				if ( _dragnetSvc == null || _dragnetSvc.VaultAuthValue.VaultSessionID != strSessionID )
				{
					DragnetWebService d = new DragnetWebService();
					d.Url = DragnetURLBase + "/" + DRAGNET_SERVICE_PAGE;
					d.CookieContainer = new CookieContainer();
					d.Proxy = _proxy;
					d.Timeout = svc.Timeout;
					d.VaultAuthValue = new VaultLib.VaultAuth();
					d.VaultAuthValue.VaultSessionID = strSessionID;
					_dragnetSvc = d;
				}
				return _dragnetSvc;
			}
		}
	}
}
