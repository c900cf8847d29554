/*
 * Supplies this service layer's plugin event controller as a singleton subclass. Its logging goes
 * to the service's log manager, its active plugin list comes from the SQL database, and its
 * security token comes from VaultServiceAPISystem. Callers must use
 * SCCEventController.GetInstance, because that method hides the base version rather than
 * overriding it.
 */
using System;
using System.Data.SqlClient;
using VaultLib;
using VaultServiceSQL;
using VaultServiceBase;
using VaultPluginLib;
using System.Collections.Generic;

namespace VaultServiceAPILib
{
    public class SCCEventController : VaultPluginEventController
    {
        /// <summary>
        /// Override that ensures our singleton subclass is returned
        /// </summary>
        public new static VaultPluginEventController GetInstance()
        {
            // The lock and the instance field belong to the base class, so whichever instance is
            // stored first is the one every later call returns.
            lock (_lockMain)
            {
                if (_instance == null)
                {
                    _instance = new SCCEventController();
                }
            }
            return _instance;
        }

        protected SCCEventController()
            : base()
        {
        }

        public override void WriteLogMessage(VaultLogEntryType let, string strMsg)
        {
            VaultServiceAPISystem.LogMessage(let, strMsg);
        }

        /// <summary>
        /// The logger's type filter is checked first, so the format string is expanded only for
        /// entries that will be written.
        /// </summary>
        public override void WriteLogMessage(VaultLogEntryType let, string strFormat, params object[] arArgs)
        {
            VaultLogManager lmLogger = VaultServiceAPISystem.GetVaultLogManager();

            if ((lmLogger != null) && lmLogger.CanLoggerWriteThisType(let))
            {
                lmLogger.LogMessage(let, String.Format(strFormat, arArgs));
            }
        }

        /// <summary>
        /// When no connection opens, the connection status is returned and piList stays null. An
        /// exception during the query is logged, and the connection status is returned with piList
        /// possibly still null. Any connection that was opened is closed in the finally block.
        /// </summary>
        protected override int LoadActivePlugins(out List<VaultPluginInfo> piList)
        {
            piList = null;
            int res;
            VaultSqlConn cSql;

            res = VaultServiceAPISystem.GetOpenSqlConn(out cSql);

            if (cSql != null)
            {
                try
                {
                    res = VaultServiceSQL.VaultSqlSCC.GetPluginsByName(cSql, null, true, out piList);
                }
                catch (Exception e)
                {
                    WriteLogMessage(VaultLogEntryType.Error, "An error occurred loading the plugins required for Vault Triggers.  The Event Triggering system will be disabled.  Exception {0}", e.Message);
                }
                finally
                {
                    cSql.CloseConn();
                }
            }

            return res;
        }

        protected override System.Guid GetSecurityToken()
        {
            return VaultServiceAPISystem.GetSecurityToken();
        }
    }
}
