/*
 * Reads and changes shadow folder associations for the requested repository through the
 * VaultShadowFolderService web service. Each call resolves the service URL through
 * ShadowFolderServiceUrl, which reads the plugin registrations and, when none is found, registers
 * the default URL. The speed option is stored inverted, as SynchRepository. The file date option
 * is kept as an int and shown as text, so the getter and the switch in Update must use the same
 * three strings. After Insert and Update, an end-of-transaction trigger event is sent for the
 * repository. Select returns an empty list on error, Delete logs and swallows errors, Update logs
 * and rethrows, and Insert returns the status code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VaultPluginLib;
using VaultServiceAPILib;
using VaultServiceBase;
using VaultShadowFolder;

namespace VaultWebLib
{
	public class ShadowFolderData
	{
		/// <summary>
		/// Used when no shadow folder plugin is registered; the getter of ShadowFolderServiceUrl
		/// also registers this URL.
		/// </summary>
		public const string DEFAULT_SHADOW_FOLDER_SERVICE_URL = @"http://localhost/VaultShadowFolder/VaultShadowFolder.asmx";

		#region data

		private string _repositoryPath;
		private string _shadowDirectory;
		private bool _readonly;
		private bool _speedOptimized;
		private int _fileDateOption;

		#endregion

		#region properties

		public string RepositoryPath
		{
			get
			{
				return _repositoryPath;
			}
		}

		public string ShadowDirectory
		{
			get
			{
				return _shadowDirectory;
			}
		}

		public bool Readonly
		{
			get
			{
				return _readonly;
			}
		}

		public bool SpeedOptimized
		{
			get
			{
				return _speedOptimized;
			}
		}

		public string FileDateOption
		{
			get
			{
				// The strings must match those in Update's switch; any other stored value is shown
				// as "Unknown Option".
				switch (_fileDateOption)
				{
					case (int)VaultShadowFolderService.FileDateOption.CurrentTime:
						return "Current Time";
					case (int)VaultShadowFolderService.FileDateOption.ModificationTime:
						return "Modification Time";
					case (int)VaultShadowFolderService.FileDateOption.CheckInTime:
						return "Check-In Time";
					default:
						return "Unknown Option";
				}
			}
		}

		#endregion

		#region lifetime

		class Comparer : IComparer
		{
			int IComparer.Compare(object x, object y)
			{
				ShadowFolderData lhs = (ShadowFolderData) x;
				ShadowFolderData rhs = (ShadowFolderData) y;

				// Culture-sensitive ordering by repository path, then by shadow directory for
				// equal paths.
				int cmp = string.Compare(lhs._repositoryPath, rhs._repositoryPath);
				if(cmp != 0)
					return cmp;

				return string.Compare(lhs._shadowDirectory, rhs._shadowDirectory);
			}
		}

		private ShadowFolderData(string repositoryPath, string shadowDirectory, bool readonly_, bool speedOptimized, int fileDateOption)
		{
			_repositoryPath = repositoryPath;
			_shadowDirectory = shadowDirectory;
			_readonly = readonly_;
			_speedOptimized = speedOptimized;
			_fileDateOption = fileDateOption;
		}

		/// <summary>
		/// Delete is an instance method that reads no instance state, so an empty object made here
		/// is enough to call it.
		/// </summary>
		public ShadowFolderData()
		{
		}

		#endregion

		public static object Select()
		{
			try
			{
				ArrayList l = new ArrayList();
				VaultShadowFolderService s = new VaultShadowFolderService();
				// Reading the property queries the plugin list each time, and it may register the
				// default URL.
				s.Url = ShadowFolderServiceUrl;

				ShadowFolderAssociation[] sfa;
				int ret = s.GetShadowFolderAssociations(VaultServiceAPISystem.GetSecurityToken(), Helpers.RequestedRepID(), out sfa);
				if(ret != 0)
					throw new Exception("An error occurred getting shadow folder associations: " + Helpers.ShadowFolderError(ret));

				foreach(ShadowFolderAssociation sfa1 in sfa)
					l.Add(new ShadowFolderData(sfa1.RepositoryPath, sfa1.LocalPath, sfa1.ReadOnly, !sfa1.SynchRepository, sfa1.FileDateOption));

				l.Sort(new Comparer());
				return l;
			}
			catch(Exception e)
			{
				VaultLogManager.Instance.LogException(e);
				return new ArrayList();
			}
		}

		public void Delete(string RepositoryPath, string ShadowDirectory)
		{
			try
			{
				VaultShadowFolderService s = new VaultShadowFolderService();
				s.Url = ShadowFolderServiceUrl;

				ShadowFolderAssociation sfa = new ShadowFolderAssociation();
				
				sfa.RepID = Helpers.RequestedRepID();
				sfa.RepositoryPath = RepositoryPath;
				sfa.LocalPath = ShadowDirectory;

				// The repository ID goes both in the association and as a separate argument.
				int ret = s.RemoveShadowFolderAssociation(VaultServiceAPISystem.GetSecurityToken(), Helpers.RequestedRepID(), sfa);
				if (ret != 0)
					throw new Exception("An error occurred removing shadow folder association: " + Helpers.ShadowFolderError(ret));
			}
			catch(Exception e)
			{
				VaultLogManager.Instance.LogException(e);
			}
		}

		public static bool Update(bool Readonly, bool SpeedOptimized, string FileDateOption, string RepositoryPath, string ShadowDirectory)
		{
			try
			{
				VaultShadowFolderService s = new VaultShadowFolderService();
				s.Url = ShadowFolderServiceUrl;

				ShadowFolderAssociation sfa = new ShadowFolderAssociation();
				sfa.RepID = Helpers.RequestedRepID();
				sfa.RepositoryPath = RepositoryPath;
				sfa.LocalPath = ShadowDirectory;
				sfa.ReadOnly = Readonly;
				sfa.SynchRepository = !SpeedOptimized;

				// Turns the grid's text back into the service's int; unmatched text sends -1.
				switch (FileDateOption)
				{
					case "Current Time":
						sfa.FileDateOption = (int)VaultShadowFolderService.FileDateOption.CurrentTime;
						break;
					case "Modification Time":
						sfa.FileDateOption = (int)VaultShadowFolderService.FileDateOption.ModificationTime;
						break;
					case "Check-In Time":
						sfa.FileDateOption = (int)VaultShadowFolderService.FileDateOption.CheckInTime;
						break;
					default:
						sfa.FileDateOption = -1;
						break;
				}
				
				int ret = s.UpdateWorkingFolderAssociations(VaultServiceAPISystem.GetSecurityToken(), sfa);
				if(ret != 0)
					throw new Exception("An error occurred updating shadow folder association: " + Helpers.ShadowFolderError(ret));

				// Reached only when the update returned 0; a failing trigger is logged but does
				// not change the result.
				TriggerShadowFolderUpdate(s);

				return true;
			}
			catch(Exception e)
			{
				VaultLogManager.Instance.LogException(e);
				// The bare throw keeps the original stack trace, so the caller gets the same
				// exception after it has been logged.
				throw;
			}
		}
		
		public static int Insert(string repositoryPath, string shadowDirectory, bool readonly_, bool speedOptimized, int fileDateOption)
		{
			VaultShadowFolderService s = new VaultShadowFolderService();
			s.Url = ShadowFolderServiceUrl;
			// The status is not checked here: the trigger is sent whatever ret is, and ret is
			// returned to the caller.
			int ret = s.AddShadowFolderAssociation(VaultServiceAPISystem.GetSecurityToken(), Helpers.RequestedRepID(),
				repositoryPath, shadowDirectory, readonly_, !speedOptimized, fileDateOption);

			TriggerShadowFolderUpdate(s);

			return ret;
		}

		static void TriggerShadowFolderUpdate(VaultShadowFolderService service)
		{
			int ret = service.PluginTriggerEvent(VaultServiceAPISystem.GetSecurityToken(),
				new VaultLib.VaultTriggerEventEndTx(Helpers.RequestedRepID(), 0, -1));

			// A failed trigger is only logged, so neither Insert nor Update fails because of it.
			if (ret != (int) VaultLib.VaultErrorCodes.ERR_OK)
				VaultLogManager.Instance.LogException(new Exception("VaultShadowFolderService.PluginTriggerEvent failed with status code " + ret));
		}

		public static string ShadowFolderServiceUrl
		{
			get
			{
				List<VaultPluginInfo> l;
				// Only the first entry's URL is used; a null or empty list falls through to the
				// default.
				int ret = VaultAdminServiceAPI.GetPluginsByName("VaultShadowFolder.VaultShadowFolderService", out l);

				if(ret != 0)
					throw new Exception("GetPluginInfo() returned error " + ret + ": " + Helpers.ErrorMessage(ret));

				string url = null;
				if(l != null)
				{
					foreach (VaultPluginInfo vpi in l)
					{
						url = vpi.URL;
						break;
					}
				}

				if(url == null)
				{
					// Assigning the property runs SetShadowFolderServiceUrl, so merely reading the
					// URL can register the default plugin.
					ShadowFolderServiceUrl = DEFAULT_SHADOW_FOLDER_SERVICE_URL;
					url = DEFAULT_SHADOW_FOLDER_SERVICE_URL;
				}

				return url;
			}
			set
			{
				SetShadowFolderServiceUrl(value);
			}
		}

		private static void SetShadowFolderServiceUrl(string url)
		{
			List<VaultPluginInfo> l;
			// Lists plugins for the same mask value 8 that the registration below uses.
			int ret = VaultAdminServiceAPI.GetPluginInfo(8ul, out l);
			if(ret != 0)
				throw new Exception("GetPluginInfo() returned error " + ret + ": " + Helpers.ErrorMessage(ret));

			// note whether ShadowFolderService is already registered with specified URL; unregister all other URLs
			// for ShadowFolderService
			bool alreadyRegistered = false;
			if(l != null)
			{
				foreach (VaultPluginInfo vpi in l)
				{
					// Entries of any other plugin type are ignored.
					if(vpi.Type == "VaultShadowFolder.VaultShadowFolderService")
					{
						if(vpi.URL == url)
							alreadyRegistered = true;
						else
						{
							// A failed unregister is logged and the loop goes on to the next
							// entry.
							ret = VaultAdminServiceAPI.UnregisterPluginNotification(vpi.URL, "VaultShadowFolder.VaultShadowFolderService");
							if(ret != 0)
								VaultLogManager.Instance.LogException(new Exception("UnregisterPluginNotification() returned error code " + ret));
						}
					}
				}
			}

			// Registration happens only when no entry had exactly the requested URL; the
			// comparison is ordinal and case-sensitive.
			if(!alreadyRegistered)
			{
				// register triggers for ShadowFolderService
				ret = VaultAdminServiceAPI.RegisterPluginNotification(url, "VaultShadowFolder.VaultShadowFolderService", new ulong[] { 8ul } );
				if(ret != 0)
					throw new Exception("RegisterPluginNotification() returned error " + ret + ": " + Helpers.ErrorMessage(ret));
			}
		}
	}
}
