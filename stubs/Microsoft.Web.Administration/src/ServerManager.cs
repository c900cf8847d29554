// Stand-in for Microsoft.Web.Administration.ServerManager (IIS 7+ configuration API).
// IIS is a host that is not here: its configuration is kept in an applicationHost.config-style
// XML file. The constructor loads the file; CommitChanges writes it back.
using System;
using System.Configuration;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// Reads and writes the web server's configuration: sites and application pools.
    /// </summary>
    public sealed class ServerManager : IDisposable
    {
        /// <summary>Environment variable naming the configuration file.</summary>
        public const string ConfigPathVariable = "IIS_APPLICATIONHOST_CONFIG";

        /// <summary>appSettings key naming the configuration file (used when the variable is not set).</summary>
        public const string ConfigPathAppSetting = "Microsoft.Web.Administration.ConfigPath";

        private readonly string _strConfigPath;
        private readonly XDocument _doc;
        private SiteCollection _sites;
        private ApplicationPoolCollection _pools;

        /// <summary>
        /// Opens the configuration file named by the setting (see DefaultConfigPath).
        /// </summary>
        public ServerManager()
            : this(DefaultConfigPath)
        {
        }

        /// <summary>
        /// Opens the given configuration file. A file that does not exist yet stands for a freshly
        /// installed web server: one "Default Web Site" on *:80 and the "DefaultAppPool".
        /// </summary>
        public ServerManager(string applicationHostConfigurationPath)
        {
            if (String.IsNullOrEmpty(applicationHostConfigurationPath))
                throw new ArgumentNullException("applicationHostConfigurationPath");
            _strConfigPath = applicationHostConfigurationPath;
            _doc = File.Exists(_strConfigPath) ? XDocument.Load(_strConfigPath) : CreateFreshConfiguration();

            XElement root = _doc.Root;
            if (root == null || root.Name.LocalName != "configuration")
                throw new InvalidDataException(String.Format("'{0}' is not a web server configuration file.", _strConfigPath));
        }

        /// <summary>
        /// The configuration file used by the parameterless constructor: the environment variable
        /// IIS_APPLICATIONHOST_CONFIG, else the appSetting "Microsoft.Web.Administration.ConfigPath",
        /// else applicationHost.config in an "IIS" folder under the user's application data.
        /// </summary>
        public static string DefaultConfigPath
        {
            get
            {
                string strPath = Environment.GetEnvironmentVariable(ConfigPathVariable);
                if (String.IsNullOrEmpty(strPath))
                    strPath = ConfigurationManager.AppSettings[ConfigPathAppSetting];
                if (String.IsNullOrEmpty(strPath))
                    strPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IIS"), "applicationHost.config");
                return strPath;
            }
        }

        /// <summary>Path of the configuration file this manager reads and writes.</summary>
        public string ConfigurationPath
        {
            get { return _strConfigPath; }
        }

        /// <summary>The web sites.</summary>
        public SiteCollection Sites
        {
            get
            {
                if (_sites == null)
                    _sites = new SiteCollection(HostSection().GetOrAdd("sites"));
                return _sites;
            }
        }

        /// <summary>The application pools.</summary>
        public ApplicationPoolCollection ApplicationPools
        {
            get
            {
                if (_pools == null)
                    _pools = new ApplicationPoolCollection(HostSection().GetOrAdd("applicationPools"));
                return _pools;
            }
        }

        /// <summary>
        /// Writes every change made through this manager to the configuration file.
        /// </summary>
        public void CommitChanges()
        {
            string strDir = Path.GetDirectoryName(Path.GetFullPath(_strConfigPath));
            if (!Directory.Exists(strDir))
                Directory.CreateDirectory(strDir);

            // Write beside the file first so a failed write leaves the old configuration intact.
            string strTemp = _strConfigPath + ".tmp";
            _doc.Save(strTemp);
            if (File.Exists(_strConfigPath))
                File.Delete(_strConfigPath);
            File.Move(strTemp, _strConfigPath);
        }

        /// <summary>
        /// Releases the manager. Uncommitted changes are dropped.
        /// </summary>
        public void Dispose()
        {
            _sites = null;
            _pools = null;
        }

        private XElement HostSection()
        {
            return _doc.Root.GetOrAdd("system.applicationHost");
        }

        /// <summary>
        /// The configuration of a web server just installed, with IIS's defaults.
        /// </summary>
        private static XDocument CreateFreshConfiguration()
        {
            XDocument doc = new XDocument(new XElement("configuration", new XElement("system.applicationHost",
                new XElement("applicationPools"), new XElement("sites"))));
            ServerManagerXml.AddFreshInstallation(doc);
            return doc;
        }
    }
}
