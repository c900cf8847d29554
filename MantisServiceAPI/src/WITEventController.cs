/*
 * Adapts the vault plugin event controller to this service. It keeps one lazily created instance,
 * translates vault log levels into DN log levels and sends messages to MantisServiceAPI's logger,
 * and takes the active plugin list and security token from MantisServiceAPI. The lock and instance
 * fields it uses are inherited.
 */
using System;
using System.Collections.Generic;

using MantisLib;

namespace MantisServiceAPI
{
    public class WITEventController : VaultServiceBase.VaultPluginEventController
    {
        #region Methods
        /// <summary>
        /// The lock is taken on every call, so concurrent first calls still create only one
        /// controller; later calls return the stored instance.
        /// </summary>
        public static VaultServiceBase.VaultPluginEventController GetInstance()
        {
            lock(_lockMain)
            {
                if(_instance == null)
                {
                    // Create controller variant with proper EventTypeTable (supports WIT).
                    _instance = new WITEventController();
                }
            }
            return _instance;
        }

        protected WITEventController()
        {
        }

        protected DNLogEntryType ConvertLogEntryType(VaultServiceBase.VaultLogEntryType vlet)
        {
            // Debug is the fallback, so any vault entry type not matched below is logged as Debug.
            DNLogEntryType let = DNLogEntryType.Debug;
            switch(vlet)
            {
                case VaultServiceBase.VaultLogEntryType.Error:
                    let = DNLogEntryType.Error;
                    break;

                case VaultServiceBase.VaultLogEntryType.Info:
                    let = DNLogEntryType.Info;
                    break;

                case VaultServiceBase.VaultLogEntryType.Warning:
                    let = DNLogEntryType.Warning;
                    break;

                case VaultServiceBase.VaultLogEntryType.Fatal:
                    let = DNLogEntryType.Fatal;
                    break;

                default:
                    break;
            }
            return (let);
        }

        public override void WriteLogMessage(VaultServiceBase.VaultLogEntryType let, string strMsg)
        {
            DNLogEntryType dnlet = ConvertLogEntryType(let);
            // This overload logs without first asking CanLoggerWriteThisType.
            MantisServiceAPI.LogMessage(dnlet, string.Empty, string.Empty, string.Empty, strMsg, 0);
        }

        public override void WriteLogMessage(VaultServiceBase.VaultLogEntryType let, string strFormat, params object[] arArgs)
        {
            DNLogEntryType dnlet = ConvertLogEntryType(let);
            // The level is checked before string.Format runs, so a filtered-out message costs no
            // formatting.
            if (MantisServiceAPI.CanLoggerWriteThisType(dnlet))
            {
                MantisServiceAPI.LogMessage(dnlet, string.Empty, string.Empty, string.Empty, string.Format(strFormat, arArgs), 0);
            }
        }


        protected override int LoadActivePlugins(out List<VaultPluginLib.VaultPluginInfo> piList)
        {
            // piList is set up front so the out parameter has a value even when GetActivePlugins
            // throws.
            piList = null;
            // nRval stays 1 if GetActivePlugins throws; otherwise it is whatever that call
            // returns.
            int nRval = 1;
            try
            {
                nRval = MantisServiceAPI.GetActivePlugins(out piList);
            }
            catch(Exception er)
            { 
                // The exception is logged and not rethrown, so the caller sees only the return
                // code and piList.
                MantisServiceAPI.LogMessage(DNLogEntryType.Error, string.Empty, string.Empty, string.Empty, string.Format(
                    "An error occurred loading the plugins required for Vault Triggers.  The Event Triggering system will be disabled.  Exception {0}", 
                    MantisServiceAPI.GetExceptionErrorString(er)), 1);
            }
            return (nRval);
        }

        protected override Guid GetSecurityToken()
        {
            return (MantisServiceAPI.GetSecurityToken());
        }

        #endregion

    }
}
