/*
 * Fills the process-wide ApplicationState with the objects that the service engine looks up there:
 * a log manager, resource managers, the repository access map, server settings and a tree manager.
 * Init does this once per process: a lock and a done flag turn later calls into no-ops.
 * ServiceStrings answers the few resource names used here with fixed strings and returns null for
 * all others. The database strings come from VaultServiceSQL's embedded resources.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Resources;
using VaultLib;
using VaultServiceBase;

// What 012's Global.asax puts in application state before 023 runs: the log manager, the service,
// log and database strings, the repository access lists, the tree manager and the server settings
// (working folder, buffer and cache sizes).
static class TestServer
{
    /// <summary>
    /// A new GUID each run, so separate runs never share a working folder or log.
    /// </summary>
    public static readonly string WorkDir = Path.Combine(Path.GetTempPath(), "apilib-tests-" + Guid.NewGuid().ToString("N"));
    static readonly object s_lock = new object();
    /// <summary>
    /// Set only at the end of Init, under s_lock.
    /// </summary>
    static bool s_bDone;

    // the XML templates follow the stored procedures' items
    sealed class ServiceStrings : ResourceManager
    {
        /// <summary>
        /// Answers only the names listed here; every other name gives null.
        /// </summary>
        public override string GetString(string name)
        {
            switch (name)
            {
                case "SqlXmlOpenRoot": return "<root>";
                case "SqlXmlCloseRoot": return "</root>";
                case "SqlXmlBubbleFolders": return "<f id=\"{0}\" ov=\"{1}\"/>";
                case "SqlXmlCreateHistoryItems": return "<i id=\"{0}\" v=\"{1}\" t=\"{2}\" i=\"{3}\" m1=\"{4}\" m2=\"{5}\"/>";
                case "SqlXmlSaveFoldersEntryDeltas": return "<i bf=\"{0}\" be=\"{1}\" bp=\"{2}\" tf=\"{3}\" te=\"{4}\" tp=\"{5}\"/>";
                case "SqlXmlTreeRevisionFolderDeltas": return "<i l=\"{0}\" bph1=\"{1}\" bph2=\"{2}\" bf=\"{3}\" bpph1=\"{4}\" bpph2=\"{5}\" tph1=\"{6}\" tph2=\"{7}\" tf=\"{8}\" tpph1=\"{9}\" tpph2=\"{10}\"/>";
                case "VaultFileExtension": return ".tmp";
                case "ConnectPwd": return "password";
                default: return null;
            }
        }
    }

    public static void Init()
    {
        lock (s_lock)
        {
            if (s_bDone)
                return;
            Directory.CreateDirectory(WorkDir);
            ApplicationState app = ApplicationState.Instance;
            // A log manager that already exists is kept rather than replaced.
            if (VaultLogManager.Instance == null)
                app["LogManager"] = VaultLogManager.CreateVaultLogManager(Path.Combine(WorkDir, "server.log"), 0, 0, true, false, null);
            app["ServiceResManagerRes"] = new ServiceStrings();
            app["LogResManagerRes"] = new ServiceStrings();
            app["DBResManagerRes"] = new ResourceManager("VaultServiceSQL.StringResources.VaultServiceDB", Assembly.Load("VaultServiceSQL"));
            app["UserRepositoryAccess"] = new HybridDictionary();
            VaultServerOptions opts = new VaultServerOptions();
            opts.WorkingDirectory = WorkDir;
            opts.DatabaseBufferSizeBytes = 4096;
            opts.CacheLevel = VaultServiceAPILib.VaultServiceCacheSettings.performance;
            HybridDictionary settings = new HybridDictionary();
            settings["ServerOptions"] = opts;
            // These values are read from this table by name, beside ServerOptions.
            settings["SaveFullTreeInterval"] = 2000;
            settings["TreeManagerSize"] = 2;
            settings["SqlCommandTimeout"] = 30;
            app["AppServerSettings"] = settings;
            // The argument is 1 shifted left by 30, which is 1073741824.
            app["TreeManager"] = VaultServiceAPILib.VaultTreeManager.CreateVaultTreeManager(1UL << 30);
            s_bDone = true;
        }
    }
}
