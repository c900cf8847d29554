/*
 * Moves Vault server settings between the configuration store and a VaultServerOptions object for
 * the admin service. SetServerOptions writes an options object to configuration and then saves the
 * Active Directory domain list. ListServerOptions reads every setting, clamps the numeric ones
 * into fixed ranges, parses the repository allow-list and finally fetches the domain list. Both
 * return a Vault error code, and exceptions from their main configuration steps reach the caller.
 */
using System;
using System.Resources;
using System.Collections.Generic;
using System.Collections;
using VaultLib;
using VaultServiceSQL;
using VaultServiceBase;
using VaultServiceAPILib;

namespace VaultService
{
    internal class VaultAdminServiceSystem
    {
        /// <summary>
        /// Writes configuration first and saves the domain list only when that succeeded, returning
        /// the first non-success status. Exceptions from either call are rethrown unchanged.
        /// </summary>
        internal static int SetServerOptions(VaultServerOptions vOptions)
        {
            int theStatus = VaultErrorCodes.ERROR_SUCCESS;

            // Allow the AllowedRespositoryIDs to be reserved. They aren't available
            // in the dialog.
            try
            {
                // Copying the server's current allow-list over the incoming one keeps a save from
                // replacing it. If the read fails, the incoming value is written instead.
                vOptions.AllowedRepositoryIDs = VaultServiceAPISystem.GetServerOptions().AllowedRepositoryIDs;
            }
            catch
            {
            }

            try
            {
                theStatus = VaultConfigReader.SetConfigSettings(true, vOptions);
                if (theStatus == VaultErrorCodes.ERROR_SUCCESS)
                {
                    theStatus = VaultAdminServiceAPI.SetActiveDirectoryDomains (vOptions.ActiveDirectoryDomains);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return theStatus;
        }
        /// <summary>
        /// Fills vOptions in three stages. A failure in the first block, which reads the core
        /// settings, is rethrown. Failures in the second block are swallowed and leave those fields
        /// at the VaultServerOptions defaults. The domain list is fetched last, and its status is
        /// the one returned. With bEnvExpandFolders set, environment variables such as %TEMP% in
        /// the two folder paths are expanded.
        /// </summary>
        internal static int ListServerOptions(bool bEnvExpandFolders, out VaultServerOptions vOptions)
        {
            int theStatus = VaultErrorCodes.ERROR_SUCCESS;
            vOptions = new VaultServerOptions();
            string tmp;

            try
            {
                // Load Config Settings in order to populate the Server Admin render properties
                tmp = VaultConfigReader.GetConfigSetting(VaultServiceAPISystem.GetResourceString("WorkingDirectory"), false);
                if(bEnvExpandFolders)
                    tmp = System.Environment.ExpandEnvironmentVariables(tmp);
                vOptions.WorkingDirectory = tmp;

                // Convert.ToInt32 turns a null setting into 0, which is then raised to the
                // minimum, so the cache level always lands between MIN_CACHE_LEVEL and
                // MAX_CACHING_STRATEGY.
                vOptions.CacheLevel = Math.Min(Math.Max(Convert.ToInt32(VaultConfigReader.GetConfigSetting(VaultServiceAPISystem.GetResourceString("CachingStrategy"), false)), VaultServerOptions.MIN_CACHE_LEVEL), VaultServerOptions.MAX_CACHING_STRATEGY);
                // The size is clamped in kilobytes and then converted to bytes, so an in-range
                // setting of 64 becomes 65536.
                vOptions.DatabaseBufferSizeBytes = Math.Min(Math.Max(Convert.ToInt32(VaultConfigReader.GetConfigSetting(VaultServiceAPISystem.GetResourceString("DBBufferSizeKB"), false)), VaultServerOptions.MIN_DB_BUFF_KB_SIZE), VaultServerOptions.MAX_DB_BUFF_KB_SIZE) * 1024;

                tmp = VaultConfigReader.GetConfigSetting(VaultServiceAPISystem.GetResourceString("LogFilePath"), false);
                if(bEnvExpandFolders)
                    tmp = System.Environment.ExpandEnvironmentVariables(tmp);
                vOptions.LogFilePath = tmp;

                vOptions.LogLevelString = VaultConfigReader.GetConfigSetting(VaultServiceAPISystem.GetResourceString("LogLevel"), false);
                vOptions.LogReverseDNSLookup = Convert.ToBoolean(VaultConfigReader.GetConfigSetting(VaultServiceAPISystem.GetResourceString("LogReverseDNSLookup"), false));
                vOptions.OverwriteLogOnStartup = Convert.ToBoolean(VaultConfigReader.GetConfigSetting(VaultServiceAPISystem.GetResourceString("OverWriteLog"), false));
                vOptions.LogArchive = VaultConfigReader.GetConfigSetting(VaultServiceAPISystem.GetResourceString("ArchiveLog"), false);
                vOptions.SessionTimeOut = VaultConfigReader.GetWebConfigSetting("timeout");
                vOptions.MaxRequestLength = VaultConfigReader.GetWebConfigSetting("maxRequestLength");
                // These three keys are used as written rather than looked up through the resource
                // strings. Convert.ToUInt32 throws on a negative number, which fails the whole
                // first block.
                vOptions.FileCacheEnabled = Convert.ToBoolean(VaultConfigReader.GetConfigSetting("FileCacheEnabled", false));
                vOptions.FileCacheDirectory = VaultConfigReader.GetConfigSetting("FileCachePath", false);
                vOptions.FileCacheDiskSizeMB = Convert.ToUInt32(VaultConfigReader.GetConfigSetting("FileCacheDiskSizeMb", false));
            }
            catch
            {
                theStatus = VaultErrorCodes.ERROR_ADMINSERVICE_GET_CONFIG_SETTING_FAILED;
                throw;
            }

            try
            {
                // Example: a threshold of 1500 becomes 999 and -5 becomes 0. The delay is held
                // between 0 and 99999 seconds.
                vOptions.DelayThreshold = Math.Min(Math.Max(Convert.ToInt32(VaultConfigReader.GetConfigSetting(VaultServiceAPISystem.GetResourceString("DelayThreshold"), false)), 0), 999);
                vOptions.DelaySecs = Math.Min(Math.Max(Convert.ToInt32(VaultConfigReader.GetConfigSetting(VaultServiceAPISystem.GetResourceString("DelayDurationSeconds"), false)), 0), 99999);
                vOptions.CheckoutListDaysToExpire = Math.Min(Math.Max(Convert.ToInt32(VaultConfigReader.GetConfigSetting(VaultServiceAPISystem.GetResourceString("CheckoutListDaysToExpire"), false)), 1), 30);  // limit it to one day to 30 days

                tmp = VaultConfigReader.GetConfigSetting(VaultServiceAPISystem.GetResourceString("AllowRepositories"), false);
                // A null, empty or "*" value leaves AllowedRepositoryIDs as the constructor set
                // it.
                if (tmp != null && tmp.Length > 0 && tmp != "*")
                {
                    int repid = 0;
                    // Tokens may be separated by spaces, commas or semicolons, and each token that
                    // parses is added once. An empty token from a ", " pair fails to parse and
                    // SortedList.Add throws on a repeated ID; both cases are skipped. Example: "1,
                    // 3;3" yields the IDs 1 and 3.
                    string[] teamIds = tmp.Split(new char[] { ' ', ',', ';' });
                    for (int i = 0; i < teamIds.Length; ++i)
                    {
                        try
                        {
                            repid = Convert.ToInt32(teamIds[i]);
                            if (vOptions.AllowedRepositoryIDs == null)
                                vOptions.AllowedRepositoryIDs = new SortedList();
                            vOptions.AllowedRepositoryIDs.Add(repid, repid);
                        }
                        catch
                        {
                        }
                    }
                }

                // Convert.ToBoolean accepts "true" or "false" in any case. Other text throws and
                // is ignored.
                tmp = VaultConfigReader.GetConfigSetting(VaultServiceAPISystem.GetResourceString("StrictCheckoutListFiltering"), false);
                if (tmp != null && tmp.Length > 0)
                {
                    try
                    {
                        // actually leave it to the default setting if it's not explicitly set to "true"
                        vOptions.StrictCheckoutListFiltering = Convert.ToBoolean(tmp);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

            string domains = null;
            // The domains are stored only when the lookup succeeds, and the lookup's status
            // becomes the method's result.
            if (theStatus == VaultErrorCodes.ERROR_SUCCESS)
            {
                theStatus = VaultAdminServiceAPI.GetActiveDirectoryDomains(out domains);
                if (theStatus == VaultErrorCodes.ERROR_SUCCESS)
                {
                    vOptions.ActiveDirectoryDomains = domains;
                }
            }

            return theStatus;
        }
    }
}
