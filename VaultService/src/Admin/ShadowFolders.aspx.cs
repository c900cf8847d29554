using System;
using System.Web.UI.WebControls;
using System.Web.Services.Protocols;

using VaultLib;
using VaultServiceBase;
using VaultWebLib;
using VaultServiceAPILib;

namespace VaultService.Admin
{
	/// <summary>
	/// Admin page for linking repository folders to shadow directories, which first checks that the
	/// shadow folder service can be reached and authenticated.
	/// </summary>
	public class ShadowFolders : VaultPage
	{
		protected MultiView MultiViewShadowFolders;
		protected View ViewShadowFolders;
		protected CustomCaption cc1;
		protected GridView GridViewShadowFolders;
		protected CustomCaption cc2;
		protected TextBox TextBoxRepositoryPath;
		protected TextBox TextBoxShadowDirectory;
		protected DropDownList DropDownListReadonlyOption;
		protected DropDownList DropDownListSynchronizationOption;
		protected DropDownList DropDownListFileDatesOption;
		protected Button ButtonAdd;
		protected View ViewShadowFolderServiceNotFound;
		protected TextBox TextBoxShadowFolderServiceUrl;
		protected Button ButtonTryAgain;
		protected View ViewShadowFolderConnection;
		protected TextBox TextBoxServerUrl;
		protected TextBox TextBoxUsername;
		protected TextBox TextBoxPassword;
		protected Button ButtonSubmit;
		protected View ViewShadowFolderServiceException;
		protected Label LabelShadowFolderServiceExcption;
		protected ObjectDataSource ObjectDataSourceShadowFolders;

		private enum ConnectionState
		{
			Success,
			ShadowFolderServiceNotFound,
			ShadowFolderServiceCouldNotAuthenticate
		}

        /// <summary>
        /// The URL lives in a text box, so a value set here persists across postbacks through the
        /// control's own state.
        /// </summary>
        private string ShadowFolderServiceUrl
		{
			get { return TextBoxShadowFolderServiceUrl.Text;  }
			set { TextBoxShadowFolderServiceUrl.Text = value; }
		}

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // RepID comes from the query string, as the redirect after submitting credentials
            // shows.
            Title = "Shadow Folders - " + Helpers.RepName(RepID);

            AdminMaster admin = Page.Master as AdminMaster;
            admin.InnerPageTitle = Title;
        }

		protected void Page_Load(Object sender, EventArgs e)
		{
            Helpers.RequireRepositoryAdmin();

			if (! IsPostBack)
			{
                ShadowFolderServiceUrl = ShadowFolderData.ShadowFolderServiceUrl;

				try
				{
					ConnectionState cs = TestShadowFolderServiceConnection();

					switch (cs)
					{
						case ConnectionState.ShadowFolderServiceNotFound:
							// View indexes: 0 is the folder list, 1 service not found, 2
							// credentials needed, 3 error text from the service.
							MultiViewShadowFolders.ActiveViewIndex = 1;
							break;
						case ConnectionState.ShadowFolderServiceCouldNotAuthenticate:
							MultiViewShadowFolders.ActiveViewIndex = 2;
							// Suggests this server's own service address for the shadow folder
							// service to call back to.
							TextBoxServerUrl.Text = Helpers.ServerUrl() + "VaultService/";
							break;
					}
				}
				catch (Exception err)
				{
					LabelShadowFolderServiceExcption.Text = err.Message;
					MultiViewShadowFolders.ActiveViewIndex = 3;
				}	
			}
		}


		protected void ButtonAdd_Click(Object sender, EventArgs e)
		{
			// Both fields are trimmed so entries made of spaces count as empty.
			string repositoryPath = TextBoxRepositoryPath.Text.Trim();
			string shadowDir = TextBoxShadowDirectory.Text.Trim();

			if (repositoryPath == string.Empty)
			{
				ShowErrorMessage("Please enter a valid repository folder to be shadowed.");
				return;
			}

			if (shadowDir == string.Empty)
			{
				ShowErrorMessage("Please enter the directory where the repsoitory folder is to be shadowed.");
				return;
			}

			// Validate repository path exists

			bool isFolder = false;

			try
			{
				VaultTreeManager treeManager = (VaultTreeManager) ApplicationState.Instance["TreeManager"];

				VaultRepository repository = null;
				treeManager.GetCurrentTree(RepID, out repository);

				VaultFSObjects objs;
				int error;
				
				repository.GetObjectsByPath(repositoryPath, out objs, out error);

				// The path must resolve and its last object must be a folder; a file path is
				// refused.
				isFolder = (objs != null && objs.Count > 0) && (objs[objs.Count -1] is VaultFolder);
			}
			catch {} // so isFolder stays false if we get an exception from GetObjectsByPath

			if (! isFolder)
			{
				ShowErrorMessage("The folder " + repositoryPath + " does not exist in the repository.");
				return;
			}

			// Readonly is true for the first entry in its list, synchronization for the second;
			// the file dates option is passed as its value (SetFileTimeType: 0 current, 1 modification, 2 check-in).
			int result = ShadowFolderData.Insert(repositoryPath, shadowDir,
                                                 DropDownListReadonlyOption.SelectedIndex == 0,
												 DropDownListSynchronizationOption.SelectedIndex == 1,
                                                 int.Parse(DropDownListFileDatesOption.SelectedValue));

			if (result != 0)
			{
				ShowErrorMessage("An error occurred adding the shadow folder: " + Helpers.ShadowFolderError(result));
				return;
			}

			TextBoxRepositoryPath.Text = "";
			TextBoxShadowDirectory.Text = "";
			GridViewShadowFolders.DataBind();
		}

		protected void GridViewShadowFolders_RowDeleted(object sender, EventArgs e)
		{
			ShowFeedbackMessage(FeedbackMessageType.Warning, "Although the Shadow Folder Association has been deleted, you must manually remove the folders and files from disk.");
		}

        protected void ButtonTryAgain_Click(object sender, EventArgs e)
        {
			try
			{
			ConnectionState cs = TestShadowFolderServiceConnection();

			switch (cs)
			{
				case ConnectionState.Success:
					// Only a reachable service URL is saved; on not found the typed URL stays
					// unsaved and the view does not change.
					ShadowFolderData.ShadowFolderServiceUrl = ShadowFolderServiceUrl;

					MultiViewShadowFolders.ActiveViewIndex = 0;
					break;
				case ConnectionState.ShadowFolderServiceCouldNotAuthenticate:
					ShadowFolderData.ShadowFolderServiceUrl = ShadowFolderServiceUrl;

					MultiViewShadowFolders.ActiveViewIndex = 2;
                    TextBoxServerUrl.Text = Helpers.ServerUrl() + "VaultService/";
                    break;
				case ConnectionState.ShadowFolderServiceNotFound:
					break;
			}
			}
			catch (Exception err)
			{
				LabelShadowFolderServiceExcption.Text = err.Message;
				MultiViewShadowFolders.ActiveViewIndex = 3;
			}
        }

		protected void ButtonSubmit_Click(object sender, EventArgs e)
		{
			// Per server someone (anyone, doesn't have to be an admin) supplies the following, and here
			// we send it off to the shadow folder service (assuming that VaultAdmin and VaultShadowFolderService
			// are on the same server, which, by necessity they must be, due to the way crypto is done)

			// - URL of the Vault server (the Vault server could change names).
			// - Vault Service credentials (because the SF service will need to at least check whether the
			//                              caller is an admin).

			// Then the SF service can continue with this information.

			try
			{
				VaultShadowFolderService sfs = new VaultShadowFolderService();
				sfs.Url = ShadowFolderServiceUrl;

				// Failures here are only logged; the redirect below rechecks the connection and
				// shows the right view.
				int error = sfs.UpdateConfigSettings(VaultServiceAPISystem.GetSecurityToken(),
					                                 TextBoxUsername.Text,
					                                 Helpers.ShadowFolderCrypto.Encrypt(TextBoxPassword.Text),
					                                 TextBoxServerUrl.Text);

				if (error != 0)
				{
					VaultLogManager.Instance.LogMessage(VaultLogEntryType.DEBUG,
					                                    "VaultShadowFolderService.UpdateConfigSettings() returned an error: " + error);
				}
			}
			catch (Exception err)
			{
				VaultLogManager.Instance.LogException(err);
			}
    
			// Rather than verify this directly here (because it could take a while), we'll do a redirect to let the page
			// reverify it itself - reasonable because so far the user hasn't changed the SFS url, and we're merely
			// reverifying a username/password
			Response.Redirect("ShadowFolders.aspx?repid=" + RepID, true);
		}

		private ConnectionState TestShadowFolderServiceConnection()
		{
			ConnectionState cs = TestShadowFolderServiceConnection(ShadowFolderServiceUrl);

			// If we end up with not found, we should also check what happens with an overridden default location (of http://localhost/VaultShadowFolder/VaultShadowFolder.asmx)
			const string DEFAULT_SHADOW_FOLDER_SERVICE_URL = @"http://localhost/VaultShadowFolder/VaultShadowFolder.asmx";

			// A missing service at the saved URL is retried at the local default, unless that
			// default is what already failed.
			if (cs == ConnectionState.ShadowFolderServiceNotFound && ShadowFolderServiceUrl != DEFAULT_SHADOW_FOLDER_SERVICE_URL)
			{
				ConnectionState csTemp = TestShadowFolderServiceConnection(DEFAULT_SHADOW_FOLDER_SERVICE_URL);

				if (csTemp != ConnectionState.ShadowFolderServiceNotFound)
				{
					// Update the shadow folder URL to use the default localhost path if it is detected
					try
					{
						// If saving the default fails, the original not-found result is returned
						// and the text box keeps its old URL.
						ShadowFolderData.ShadowFolderServiceUrl = DEFAULT_SHADOW_FOLDER_SERVICE_URL;
					}
					catch (Exception err)
					{
						VaultLogManager.Instance.LogException(err);

						return cs;	
					}
						
					ShadowFolderServiceUrl = DEFAULT_SHADOW_FOLDER_SERVICE_URL;

					cs = csTemp;
				}
			}

			return cs;
		}


		/// <summary>
		/// Unreachable services are reported as not found, but a SOAP fault is rethrown to the
		/// caller, which shows view 3.
		/// </summary>
		private static ConnectionState TestShadowFolderServiceConnection(string shadowFolderServiceUrl)
		{
			// Where is the ShadowFolderService? Unless otherwise set by the user, it
			// is assumed to be on the local web server, at localhost/VaultShadowFolder.

			try
			{
				VaultShadowFolderService sfs = new VaultShadowFolderService();
				sfs.Url = shadowFolderServiceUrl;

				if (sfs.TestServerConnection(VaultServiceAPISystem.GetSecurityToken()))
                {
					return ConnectionState.Success;
                }
				else
                {
					return ConnectionState.ShadowFolderServiceCouldNotAuthenticate;
                }
			}
			catch (SoapException sex)
			{
				// Sniffs for our custom VaultShadowFolderServiceError message
			
				int i = sex.Message.IndexOf("VaultShadowFolderServiceError** ");
			
				if (i >= 0)
				{
					// The message is taken from between the marker and the next " **"; without a
					// closing marker the raw fault is rethrown.
					i += "VaultShadowFolderServiceError** ".Length;
				
					int i2 = sex.Message.IndexOf(" **", i);
				
					if (i2 > 0)
						throw new Exception(sex.Message.Substring(i, i2-i));
				}
			
				throw;
			}
			catch (Exception err)
			{
				VaultLogManager.Instance.LogException(err);

				return ConnectionState.ShadowFolderServiceNotFound;
			}
		}
	}
}
