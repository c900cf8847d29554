using System.Collections.Generic;
using VaultLib;
using VaultServiceAPILib;

namespace VaultWebLib
{ 
    /// <summary>
    ///  This static class implements a Data Source method for a GridView, which
    ///  queries the Vault service to get a list of VaultPluginDatabaseInfo objects
    ///  stored in VaultLib, then returns it to the caller.
    /// </summary>
    public static class VaultPluginDatabaseInfoDataSource
    {
        /// <summary>
        /// Returns whatever list the service call leaves, which may be null; its status code is
        /// ignored.
        /// </summary>
        public static List<VaultPluginDatabaseInfo> SelectVaultPluginDatabaseInfo()
        {
            List<VaultPluginDatabaseInfo> lstVPDI = null;
            VaultAdminServiceAPI.ListSystemPlugins(out lstVPDI);
            return lstVPDI;
        }
    } // END class VaultPluginDatabaseInfoDataSource

}
