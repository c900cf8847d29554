/*
 * Manages the single shared item-tracker connection through the IDE's fortress service. The lazily
 * created Instance calls SetUpConnection. That method fetches the service, subscribes to forced
 * logouts and obtains a GUI client instance whose session timeouts are also hooked. LogIn, LogOut,
 * ReconnectToServer and the timeout handler all share the service reference and the client
 * instance. LogOut drops the service reference only after a successful disconnect, which makes the
 * next LogIn set the connection up again.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using FortressServiceInterfaces;
using VaultClientOperationsLib;
using VaultLib;
using VaultClientPresentationLib;
using VsipLib;

namespace ValroNia.DragnetVsipClient
{
    class Vault
    {
        private VsipIdeGuiClientInstance _gci;
        public VsipIdeGuiClientInstance GCI { get { return _gci; } }
        /// <summary>
        /// Yields null until a client instance has been obtained.
        /// </summary>
        public ClientInstance CI { get { if(_gci == null) return null; return _gci.ClientInstance; } }
		private string _vaultHost = string.Empty;
		/// <summary>
		/// True only when a client instance exists and its connection is non-null and reports
		/// Connected.
		/// </summary>
		public bool IsConnectedToServer { get { return (_gci != null && ((GUIClientInstance)GCI).Connection != null && ((GUIClientInstance)GCI).Connection.Connected ); } }
		private Guid _vaultRepositoryGUID;
		private static Vault _staticInstance = null;
		private IFortressService _iFS = null;

		public string Host { get { return _vaultHost; } set { _vaultHost = value; } }
		public Guid RepositoryGUID { get { return _vaultRepositoryGUID; } set { _vaultRepositoryGUID = value; } }
		public static Vault Instance
		{
			get
			{
				// The instance is created on the first read, and its constructor immediately sets
				// up the connection.
				if (_staticInstance == null)
				{
					_staticInstance = new Vault();
				}

				return _staticInstance;
			}
		}
	    private Vault() { SetUpConnection(); }
        
		private void ForceLogoutEvent(ConnectionType type, ref bool canceled)
		{
			// A handler that ran earlier may already have cancelled the logout.
			if(canceled) // no chance of us getting to do anything
				return;

			// A forced logout through the connection service ends both connection types, whichever
			// feature asked for it, so it always prompts watchers to save their changes.
			if (IsConnectedToServer)
			{
				// we are logging out, save any changes and inform watchers
				if (HandleDisconnect != null)
					HandleDisconnect(ref canceled);
			}
		}

		public delegate void FortressDisconnectedHandler(ref bool canceled);
		// delegate to handle a fortress disconnect
		public static event FortressDisconnectedHandler HandleDisconnect;

		public delegate void LogInHandler();


		public bool ReconnectToServer()
		{
			if(IsConnectedToServer)
				LogOut(true);

            return LogIn();
		}

		public void SetUpConnection()
		{
			// When the service is unavailable, setup stops here with neither the event
			// subscription nor a client instance in place.
			_iFS = Package.GetSvc(typeof(SFortressService)) as IFortressService;
			if(_iFS == null)
				return;

			_iFS.ForceLogoutEvent += new ForcedLogoutHandler(ForceLogoutEvent);

			
			// The client instance needs the main window handle, so without a main window _gci
			// stays null until LogIn requests it.
			if(Package.MainWindow != null)
			{
				_iFS.GetGUIClientInstance(Package.MainWindow.Handle, ConnectionType.Itemtracker, ref _gci);

				if (_gci != null)
				{
					((GUIClientInstance)_gci).NotifyITSessionTimeout += new GUIClientInstance.SessionTimedOut(_gci_NotifySessionTimeout);
				}
			}
        }

		private void _gci_NotifySessionTimeout()
		{
			if (!IsConnectedToServer)
			{
				if (_iFS != null)
				{
					// Not connected: the service is torn down directly, in the same way as a
					// successful LogOut, so that LogIn rebuilds it.
					_iFS.Disconnect(ConnectionType.Itemtracker, true);
					_iFS.ForceLogoutEvent -= new ForcedLogoutHandler(ForceLogoutEvent);
					_iFS = null;
				}

				LogIn();
			}
			else
			{
				// LogOut(false) can fail and leave _iFS set, in which case LogIn reuses the
				// existing service.
				LogOut(false);
				LogIn();
			}
		}
		public bool LogIn()
		{
			if (_iFS == null)
			{
				SetUpConnection();
			}

			if (_gci == null)
			{
				_iFS.GetGUIClientInstance(Package.MainWindow.Handle, ConnectionType.Itemtracker, ref _gci);

				if(_gci == null)
					return false;
			}

			if (!IsConnectedToServer)
			{
				bool retval = false;
				
				// The connect attempt repeats only while it throws, showing each exception to the
				// user. A false result without an exception ends the loop, and LogIn then returns
				// false.
				while(retval == false)
				{
					try
					{
						string s = string.Empty;
						bool b = false;

						// The same empty string variable is passed for all three string reference
						// arguments, and the same bool for both bool arguments.
						retval = ((GUIClientInstance)_gci).ConnectToServer(ref s, true, ref s, ref s, ref b, ref b);
					}
					catch (Exception x)
					{
						((GUIClientInstance)_gci).ShowCommandException(x);
						continue;
					}
					break;
				}

				if(!retval)
					return false;

				// The connected server's base URL is stored and handed to the service.
				_vaultHost = ((GUIClientInstance)GCI).Connection.URLBase;

				_iFS.SetServerHost(_vaultHost);
			}

			return true;
		}
		public bool LogOut(bool force)
		{
			bool ret = false;
			if (_iFS != null)
			{
				ret = _iFS.Disconnect(ConnectionType.Itemtracker, force);
				if (ret)
				{
					// Unsubscribing before dropping _iFS means the next SetUpConnection adds
					// exactly one handler again.
					_iFS.ForceLogoutEvent -= new ForcedLogoutHandler(ForceLogoutEvent);
					_iFS = null;
				}
			}
			return ret;
		}
	}
}
