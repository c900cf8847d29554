/*
 * Shares one GUI client instance between issue-tracking and source-control callers and tracks
 * which of the two connection kinds are active, using the cFlags bitmask and the _nNumConnections
 * count. GetGUIClientInstance creates and initializes the client on the first call, then records
 * the caller's kind and raises the matching init event unless it already fired from the
 * first-connection path. Disconnect either drops one kind while the other stays active, or falls
 * through to DoRealLogout, which disconnects, shuts the client down and resets the count and
 * flags. When the client reports that a dragnet instance started, an issue-tracking connection is
 * added through AddNewConnection.
 */
using System;
using System.Collections;
using System.Diagnostics;
using VsipLib;


namespace ValroNia.FortressConnectionService
{
	public class ConnectionService : FortressServiceInterfaces.IFortressService, FortressServiceInterfaces.SFortressService
	{
		#region Private fields

        private IServiceProvider serviceProvider;
        private VsipIdeGuiClientInstance _gci;
        /// <summary>
        /// Counts active connection kinds; it only rises when a cFlags bit is newly set and falls
        /// when one is cleared, so it stays between 0 and 2.
        /// </summary>
        private int     _nNumConnections = 0;
        /// <summary>
        /// ConnectionType values are ORed in as bits, so each kind is tested with a mask compare.
        /// </summary>
        private int     cFlags = 0;
        /// <summary>
        /// These stay true once set, until a successful logout, so a feature's init event fires
        /// from the first-connection path at most once per login.
        /// </summary>
        private bool    _sccInitFiredOnce = false;
        private bool    _itInitFiredOnce = false;


		#endregion

        #region Public fields

        public event SccInitHandler SccInitEvent;
        public event IssueTrackingInitHandler IssueTrackingInitEvent;
        public event IssueTrackingDisconnectHandler IssueTrackingDisconnectEvent;
        public event SccDisconnectHandler SccDisconnectEvent;
        public event ForcedLogoutHandler ForceLogoutEvent;

        public VsipIdeGuiClientInstance GCI
        {
            get
            {
                return _gci;
            }
        }


        Hashtable _connections = new Hashtable();
        string _strVaultHost = string.Empty;

		#endregion

        #region Constructor

        public ConnectionService(IServiceProvider sp)
        {
            Trace.WriteLine("Constructing a new instance of FortressConnectionService");
            serviceProvider = sp;
        }

		#endregion

        public void GetGUIClientInstance(IntPtr mainwindow, ConnectionType ct, ref VsipIdeGuiClientInstance gci)
        {
            // Only the first call builds and initializes the client; later calls just hand back
            // the same instance.
            if (_gci == null)
            {
                _gci = new VsipIdeGuiClientInstance();
                VaultLib.LocalSettingsCore.Init(VaultLib.LocalSettingsCore.LocalSettingsScope.User);
                GCI.Init(mainwindow, VaultClientNetLib.VaultConnection.AccessLevelType.Normal);
                GCI.ClientInstance.UseUpdateThread = false;

                _gci.NotifyDragnetInstanceStarted += new VaultClientPresentationLib.GUIClientInstance.DragnetInstanceStarted(_gci_NotifyDragnetInstanceStarted);
                cFlags |= (int)ct;

                gci = _gci;
                if (ct == ConnectionType.IssueTracking && IssueTrackingInitEvent != null)
                {
                    IssueTrackingInitEvent();
                    _itInitFiredOnce = true;
                }

                else if (ct == ConnectionType.SourceControl && SccInitEvent != null)
                {
                    SccInitEvent();
                    _sccInitFiredOnce = true;
                }
                _nNumConnections++;
            }
            else
            {
                gci = _gci;
            }

            // Covers a second kind joining an existing client: after a source-control first call
            // (flags SourceControl, count 1), an IssueTracking call sets its bit, raises the count
            // to 2 and fires IssueTrackingInitEvent if it has not fired yet.
            if (ct == ConnectionType.IssueTracking && (cFlags & (int)ConnectionType.IssueTracking) != (int)ConnectionType.IssueTracking)
            {
                cFlags |= (int)ct;
                _nNumConnections++;
                if (IssueTrackingInitEvent != null && !_itInitFiredOnce)
                    IssueTrackingInitEvent();
            }

            if (ct == ConnectionType.SourceControl && (cFlags & (int)ConnectionType.SourceControl) != (int)ConnectionType.SourceControl)
            {
                cFlags |= (int)ct;
                _nNumConnections++;
                if (SccInitEvent != null && !_sccInitFiredOnce)
                    SccInitEvent();
            }
        }

        /// <summary>
        /// The client's dragnet-start notification counts as an issue-tracking connection.
        /// </summary>
        void _gci_NotifyDragnetInstanceStarted()
        {
            AddNewConnection(ConnectionType.IssueTracking);
        }

        public Boolean IsBugTrackingConnected()
        {
            return ((cFlags & (int)ConnectionType.IssueTracking) == (int)ConnectionType.IssueTracking);
        }

        public void SetServerHost(String host)
        {
            _strVaultHost = host;
        }

        public String GetServerHost()
        {
            return _strVaultHost;

        }

        /// <summary>
        /// Shutdown runs even when the disconnect fails or throws; events and once-flags are
        /// cleared only on success, while the count and flags are always reset.
        /// </summary>
        public bool DoRealLogout()
        {
            bool bSucceeded = false;
            try
            {
                bSucceeded = GCI.DisconnectFromServer();
            }
            catch (Exception e)
            {
                GCI.ShowCommandException(e);
            }
            GCI.Shutdown();

            if (bSucceeded)
            {
                if (SccDisconnectEvent != null)
                    SccDisconnectEvent();

                if (IssueTrackingDisconnectEvent != null)
                    IssueTrackingDisconnectEvent();

                // Dropping the init subscribers means handlers must subscribe again after a
                // successful logout to hear the next init.
                SccInitEvent = null;
                IssueTrackingInitEvent = null;
                _sccInitFiredOnce = false;
                _itInitFiredOnce = false;
            }

            _nNumConnections = 0;
            cFlags = 0;
            return bSucceeded;
        }

        /// <summary>
        /// Returns true only when a real logout ran and succeeded; dropping one of two kinds
        /// returns false.
        /// </summary>
        public bool Disconnect(ConnectionType type, bool bForceLogout)
        {
            VaultLib.SimpleLogger.Log.WriteLine("vsip connection", "Disconnecting.  Type: {0}  ForceLogout: {1}", type, bForceLogout);
            bool logoutStatus = false;
            bool bCancelLogout = false;
            // A ForceLogoutEvent handler can veto a forced logout by setting the ref flag to true.
            if (_nNumConnections < 2 || bForceLogout)
            {
                if (bForceLogout)
                {
                    if (ForceLogoutEvent != null)
                        ForceLogoutEvent(type, ref bCancelLogout);
                }

                if (!bCancelLogout)
                    logoutStatus = DoRealLogout();
            }
            else if(_nNumConnections > 1)
            {
                int temp = (int)ConnectionType.IssueTracking | (int)ConnectionType.SourceControl;
                // With both bits set (count 2), Disconnect(SourceControl, false) clears the active
                // repository, raises SccDisconnectEvent, leaves flags at IssueTracking and count
                // 1; a later Disconnect then takes the real-logout path.
                if((cFlags & temp) == temp)
                {
                    if(type == ConnectionType.SourceControl)
                    {
                        _gci.ClientInstance.SetActiveRepositoryID(-1, null, null, false, true);
                        if (SccDisconnectEvent != null)
                            SccDisconnectEvent();

                        cFlags = (int)ConnectionType.IssueTracking;
                        _nNumConnections--;
                    }
                    else if(type == ConnectionType.IssueTracking)
                    {
                        if (IssueTrackingDisconnectEvent != null)
                            IssueTrackingDisconnectEvent();

                        cFlags = (int)ConnectionType.SourceControl;
                        _nNumConnections--;
                    }
                }
                else
                {
                    logoutStatus = DoRealLogout();
                }
            }

            return logoutStatus;
        }

        /// <summary>
        /// Does nothing for source control or when issue tracking is already flagged.
        /// </summary>
        private void AddNewConnection(ConnectionType type)
        {
            if (type == ConnectionType.IssueTracking && (cFlags & (int)ConnectionType.IssueTracking) != (int)ConnectionType.IssueTracking)
            {
                cFlags |= (int)type;
                _nNumConnections++;
                if (IssueTrackingInitEvent != null && !_itInitFiredOnce)
                    IssueTrackingInitEvent();
            }
        }

        public int GetNumberOfConnections()
        {
            return _nNumConnections;
        }
    }
}
