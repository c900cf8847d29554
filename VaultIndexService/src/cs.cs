/*
 * Receives repository trigger events and index-related web calls, checks each caller's security
 * token, and hands the work to a VaultIndexManager read from the ASP.NET cache or application
 * state. End-of-transaction triggers and repository state changes are queued on that manager
 * rather than handled inline, while status queries copy a RepositoryIndexInfo back through out
 * parameters. The trigger handler and each web method return an int where 0 means success and 1
 * marks a local failure such as a missing manager. The manager must already be stored under the
 * key VaultIndexManager, since these methods only read it. A small cache-member class forwards its
 * folder, name and mutex arguments to CacheMemberBase.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Configuration;
using VaultPluginLib;
using VaultLib;
using VaultClientOperationsLib;
namespace VaultIndexService
{
    /// <summary>
    /// This is the actual plugin service.  In a web services environment, all requests
    /// for files will funnel through here.
    /// </summary>

    #region Web Methods
    [WebService(Namespace = "http://www.dorlaren.com/schemas/vaultplugin/")]
    [WebServiceBinding(Name = "VaultPluginService",
                       Namespace = "http://www.dorlaren.com/schemas/vaultplugin",
                       ConformsTo = WsiProfiles.BasicProfile1_1)]
    [global::System.ComponentModel.ToolboxItem(false)]
    public sealed class VaultIndexService : VaultPluginServiceBase
    {
        /// <summary>
        /// Loads the expected security token from the SecurityToken app setting each time an
        /// instance is built.
        /// </summary>
        public VaultIndexService()
        {
            try
            {
                // A missing setting passes null and a malformed one fails to parse; either
                // exception is swallowed.
                _guidSecurityToken = new Guid(ConfigurationManager.AppSettings["SecurityToken"]);
            }
            catch
            {
                // A null token is what the token checks receive when the setting could not be
                // read.
                _guidSecurityToken = null;
            }
        }

        /// <summary>
        /// Returns the shared manager, or null if none is stored where it looks.
        /// </summary>
        private VaultIndexManager GetCachedVaultIndexMgr()
        {
            VaultIndexManager vaultIndexMgr = null;
            // When a context with a cache exists, only the cache is read, so a missing cache entry
            // yields null even if Application holds a manager.
            if (Context != null && Context.Cache != null)
            {
                vaultIndexMgr = (VaultIndexManager)Context.Cache["VaultIndexManager"];
            }
            else
            {
                if (vaultIndexMgr == null)
                {
                    // Application state is the fallback used only when there is no HTTP context or
                    // cache.
                    vaultIndexMgr = (VaultIndexManager)Application["VaultIndexManager"];
                }
            }
            return vaultIndexMgr;
        }

        /// <summary>
        /// Handles repository trigger events.  Only end-of-transaction events are
        /// processed; they are queued on the cached VaultIndexManager.
        /// </summary>
        /// <param name="request">request object</param>
        /// <param name="guidSecurityToken">security token passed by the server</param>
        /// <param name="vte">the trigger event</param>
        /// <returns>Returns 0 if no error, anything else is considered an error.</returns>
        protected override int OnPluginTriggerEvent(
            HttpRequest request,
            Guid guidSecurityToken,
            VaultTriggerEvent vte
            )
        {
            int nRet = 0;

            // Other event types skip all work and return 0.
            if (vte.Type == VaultTriggerEventType.ENDTX)
            {
                string strMethodName = "VaultIndexService::OnPluginTriggerEvent.EndTx()";
                SimpleLogger.Log.WriteLine("pluginindex", "Started method {0}", strMethodName);

                // This overload also receives the HTTP request, unlike the web methods below.
                nRet = DoSecurityTokenCheck(guidSecurityToken, strMethodName, request);
                // NOTE: don't return nRet, we need to end the connection to the web server...
                if (nRet == 0)
                {

                    VaultIndexManager vaultIndexMgr = GetCachedVaultIndexMgr();
                    if (vaultIndexMgr != null)
                    {
                        try
                        {
                            // If the event claims ENDTX but is not a VaultTriggerEventEndTx, the
                            // cast throws and the catch turns it into error 1.
                            VaultTriggerEventEndTx vteEndTx = (VaultTriggerEventEndTx)vte;
                            // Only the repository and transaction IDs are queued, so the trigger
                            // call returns without waiting for indexing.
                            vaultIndexMgr.EnqueueEndTxEvent(vteEndTx.RepID, vteEndTx.TxID);
                        }
                        catch (Exception ex)
                        {
                            nRet = 1;
                            SimpleLogger.Log.WriteLine(null, string.Format("Exception in {0}.", strMethodName), ex);
                        }
                    }
                    else
                    {
                        nRet = 1;
                        SimpleLogger.Log.WriteLine(null, string.Format("{0} was called, but VaultIndexManager was never created.", strMethodName));
                    }
                }
                SimpleLogger.Log.WriteLine("pluginindex", "Ended method {0}", strMethodName);
            }
            // A failed token check returns its own nonzero code unchanged.
            return nRet;
        }

        #region Web Methods

        /// <summary>
        /// Retrieve the index status for a given repository.  Note, due to class breakdown,
        /// items are retrieved by out params.
        /// </summary>
        /// <param name="guidSecurityToken">security token</param>
        /// <param name="nRepID">repository ID</param>
        /// <param name="ris">out status</param>
        /// <param name="nPercentComplete">out percentage complete</param>
        /// <param name="nUTCTicks">out last update time in UTC ticks</param>
        /// <param name="strLastStatusMsg">out last status message</param>
        /// <returns>error code</returns>
        [WebMethod(EnableSession = false, Description = "Retrieve the index status for a given repository.  Note, due to class breakdown, items are retrieved by out params.")]
        public int GetRepositoryIndexStatus( 
            Guid guidSecurityToken, 
            int nRepID, 
            out RepositoryIndexInfo.RepositoryIndexStatus ris, 
            out int nPercentComplete,
            out long nUTCTicks,
            out string strLastStatusMsg
            )
        {
            // The out values are set first because C# requires them on every return path, so a
            // failed check still returns Unknown, 0, 0 and an empty message.
            ris = RepositoryIndexInfo.RepositoryIndexStatus.Unknown;
            nPercentComplete = 0;
            nUTCTicks = 0;
            strLastStatusMsg = string.Empty;

            string strMethodName = "VaultIndexService::GetRepositoryIndexStatus()";
            int nRet = DoSecurityTokenCheck( guidSecurityToken, strMethodName );
            if ( nRet == 0 )
            {
                VaultIndexManager vaultIndexMgr = GetCachedVaultIndexMgr();
                if ( vaultIndexMgr != null )
                {
                    RepositoryIndexInfo rii = null;
                    // The manager's return code becomes the method's result; the out fields below
                    // are copied from rii.
                    nRet = vaultIndexMgr.GetRepositoryIndexStatus( nRepID, out rii );
                    ris = rii.IndexStatus;
                    nPercentComplete = rii.PercentComplete;
                    nUTCTicks = rii.LastUpdateTicks;
                    strLastStatusMsg = rii.LastStatusMessage;
                }
                else
                {
                    nRet = 1;
                    SimpleLogger.Log.WriteLine(null, string.Format("{0} was called, but VaultIndexManager was never created.", strMethodName));
                }
            }
            return nRet;
        }

        /// <summary>
        /// Queues each requested state change on the manager; the changes are applied later, not
        /// during this call.
        /// </summary>
        [WebMethod(EnableSession = false, Description = "Change the find in files status of any list of repositories")]
        public int ChangeRepositoryIndexState( Guid guidSecurityToken, RepositoryIndexStateChange[] arItems )
        {
            string strMethodName = "VaultIndexService::ChangeRepositoryIndexState()";
            int nRet = DoSecurityTokenCheck( guidSecurityToken, strMethodName );
            if ( nRet == 0 )
            {
                // Starting at 1 makes a null or empty array, or a missing manager, report failure
                // without extra branches.
                nRet = 1;
                if ( arItems != null && arItems.Length > 0 )
                {
                    VaultIndexManager vaultIndexMgr = GetCachedVaultIndexMgr();
                    if ( vaultIndexMgr != null )
                    {
                        // Items are queued in array order, so a later change for the same
                        // repository lands after an earlier one.
                        foreach ( RepositoryIndexStateChange rios in arItems )
                        {
                            vaultIndexMgr.EnqueueChgRepoStateItem( rios );
                        }
                        // Success here means every item was queued; it says nothing about whether
                        // the changes have been applied.
                        nRet = 0;
                    }
                    else
                    {
                        SimpleLogger.Log.WriteLine( null, string.Format( "{0} was called, but VaultIndexManager was never created.", strMethodName ) );
                    }
                }
            }
            return nRet;
        }

        #endregion Web Methods
    }
    #endregion Web methods

    #region Cache Repository Information

    /// <summary>
    /// Adds no members of its own; each constructor passes its arguments unchanged to the matching
    /// CacheMemberBase constructor.
    /// </summary>
    public sealed class VaultIndexCacheRepository : CacheMemberBase
    {
        public VaultIndexCacheRepository(string strFolder) : base(strFolder)
        {
        }

        public VaultIndexCacheRepository(string strFolder, string strShortName) : base(strFolder, strShortName)
        {
        }

        public VaultIndexCacheRepository(string strFolder, string strShortName, string strMutexName) : base(strFolder, strShortName, strMutexName)
        {
        }
    }
    #endregion
}
