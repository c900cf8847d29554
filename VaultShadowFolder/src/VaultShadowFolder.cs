/*
 * Stores shadow folder associations, each linking a repository path to a local folder, as sfa
 * elements grouped under rep elements in the application's web config XML. It also reads and
 * writes the shadow folder login settings and tests a server login with them. Every web method
 * first passes its token to DoSecurityTokenCheck and returns early on any nonzero result. Reads go
 * through the static GetWorkingFolderAssociations, which rebuilds ShadowFolderAssociation objects
 * from XML attributes. Writes go through UpdateWorkingFolderAssociations, which upserts by XmlKey
 * and saves the file. Committed transaction trigger events are handed to the
 * VaultShadowFolderManager kept in application state.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.Security.Principal;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using VaultPluginLib;
using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultShadowFolder {
	[WebService(Namespace="http://www.dorlaren.com/schemas/vaultplugin/")]
	[WebServiceBinding(ConformsTo=WsiProfiles.BasicProfile1_1, Name="VaultPluginService", Namespace="http://www.dorlaren.com/schemas/vaultplugin")]
	[ToolboxItem(false)]
	public class VaultShadowFolderService : VaultPluginServiceBase {
		/// <summary>
		/// Only touched by Dispose; nothing shown assigns it, so it stays null and the dispose
		/// branch is skipped.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public VaultShadowFolderService() {
			// Logging is configured on every construction, which for an ASMX service happens per
			// request, so SimpleLogger is ready before any web method writes to it.
			SimpleLogger.Log.ConfigureFromAppSettings("VaultShadowFolderService");
			InitializeComponent();
		}

		/// <summary>
		/// Creates the local folder if it is missing, then stores a new association for repID
		/// unless one with the same XmlKey already exists. Returns 0 both when it adds and when it
		/// finds a duplicate, 201 when the folder can't be created, or the nonzero security check
		/// result.
		/// </summary>
		[WebMethod]
		public int AddShadowFolderAssociation(Guid guidSecurityToken, int repID, string repPath, string localPath, bool readOnly,
			bool synchRepository, int fileDateOption)
		{
			string szMethodName = "VaultShadowFolderService::AddShadowFolderAssociation()";

			//******************************************************//
			//ALWAYS use this security check with every web method! //
			int secResult = base.DoSecurityTokenCheck(guidSecurityToken, szMethodName);
			if (secResult != 0)
				return secResult;
			//******************************************************//

			secResult = 1;

			if (false == System.IO.Directory.Exists(localPath))
			{
				try
				{
					System.IO.Directory.CreateDirectory(localPath);
					secResult = 0;
				}
				catch (Exception e)
				{
					// A nonzero result here skips the association step below, so nothing is
					// written to the config when the folder can't be created.
					secResult = 201;
					SimpleLogger.Log.WriteLine(null, e);
					SimpleLogger.Log.WriteLine(null, "Error adding shadow folder association: Directory {0} doesn't exist", localPath);
				}
			}
			else
			{
				secResult = 0;
			}

			//Now try to add the assocation
			ArrayList associations = null;
			if (secResult == 0)
			{
				// Loads the stored associations for this repository from the config under the
				// application's physical root; the list stays null when the rep element is missing
				// or has no children.
				GetWorkingFolderAssociations(this.Server.MapPath(Context.Request.ApplicationPath), repID, out associations);

				// The fixed en-US culture makes XmlKey lowercase the same way whatever the server
				// culture is, matching the keys built by GetWorkingFolderAssociations.
				ShadowFolderAssociation newSfa = new ShadowFolderAssociation(new System.Globalization.CultureInfo(VaultUserCrypt.EN_US));
				newSfa.LocalPath = localPath;
				newSfa.RepositoryPath = repPath;
				newSfa.RepID = repID;
				newSfa.ReadOnly = readOnly;
				newSfa.SynchRepository = synchRepository;
				newSfa.FileDateOption = fileDateOption;
				// Always true for a new association; UpdateWorkingFolderAssociations writes it out
				// as the initialget attribute.
				newSfa.InitialGet = true;

				bool bFound = false;
				if (associations != null)
				{
					for (int i = 0, iMax = associations.Count; i < iMax; i++)
					{
						ShadowFolderAssociation sfa = (ShadowFolderAssociation)associations[i];
						// Because XmlKey lowercases everything, matching ignores case: repID 3
						// with $/Proj and C:\Proj gives 3:$/proj-c:\proj, so C:\PROJ counts as a
						// duplicate.
						if (sfa.XmlKey == newSfa.XmlKey)
						{
							bFound = true;
							break;
						}
					}
				}

				//association doesn't exist yet - add it
				if (false == bFound)
				{
					if (associations == null)
						associations = new ArrayList();

					associations.Add(newSfa);
					// The whole list is passed, so existing entries are rewritten by key along
					// with the new one before the file is saved once.
					UpdateWorkingFolderAssociations(this.Server.MapPath(Context.Request.ApplicationPath), repID, associations);
					secResult = 0;
				}
				else
				{
					secResult = 0;
				}
			}

			return secResult;
		}

		/// <summary>
		/// Finds the first rep element anywhere in the config whose repid equals repID and turns
		/// each child node into an association, in document order. The output stays null when the
		/// file can't be loaded, when no rep element matches, or when that element has no children.
		/// </summary>
		public static void GetWorkingFolderAssociations(string strServerWebPath, int repID, out ArrayList associations) {
			associations = null;

			string strWorkingFolderFile = WebConfigurator.GetWebConfigFullPath(strServerWebPath);
			XmlDocument xDoc = WebConfigurator.GetWebConfigXDoc(strWorkingFolderFile);

			if (xDoc != null) {
				XmlElement repNode = (XmlElement)(xDoc.SelectSingleNode(string.Format("descendant::{0}[attribute::{1}=\"{2}\"]", "rep", "repid", repID)));

				if (repNode != null && repNode.HasChildNodes) {
					associations = new ArrayList();
					ShadowFolderAssociation sfa = null;

					XmlNode experimentalNode = null;

					for (int i = 0; i < repNode.ChildNodes.Count; ++i) {
						experimentalNode = repNode.ChildNodes[i];
						// Built with en-US like new associations, so XmlKey comparisons in
						// AddShadowFolderAssociation line up with stored entries.
						sfa = new ShadowFolderAssociation(new System.Globalization.CultureInfo(VaultLib.VaultUserCrypt.EN_US));
						// reppath, localpath, readonly and repid are required. A missing attribute
						// throws a NullReferenceException, and a malformed value makes Convert
						// throw, so the exception leaves this method.
						sfa.RepositoryPath = experimentalNode.Attributes["reppath"].Value;
						sfa.LocalPath = experimentalNode.Attributes["localpath"].Value;
						sfa.ReadOnly = System.Convert.ToBoolean(experimentalNode.Attributes["readonly"].Value);
						sfa.RepID = System.Convert.ToInt32(experimentalNode.Attributes["repid"].Value);
						// The optional attributes share one try. The first missing or malformed
						// one stops the rest, leaving defaults such as SynchRepository true and
						// FileDateOption 0, and the association is still added. The names must
						// match those written by UpdateWorkingFolderAssociations.
						try {
							sfa.SynchRepository = System.Convert.ToBoolean(experimentalNode.Attributes["synchepository"].Value);
							sfa.FileDateOption = System.Convert.ToInt32(experimentalNode.Attributes["filedateoption"].Value);
							sfa.InitialGet = System.Convert.ToBoolean(experimentalNode.Attributes["initialget"].Value);
							sfa.WebPath = System.Convert.ToString(experimentalNode.Attributes["webpath"].Value);
						}
						catch (Exception) {
						}
						associations.Add(sfa);
					}
				}
			}
		}

		/// <summary>
		/// Writes login, password and server URL into the web config appSettings only where the
		/// loaded value is null, empty or different. The server URL is never replaced with an empty
		/// string. Returns 0 on success; exceptions are logged and rethrown, so the initial 101 is
		/// never returned.
		/// </summary>
		protected int UpdateConfigValues(string strServerWebPath, string login, string password, string vaultserverurl)
		{
			int secResult = 101;

			try
			{
				// ConfigurationSettings.AppSettings holds the values loaded by the running
				// application; these are compared with the incoming values to avoid needless
				// writes.
				String strvalue = System.Configuration.ConfigurationSettings.AppSettings["shadowfolder_login"];

				if (null == strvalue || String.Empty == strvalue || login != strvalue)
				{
					// set web.config setting.
					WebConfigurator.SetWebConfigSetting(strServerWebPath, "shadowfolder_login", login);
				}

				strvalue = System.Configuration.ConfigurationSettings.AppSettings["shadowfolder_password"];

				if (null == strvalue || String.Empty == strvalue || password != strvalue)
				{
					// set web.config setting.
					WebConfigurator.SetWebConfigSetting(strServerWebPath, "shadowfolder_password", password);
				}

				strvalue = System.Configuration.ConfigurationSettings.AppSettings["shadowfolder_vaultserver"];

				if (null == strvalue || String.Empty == strvalue || vaultserverurl != strvalue)
				{
					if (String.Empty != vaultserverurl)
					{
						// set web.config setting.
						WebConfigurator.SetWebConfigSetting(strServerWebPath, "shadowfolder_vaultserver", vaultserverurl);
					}
				}
				secResult = 0;
			}
			catch (Exception e)
			{
				SimpleLogger.Log.WriteLine(null, "Exception updating config values: {0}", e.Message);
				// Rethrowing means an ASMX caller gets a SOAP fault rather than a result code.
				throw;
			}
			return secResult;
		}


		/// <summary>
		/// Stores the credentials and server URL in the config under the application's physical
		/// root, returning 0 or the check's nonzero code.
		/// </summary>
		[WebMethod]
		public int UpdateConfigSettings(Guid guidSecurityToken, string login, string password, string vaultserverurl)
		{
			string szMethodName = "VaultShadowFolderService::UpdateConfigSettings()";

			//******************************************************//
			//ALWAYS use this security check with every web method! //
			int secResult = base.DoSecurityTokenCheck(guidSecurityToken, szMethodName);
			if (secResult != 0)
				return secResult;
			//******************************************************//
			
			secResult = UpdateConfigValues(this.Server.MapPath(Context.Request.ApplicationPath), login, password, vaultserverurl);

			return secResult;
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Takes the config root from the first association's WebPath, so every entry in the list
		/// is written to that one file. Null or empty lists do nothing.
		/// </summary>
		public static void UpdateWorkingFolderAssociations(int repID, ArrayList associations)
		{
			if (associations != null && associations.Count > 0)
			{
				
				UpdateWorkingFolderAssociations(((ShadowFolderAssociation)associations[0]).WebPath, repID, associations);
			}
		}


		/// <summary>
		/// Upserts each association as an sfa element under the rep element for repID, creating the
		/// WorkingFolderAssociations section and the rep element when missing, then saves once. sfa
		/// elements not in the list are left untouched, so entries are only ever removed by
		/// DeleteWorkingFolderAssociation.
		/// </summary>
		public static void UpdateWorkingFolderAssociations(string strServerWebPath, int repID, ArrayList associations) 
		{
			if (associations != null && associations.Count > 0) 
			{
				XmlElement workingFolderAssociationsNode = null;
				XmlElement repNode = null;

				string strWorkingFolderFile = WebConfigurator.GetWebConfigFullPath(strServerWebPath);
				XmlDocument xDoc = WebConfigurator.GetWebConfigXDoc(strWorkingFolderFile);
			
				if (xDoc != null)
				{
					workingFolderAssociationsNode = (XmlElement)(WebConfigurator.GetWorkingFolderAssociationsNode(xDoc));

					//The first time through - our special section doesn't exist in websettings.xml
					//Create a new one
					if (workingFolderAssociationsNode == null) 
					{
						XmlNode configurationNode = WebConfigurator.GetConfigurationNode(xDoc);
						if (configurationNode != null) 
						{
							workingFolderAssociationsNode = xDoc.CreateElement("WorkingFolderAssociations");
							configurationNode.AppendChild(workingFolderAssociationsNode);
						}
					}

					// Uses the same document-wide XPath as the reader, so reads and writes resolve
					// to the same rep element.
					repNode = 
						(XmlElement)(xDoc.SelectSingleNode(string.Format("descendant::{0}[attribute::{1}=\"{2}\"]",
						"rep", "repid", repID)));

					//Repository is not listed in the ws.xml.
					if (repNode == null) 
					{
						repNode = xDoc.CreateElement("rep");
						repNode.SetAttribute("repid", repID.ToString());
						workingFolderAssociationsNode.AppendChild(repNode);
					}

					//******Add SFA to ws.xml**********
					ShadowFolderAssociation sfa = null;
					XmlElement experimentalNode = null;

					for (int i=0,iMax=associations.Count; i<iMax;++i)
					{
						sfa = (ShadowFolderAssociation)associations[i];
						// Matching is by assoc_key, so changing the repository or local path
						// yields a new key and a new sfa element, while the old element stays.
						experimentalNode = 
							(XmlElement)(repNode.SelectSingleNode(string.Format("descendant::{0}[attribute::{1}=\"{2}\"]",
							"sfa", "assoc_key", sfa.XmlKey)));

						if (experimentalNode == null) 
						{
							experimentalNode = xDoc.CreateElement("sfa");
							experimentalNode.SetAttribute("assoc_key", sfa.XmlKey);
							repNode.AppendChild(experimentalNode);
						}
				
						experimentalNode.SetAttribute("reppath", sfa.RepositoryPath);
						experimentalNode.SetAttribute("localpath", sfa.LocalPath);
						experimentalNode.SetAttribute("readonly", sfa.ReadOnly.ToString());
						experimentalNode.SetAttribute("repid", sfa.RepID.ToString());
						experimentalNode.SetAttribute("synchepository", sfa.SynchRepository.ToString());
						experimentalNode.SetAttribute("filedateoption", sfa.FileDateOption.ToString());
						experimentalNode.SetAttribute("initialget", sfa.InitialGet.ToString());
						// Records which config root the entry was written to; the overload that
						// takes only repID reads it back to locate the file.
						experimentalNode.SetAttribute("webpath", strServerWebPath);
					}
					xDoc.Save(strWorkingFolderFile);
				}
			}
		}

		/// <summary>
		/// Array wrapper over the static reader; unlike the GetShadowFolderAssociations web method,
		/// it leaves the output null when nothing is stored.
		/// </summary>
		protected void GetWorkingFolderAssociations(string strServerWebPath, int repID, out ShadowFolderAssociation[] associations) 
		{
			ArrayList list = null;
			associations = null;
			VaultShadowFolderService.GetWorkingFolderAssociations(strServerWebPath, repID, out list);
			if (list != null)
			{
				associations = (ShadowFolderAssociation[])(list.ToArray(typeof(ShadowFolderAssociation)));
			}
		}

		/// <summary>
		/// Removes the sfa element whose assoc_key equals the given association's XmlKey, saving
		/// only when an element was removed. The key is recomputed from the passed object, so its
		/// repID and paths must match the stored ones. An object built with the parameterless
		/// constructor lowercases with the current culture instead of en-US.
		/// </summary>
		protected void DeleteWorkingFolderAssociation(string strServerWebPath, int repID, ShadowFolderAssociation sfa) {
			string strWorkingFolderFile = WebConfigurator.GetWebConfigFullPath(strServerWebPath);
			XmlDocument xDoc = WebConfigurator.GetWebConfigXDoc(strWorkingFolderFile);
			XmlElement repNode = null;
			
			if (xDoc != null) {
				repNode = (XmlElement)(xDoc.SelectSingleNode(string.Format("descendant::{0}[attribute::{1}=\"{2}\"]", "rep", "repid", repID)));

				if (repNode != null) {
					XmlNode experimentalNode = (repNode.SelectSingleNode(string.Format("descendant::{0}[attribute::{1}=\"{2}\"]", "sfa", "assoc_key", 
						sfa.XmlKey)));

					if (experimentalNode != null) {
						repNode.RemoveChild(experimentalNode);
						xDoc.Save(strWorkingFolderFile);
					}
				}
			}
		}

		/// <summary>
		/// Returns 0 after the check whether or not a matching entry existed.
		/// </summary>
		[WebMethod]
		public int RemoveShadowFolderAssociation(Guid guidSecurityToken, int repID, ShadowFolderAssociation association) {
			string szMethodName = "VaultShadowFolderService::RemoveShadowFolderAssociation()";

			//******************************************************//
			//ALWAYS use this security check with every web method! //
			int secResult = base.DoSecurityTokenCheck(guidSecurityToken, szMethodName);
			if (secResult != 0)
				return secResult;
			//******************************************************//

			DeleteWorkingFolderAssociation(this.Server.MapPath(Context.Request.ApplicationPath), repID, association);

			return secResult;
		}

		/// <summary>
		/// Returns an empty array rather than null when nothing is stored, so callers always get a
		/// list.
		/// </summary>
		[WebMethod]
		public int GetShadowFolderAssociations(Guid guidSecurityToken, int repID, out ShadowFolderAssociation[] associations) {
			associations = null;

			string szMethodName = "VaultShadowFolderService::GetShadowFolderAssociations()";

			//******************************************************//
			//ALWAYS use this security check with every web method! //
			int secResult = base.DoSecurityTokenCheck(guidSecurityToken, szMethodName);
			if (secResult != 0)
				return secResult;
			//******************************************************//

			ArrayList list = null;
			VaultShadowFolderService.GetWorkingFolderAssociations(this.Server.MapPath(Context.Request.ApplicationPath), repID, out list);
			if (list != null)
			{
				associations = (ShadowFolderAssociation[])(list.ToArray(typeof(ShadowFolderAssociation)));
			}
			else
			{
				associations = new ShadowFolderAssociation[0];
			}

			return secResult;
		}

		/// <summary>
		/// Returns an empty string when the token check fails, otherwise the stored login, which is
		/// null if the setting is absent.
		/// </summary>
		[WebMethod]
		public string GetShadowFolderLogin(Guid guidSecurityToken) {
			string user = string.Empty;

			string szMethodName = "VaultShadowFolderService::GetShadowFolderLogin()";

			//******************************************************//
			//ALWAYS use this security check with every web method! //
			int secResult = base.DoSecurityTokenCheck(guidSecurityToken, szMethodName);
			if (secResult != 0)
				return user;
			//******************************************************//

			user = ConfigurationSettings.AppSettings["shadowfolder_login"];
			return user;
		}

		/// <summary>
		/// Saves one association, filling a missing WebPath with the application's physical root
		/// first, so the stored webpath attribute and the file written always agree.
		/// </summary>
		[WebMethod]
		public int UpdateWorkingFolderAssociations(Guid guidSecurityToken, ShadowFolderAssociation sfa) {
			string szMethodName = "VaultShadowFolderService::UpdateWorkingFolderAssociations()";

			//******************************************************//
			//ALWAYS use this security check with every web method! //
			int secResult = base.DoSecurityTokenCheck(guidSecurityToken, szMethodName);
			if (secResult != 0)
				return secResult;
			//******************************************************//

			if (sfa.WebPath == null || sfa.WebPath == string.Empty)
			{
				sfa.WebPath = this.Server.MapPath(Context.Request.ApplicationPath);
			}

			ArrayList associations = new ArrayList();
			associations.Add(sfa);
			UpdateWorkingFolderAssociations(sfa.WebPath, sfa.RepID, associations);

			return secResult;
		}

		/// <summary>
		/// Returns true only when a login with the stored settings succeeds, and logs out straight
		/// away. Missing settings or a missing cache path throw instead of returning false.
		/// </summary>
		[WebMethod]
		public bool TestServerConnection(Guid guidSecurityToken) {
			bool connected = false;

			string szMethodName = "VaultShadowFolderService::TestServerConnection()";

			//******************************************************//
			//ALWAYS use this security check with every web method! //
			int secResult = base.DoSecurityTokenCheck(guidSecurityToken, szMethodName);
			if (secResult != 0)
				return connected;
			//******************************************************//

			NameValueCollection settings = System.Configuration.ConfigurationManager.AppSettings;
			string vaultServer = settings["shadowfolder_vaultserver"];
			string login = settings["shadowfolder_login"];
			string encryptedPassword = settings["shadowfolder_password"];

			// Only absent keys throw here; empty values pass on to the login attempt.
			if (vaultServer == null || login == null || encryptedPassword == null)
			{
				throw new Exception(string.Format("The authentication credentials or {0} server parameters were not found in the web.config file. {0} Shadow Folder Service failed to login to the {0} Server", Brander.ProductName));
			}

			ClientInstance client = new ClientInstance();
			string cachePath = VaultShadowFolderRepository.CachePath;
			if (cachePath == null)
			{
				throw new Exception("VaultShadowFolderServiceError** The Shadow Folder Service has a configuration error. A valid Cache Path was not specified, and the Shadow Folder Service was unable to create the cache in the default location. Please specify a valid \"shadowfolder_cachepath\" in the appSettings of the Shadow Folder Service's web.config file. **");
			}

			client.InitFromShadowFolders((VaultConnection.AccessLevelType)2, cachePath);

			try
			{
				// An empty or wrong stored login answers false, so the admin page asks for it.
				string password = new VaultCrypto(Brander.RegistryLocalMachineSoftwareCompanyServerKey, "<ENCRYPTION_KEY>", "<ENCRYPTION_SALT>").Decrypt(encryptedPassword);
				client.Connection.Login(vaultServer, login, password);
			}
			catch (Exception e)
			{
				SimpleLogger.Log.WriteLine(null, e);
				return connected;
			}
			// Logs out only after a successful connection, so the test leaves no session open.
			if (client.Connection.Connected)
			{
				client.Connection.Logout();
				connected = true;
			}

			return connected;
		}

		/// <summary>
		/// Queues committed transactions on the shared manager. Returns 0 for queued transactions
		/// and for ignored event types, 1 when the check passes but the manager is missing or
		/// queueing throws, and otherwise the check's nonzero code.
		/// </summary>
		protected override int OnPluginTriggerEvent(HttpRequest request, Guid guidSecurityToken, VaultLib.VaultTriggerEvent vte) {
			int retVal = 1;

			string methodName = "VaultShadowFolderService::OnPluginTriggerEvent()";

			//******************************************************//
			//ALWAYS use this security check with every web method! //
			retVal = base.DoSecurityTokenCheck(guidSecurityToken, methodName, request);
			if (retVal == 0) {
				// Reset to 1 so that any path that doesn't reach the queueing step reports
				// failure.
				retVal = 1;
				//******************************************************//

				// Add the transaction.  Only care about committed transactions.
				// 8 is BeginTxStatus.Committed.

				if (vte.Type == (uint)WebServiceCommands.BeginTxStatus.Committed) {
					try {
						// If a committed event is not a VaultTriggerEventEndTx, this cast throws
						// and the catch below returns 1.
						VaultTriggerEventEndTx trans = (VaultTriggerEventEndTx)vte;
						// The identity of the current request thread is handed to the manager
						// along with the transaction.
						WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();
						if (SimpleLogger.Log.IsClassEnabled("shadowfolderdebug")) {
							SimpleLogger.Log.WriteLine("shadowfolderdebug", "Shadow folder OnPluginTriggerEvent called.  Identity: "
								+ currentIdentity.Name
								+ " SG Directory: " + Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
						}

						// The manager is shared through application state; nothing here creates
						// it, so a missing entry is only logged.
						VaultShadowFolderManager mgr = (VaultShadowFolderManager)this.Application["ShadowFolderManager"];
						if (mgr != null) {
							// get the physical application path
							string strServerWebPath = this.Server.MapPath(Context.Request.ApplicationPath);

							mgr.PushTransaction(strServerWebPath, trans.RepID, trans.TxID, currentIdentity);

							retVal = 0;
						} else {
							SimpleLogger.Log.WriteLine("shadowfolderdebug", "Shadow Folder OnPluginTriggerEvent was called, but VaultShadowFolderManager was not created.");						
						}
					} catch (Exception e) {
						SimpleLogger.Log.WriteLine(null, "Exception in VaultShadowFolderService::OnPluginTriggerEvent()", e);
						retVal = 1;
					}
				} else {
					retVal = 0;
				}
			}

			return retVal;
		}
	}

	/// <summary>
	/// Carries association data over SOAP and mirrors it into sfa elements; the association is
	/// identified by XmlKey, which is built from repID, repository path and local path.
	/// </summary>
	[Serializable]
	public class ShadowFolderAssociation {
		string _repPath;
		string _localPath;
		string _webPath;
		int _fileDateOption;
		bool _readOnly;
		bool _initialGet;
		/// <summary>
		/// Defaults to true, so a stored entry lacking the synchepository attribute still reads as
		/// synchronizing.
		/// </summary>
		bool _synchRepository = true;
		int _repID;
		CultureInfo _ci;
			
		/// <summary>
		/// XML deserialization uses this constructor and sets only public properties, so such
		/// instances have no culture and XmlKey falls back to the current culture.
		/// </summary>
		public ShadowFolderAssociation()	//Needed for serialization
		{
		}

		public ShadowFolderAssociation(CultureInfo ci)
		{
			_ci = ci;
		}

		public string RepositoryPath {
			get { return _repPath; }
			set { _repPath = value; }
		}

		public string LocalPath {
			get { return _localPath; }
			set { _localPath = value; }
		}

		public bool ReadOnly 
		{
			get { return _readOnly; }
			set { _readOnly = value; }
		}

		public int RepID 
		{
			get { return _repID; }
			set { _repID = value; }
		}


		public bool SynchRepository 
		{
			get { return _synchRepository; }
			set { _synchRepository = value; }
		}

		public int FileDateOption
		{
			get { return _fileDateOption; }
			set { _fileDateOption = value; }
		}

		public bool InitialGet
		{
			get { return _initialGet; }
			set { _initialGet = value; }
		}

		public string WebPath
		{
			get { return _webPath; }
			set { _webPath = value; }
		}

		/// <summary>
		/// Kept out of XML serialization because it is derived; it is stored separately as the
		/// assoc_key attribute.
		/// </summary>
		[XmlIgnore]
		public string XmlKey
		{
			// Null unless both paths are set; otherwise repID:repPath-localPath in lowercase, so
			// repID 2, $/Web and D:\Site give 2:$/web-d:\site.
			get
			{
				string retVal = null;

				if (null != _repPath && null != _localPath)
				{
					if (null != _ci)
						retVal = string.Format("{0}:{1}-{2}", _repID, _repPath, _localPath).ToLower(_ci);
					else
						retVal = string.Format("{0}:{1}-{2}", _repID, _repPath, _localPath).ToLower();
				}

				return retVal;
			}
		}
	}
}
