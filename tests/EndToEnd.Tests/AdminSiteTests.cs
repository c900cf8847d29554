using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace EndToEnd.Tests
{
	/// <summary>
	/// The admin web site as a browser drives it: the forms login, then postbacks that carry the page's
	/// hidden fields (view state, event validation) back with the changed controls.
	/// </summary>
	public class AdminSiteTests
	{
		readonly CookieContainer _cookies = new CookieContainer();
		string _strBase;

		string Send( string strPage, string strForm )
		{
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create( _strBase + strPage );
			req.CookieContainer = _cookies;
			if ( strForm != null )
			{
				req.Method = "POST";
				req.ContentType = "application/x-www-form-urlencoded";
				byte[] buf = Encoding.UTF8.GetBytes( strForm );
				using ( Stream s = req.GetRequestStream() )
					s.Write( buf, 0, buf.Length );
			}
			using ( HttpWebResponse resp = (HttpWebResponse)req.GetResponse() )
			using ( StreamReader sr = new StreamReader( resp.GetResponseStream() ) )
				return sr.ReadToEnd();
		}

		/// <summary>Posts the page's hidden fields with the given controls (named by the end of their IDs) set.</summary>
		string Post( string strPage, string strBody, params string[] arControlValues )
		{
			StringBuilder sb = new StringBuilder();
			foreach ( Match m in Regex.Matches( strBody, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\"" ) )
				sb.AppendFormat( "{0}={1}&", HttpUtility.UrlEncode( m.Groups[1].Value ), HttpUtility.UrlEncode( HttpUtility.HtmlDecode( m.Groups[2].Value ) ) );
			for ( int i = 0; i < arControlValues.Length; i += 2 )
			{
				string strName = Regex.Match( strBody, "name=\"([^\"]*" + Regex.Escape( arControlValues[i] ) + ")\"" ).Groups[1].Value;
				Assert.False( strName.Length == 0, arControlValues[i] + " is not on " + strPage );
				sb.AppendFormat( "{0}={1}&", HttpUtility.UrlEncode( strName ), HttpUtility.UrlEncode( arControlValues[i + 1] ) );
			}
			return Send( strPage, sb.ToString() );
		}

		/// <summary>The page as a click on the link button whose ID ends with strButton posts it (its name as the event target).</summary>
		static string Click( string strBody, string strButton )
		{
			return strBody.Replace( "id=\"__EVENTTARGET\" value=\"\"", "id=\"__EVENTTARGET\" value=\"" + Regex.Match( strBody, "ctl00\\$[\\w$]*" + strButton ).Value + "\"" );
		}

		static int[] ActiveUsers( string strUsersPage )
		{
			Match m = Regex.Match( strUsersPage, "LabelNumActiveUsers\">(\\d+)<.*LabelNumActiveWebUsers\">(\\d+)<", RegexOptions.Singleline );
			Assert.True( m.Success, strUsersPage );
			return new int[] { int.Parse( m.Groups[1].Value ), int.Parse( m.Groups[2].Value ) };
		}

		/// <summary>Logs in to the admin site of VAULT_E2E_URL as admin.</summary>
		void LogIn()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			_strBase = strURL.TrimEnd( '/' ) + "/";
			Post( "VaultWeb/Login.aspx", Send( "VaultWeb/Login.aspx", null ), "TextBoxLogin", "admin",
				"TextBoxPassword", Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin", "ButtonLogin", "Log In" );
		}

		void AddUser( string strLogin, string strUserType )
		{
			string strPage = Send( "User.aspx?uid=new", null );
			Post( "User.aspx?uid=new", strPage, "TextBoxLogin", strLogin, "TextBoxFullName", strLogin, "TextBoxPassword1", "pw",
				"TextBoxPassword2", "pw", "DropDownListUserType", strUserType, "ButtonSubmit", "Submit" );
		}

		[Fact]
		public void UsersPageCountsActiveFullAndWebOnlyUsersApart()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			_strBase = strURL.TrimEnd( '/' ) + "/";

			string strLogin = Send( "VaultWeb/Login.aspx", null );
			Post( "VaultWeb/Login.aspx", strLogin, "TextBoxLogin", "admin",
				"TextBoxPassword", Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin", "ButtonLogin", "Log In" );
			int[] arBefore = ActiveUsers( Send( "Users.aspx", null ) );

			string strSuffix = DateTime.Now.Ticks.ToString();
			AddUser( "full" + strSuffix, "0" );
			AddUser( "web" + strSuffix, "1" );

			string strUsers = Send( "Users.aspx", null );
			int[] arAfter = ActiveUsers( strUsers );
			Assert.Equal( arBefore[0] + 1, arAfter[0] );
			Assert.Equal( arBefore[1] + 1, arAfter[1] );
			// each login opens that user's form
			Match link = Regex.Match( strUsers, "href=\"([^\"]*)\">web" + strSuffix + "<" );
			Assert.Contains( "value=\"web" + strSuffix + "\"", Send( HttpUtility.HtmlDecode( link.Groups[1].Value ), null ) );
			// both made inactive again on their forms, so that no later test meets more active users than the licences allow
			foreach ( string strType in new string[] { "0", "1" } )
			{
				string strUser = ( strType == "0" ? "full" : "web" ) + strSuffix;
				string strPage = HttpUtility.HtmlDecode( Regex.Match( strUsers, "href=\"([^\"]*)\">" + strUser + "<" ).Groups[1].Value );
				Post( strPage, Send( strPage, null ), "TextBoxLogin", strUser, "TextBoxFullName", strUser, "DropDownListUserType", strType, "DropDownListStatus", "1", "ButtonSubmit", "Submit" );
			}
			Assert.Equal( arBefore, ActiveUsers( Send( "Users.aspx", null ) ) );
		}

		[Fact]
		public void ARepositoryOpensWithItsNameAndSavesAnOptionAsShown()
		{
			LogIn();
			string strName = "page" + DateTime.Now.Ticks;
			string strList = Post( "Repository.aspx?repid=new", Send( "Repository.aspx?repid=new", null ), "TextBoxRepositoryName", strName, "ButtonSave", "Create" );
			string strPage = "Repository.aspx?repid=" + Regex.Match( strList, "repid=(\\d+)&#39;[^>]*><img alt=\"Expand " + strName + "\"" ).Groups[1].Value;

			string strForm = Send( strPage, null );
			Assert.Matches( "<title>\\s*" + strName + "\\s*</title>", strForm );
			Assert.Contains( "value=\"" + strName + "\"", strForm );
			Assert.Contains( "The settings have been saved.", Post( strPage, strForm, "TextBoxRepositoryName", strName, "CheckBoxRequireCheckInComments", "on", "ButtonSave", "Save" ) );
		}

		[Fact]
		public void ADeletedRepositoryLeavesTheTreeOfThePageThatComesBack()
		{
			LogIn();
			string strName = "del" + DateTime.Now.Ticks;
			string strList = Post( "Repository.aspx?repid=new", Send( "Repository.aspx?repid=new", null ), "TextBoxRepositoryName", strName, "ButtonSave", "Create" );
			Assert.Contains( "alt=\"Expand " + strName + "\"", strList );
			// the row's OK in the question "Delete the repository NAME from this server?"
			string strButton = Regex.Match( strList, "repository " + strName + " from.*?name=\"([^\"]*ButtonOK)\"", RegexOptions.Singleline ).Groups[1].Value;
			Assert.DoesNotContain( "alt=\"Expand " + strName + "\"", Post( "Repositories.aspx", strList, strButton, "OK" ) );
		}

		[Fact]
		public void ARenamedRepositoryHasItsNewNameInTheTreeOfThePageThatComesBack()
		{
			LogIn();
			string strName = "ren" + DateTime.Now.Ticks;
			string strList = Post( "Repository.aspx?repid=new", Send( "Repository.aspx?repid=new", null ), "TextBoxRepositoryName", strName, "ButtonSave", "Create" );
			string strPage = "Repository.aspx?repid=" + Regex.Match( strList, "repid=(\\d+)&#39;[^>]*><img alt=\"Expand " + strName + "\"" ).Groups[1].Value;
			Assert.Contains( "alt=\"Expand " + strName + "x\"", Post( strPage, Send( strPage, null ), "TextBoxRepositoryName", strName + "x", "ButtonSave", "Save" ) );
		}

		[Fact]
		public void ObliteratesOkAndCancelHideEachOtherAndCloseTheDialog()
		{
			LogIn();
			// a repository of its own (a fresh database has none)
			string strName = "obl" + DateTime.Now.Ticks;
			string strList = Post( "Repository.aspx?repid=new", Send( "Repository.aspx?repid=new", null ), "TextBoxRepositoryName", strName, "ButtonSave", "Create" );
			string strURLPage = "Obliterate.aspx?repid=" + Regex.Match( strList, "repid=(\\d+)&#39;[^>]*><img alt=\"Expand " + strName + "\"" ).Groups[1].Value;
			string strPage = Send( strURLPage, null );
			MatchCollection gets = Regex.Matches( strPage, "onclick=\"\\$get\\(&#39;([^&]*)&#39;\\)" );
			Assert.Equal( 2, gets.Count );
			foreach ( Match m in gets )
				Assert.Contains( "id=\"" + m.Groups[1].Value + "\"", strPage );
			// Cancel, pressed in the open dialog, brings the page back with the dialog closed
			Assert.Contains( "PanelConfirmDelete\" style=\"display:none\"", Post( strURLPage, strPage, "ModalPopupExtender_ClientState", "true", "ButtonCancel", "Cancel" ) );
		}

		[Fact]
		public void AGroupGivenRightsShowsAtOnceInItsMembersRights()
		{
			LogIn();
			string strName = "grp" + DateTime.Now.Ticks;
			string strList = Post( "Repository.aspx?repid=new", Send( "Repository.aspx?repid=new", null ), "TextBoxRepositoryName", strName, "ButtonSave", "Create" );
			string strRepID = Regex.Match( strList, "repid=(\\d+)&#39;[^>]*><img alt=\"Expand " + strName + "\"" ).Groups[1].Value;
			string strPage = Send( "Repository.aspx?repid=" + strRepID, null );
			Post( "Repository.aspx?repid=" + strRepID, strPage, "TextBoxRepositoryName", strName, "CheckBoxEnableFolderSecurity", "on", "ButtonSave", "Save" );
			// a group with the admin and a new (inactive) user in it
			Post( "User.aspx?uid=new", Send( "User.aspx?uid=new", null ), "TextBoxLogin", strName, "TextBoxFullName", strName, "TextBoxPassword1", "pw",
				"TextBoxPassword2", "pw", "DropDownListStatus", "1", "ButtonSubmit", "Submit" );
			strPage = Send( "Group.aspx?gid=new", null );
			strPage = Post( "Group.aspx?gid=new", strPage, "TextBoxName", strName, "ListBoxUsersNotInGroup", "1",
				"ListBoxUsersNotInGroup", Regex.Match( strPage, "value=\"(\\d+)\">" + strName + "<" ).Groups[1].Value, "ButtonArrowRight", ">" );
			string strGroupID = Regex.Match( Post( "Group.aspx?gid=new", strPage, "TextBoxName", strName, "ButtonSubmit", "Submit" ), "gid=(\\d+)&amp;[^>]*>" + strName + "<" ).Groups[1].Value;

			// the page that sets the rights shows them in the rows that get them at once (the boxes posted as a browser posts them)
			strPage = "RepositoryAccess.aspx?repid=" + strRepID;
			string strForm = Post( strPage, Click( Send( strPage, null ), "ButtonEditDefaultAccess" ) );
			Assert.Contains( strName + "</td><td>No Access</td><td>Repository default", Post( strPage, Click( strForm, "ButtonSaveDefaultAccess" ),
				"DropDownListDefaultAccess", "No Access" ) );
			Assert.Contains( strName + "</td><td>Access</td><td>" + strName + " group", Post( strPage, Send( strPage, null ), "DropDownListGroups", strGroupID,
				"DropDownListNewGroupAssignmentRights", "Access", "ButtonInsert", "Add" ) );
			strPage = "FolderSecurity.aspx?repid=" + strRepID;
			Assert.Contains( "RC</td><td>" + strName + " group", Post( strPage, Send( strPage, null ), "DropDownListGroups", strGroupID, "DropDownListRights", "RC",
				"HideInactiveUsersCheckbox0", "on", "CheckBoxHideUsersWithoutRepAccess", "on", "ButtonInsert", "Add" ) );
		}

		[Fact]
		public void TheRepositoryAccessPageListsTheAdminAsAGlobalAdminWhateverTheDefault()
		{
			LogIn();
			string strName = "ga" + DateTime.Now.Ticks;
			string strList = Post( "Repository.aspx?repid=new", Send( "Repository.aspx?repid=new", null ), "TextBoxRepositoryName", strName, "ButtonSave", "Create" );
			string strPage = "RepositoryAccess.aspx?repid=" + Regex.Match( strList, "repid=(\\d+)&#39;[^>]*><img alt=\"Expand " + strName + "\"" ).Groups[1].Value;
			// with the new repository's default (Access) and with No Access: Full Admin from "Global admin", with no Edit or Remove
			string strAdminRow = "<td>admin</td><td>Full Admin</td><td>Global admin</td><td>\\s*</td>";
			Assert.Matches( strAdminRow, Send( strPage, null ) );
			Assert.Matches( strAdminRow, Post( strPage, Click( Post( strPage, Click( Send( strPage, null ), "ButtonEditDefaultAccess" ) ), "ButtonSaveDefaultAccess" ),
				"DropDownListDefaultAccess", "No Access" ) );
		}

		[Fact]
		public void ARepositorysGroupNamesItsRepositoryAsOwner()
		{
			LogIn();
			string strName = "owner" + DateTime.Now.Ticks;
			string strList = Post( "Repository.aspx?repid=new", Send( "Repository.aspx?repid=new", null ), "TextBoxRepositoryName", strName, "ButtonSave", "Create" );
			string strRepID = Regex.Match( strList, "repid=(\\d+)&#39;[^>]*><img alt=\"Expand " + strName + "\"" ).Groups[1].Value;
			// a group made on the repository's groups page
			string strPage = "Group.aspx?gid=new&repid=" + strRepID;
			string strGroupID = Regex.Match( Post( strPage, Send( strPage, null ), "TextBoxName", strName + "g", "ButtonSubmit", "Save" ),
				"gid=(\\d+)&amp;[^>]*>" + strName + "g<" ).Groups[1].Value;
			Assert.Contains( "LabelOwner\">" + strName + "<", Send( "Group.aspx?gid=" + strGroupID + "&repid=" + strRepID, null ) );
			Assert.Contains( "LabelOwner\">admin<", Send( "Group.aspx?gid=1", null ) );
			// and one made on a work item project's groups page its project (not the user whose id is the project's)
			strPage = "Group.aspx?gid=new&pid=1";
			strGroupID = Regex.Match( Post( strPage, Send( strPage, null ), "TextBoxName", strName + "p", "ButtonSubmit", "Save" ),
				"gid=(\\d+)&amp;[^>]*>" + strName + "p<" ).Groups[1].Value;
			Assert.Contains( "LabelOwner\">Default Project<", Send( "Group.aspx?gid=" + strGroupID + "&pid=1", null ) );
			// the project's page shows its description as stored, without indentation tabs (which each save added)
			Assert.DoesNotMatch( "TextBoxDescription\"[^>]*>\\s*\\t", Send( "Project.aspx?pid=1", null ) );
		}

		[Fact]
		public void SavingARepositorysGroupFromEitherListKeepsItsAccessThereAndTheListsNameEachOwner()
		{
			LogIn();
			string strName = "keep" + DateTime.Now.Ticks;
			string strList = Post( "Repository.aspx?repid=new", Send( "Repository.aspx?repid=new", null ), "TextBoxRepositoryName", strName, "ButtonSave", "Create" );
			string strRepID = Regex.Match( strList, "repid=(\\d+)&#39;[^>]*><img alt=\"Expand " + strName + "\"" ).Groups[1].Value;
			string strPage = "Group.aspx?gid=new&repid=" + strRepID;
			string strGroupID = Regex.Match( Post( strPage, Send( strPage, null ), "TextBoxName", strName, "ButtonSubmit", "Save" ),
				"gid=(\\d+)&amp;[^>]*>" + strName + "<" ).Groups[1].Value;
			// saved unchanged from the list of every group and from the repository's: each list that comes back names the Admin group's owner
			foreach ( string strGroupPage in new string[] { "Group.aspx?gid=" + strGroupID, "Group.aspx?gid=" + strGroupID + "&repid=" + strRepID } )
				Assert.Contains( ">Admin</a></td><td>admin</td>", Post( strGroupPage, Send( strGroupPage, null ), "TextBoxName", strName, "ButtonSubmit", "Save" ) );
			// the group still has no access on its repository
			Assert.Contains( "No groups are assigned.", Send( "RepositoryAccess.aspx?repid=" + strRepID, null ) );
			// and a project's group is named with its project
			strPage = "Group.aspx?gid=new&pid=1";
			Assert.Contains( ">" + strName + "p</a></td><td>Default Project</td>", Post( strPage, Send( strPage, null ), "TextBoxName", strName + "p", "ButtonSubmit", "Save" ) );
		}

		[Fact]
		public void TheGroupPickersNameTheAdminGroupByItsOwnNameAndAProjectsGroupWithItsProject()
		{
			LogIn();
			string strName = "pick" + DateTime.Now.Ticks;
			string strPage = "Group.aspx?gid=new&pid=1";
			Post( strPage, Send( strPage, null ), "TextBoxName", strName, "ButtonSubmit", "Save" );
			// the Users page's group filter and the admin's Groups boxes
			foreach ( string strPicker in new string[] { Send( "Users.aspx", null ), Send( "User.aspx?uid=1", null ) } )
			{
				Assert.Contains( ">Admin</option>", strPicker );
				Assert.Contains( ">Default Project\\" + strName + "</option>", strPicker );
			}
		}

		[Fact]
		public void VaultWebsTreeLeavesOutTheFoldersTheUserMayNotRead()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			_strBase = strURL.TrimEnd( '/' ) + "/";
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";
			Post( "VaultWeb/Login.aspx", Send( "VaultWeb/Login.aspx", null ), "TextBoxLogin", "admin", "TextBoxPassword", strPassword, "ButtonLogin", "Log In" );
			string strName = "hid" + DateTime.Now.Ticks;
			string strList = Post( "Repository.aspx?repid=new", Send( "Repository.aspx?repid=new", null ), "TextBoxRepositoryName", strName, "ButtonSave", "Create" );
			string strRepID = Regex.Match( strList, "repid=(\\d+)&#39;[^>]*><img alt=\"Expand " + strName + "\"" ).Groups[1].Value;
			Post( "Repository.aspx?repid=" + strRepID, Send( "Repository.aspx?repid=" + strRepID, null ), "TextBoxRepositoryName", strName, "CheckBoxEnableFolderSecurity", "on", "ButtonSave", "Save" );
			// the repository holds $/hiddenfolder, added through the client core
			VaultClientOperationsLib.ClientInstance ci = new VaultClientOperationsLib.ClientInstance();
			ci.InitFromShadowFolders( VaultClientNetLib.VaultConnection.AccessLevelType.Normal, Path.Combine( Path.GetTempPath(), strName ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );
			VaultLib.VaultRepositoryInfo[] reps = null;
			ci.ListRepositories( ref reps );
			VaultLib.VaultRepositoryInfo rep = Array.Find( reps, r => r.RepName == strName );
			ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );
			VaultClientOperationsLib.ChangeSetItemColl items = new VaultClientOperationsLib.ChangeSetItemColl();
			items.Add( new VaultClientOperationsLib.ChangeSetItem_CreateFolder( VaultLib.VaultDateTime.Now, null, null, "$/hiddenfolder" ) );
			Assert.True( ci.Commit( items, "added" ) );
			Assert.Contains( "&nbsp;hiddenfolder<", Send( "VaultWeb/ShowFolder.aspx?repid=" + strRepID + "&path=$", null ) );

			// a group holding the admin gets no rights on $: VaultWeb's tree shows none of its folders to the admin
			string strPage = Post( "Group.aspx?gid=new", Send( "Group.aspx?gid=new", null ), "TextBoxName", strName, "ListBoxUsersNotInGroup", "1", "ButtonArrowRight", ">" );
			string strGroupID = Regex.Match( Post( "Group.aspx?gid=new", strPage, "TextBoxName", strName, "ButtonSubmit", "Submit" ), "gid=(\\d+)&amp;[^>]*>" + strName + "<" ).Groups[1].Value;
			strPage = "FolderSecurity.aspx?repid=" + strRepID;
			Assert.Contains( "(none)</td><td>Directly assigned", Post( strPage, Send( strPage, null ), "DropDownListGroups", strGroupID, "DropDownListRights", "", "ButtonInsert", "Add" ) );
			Assert.DoesNotContain( "&nbsp;hiddenfolder<", Send( "VaultWeb/ShowFolder.aspx?repid=" + strRepID + "&path=$", null ) );
		}

		[Fact]
		public void SavingSettingsThatEndSessionsAsksFirst()
		{
			LogIn();
			Assert.Contains( "Press OK to save them", Post( "Logging.aspx", Send( "Logging.aspx", null ), "ButtonSave", "Save" ) );
			// the advanced settings as shown, with a new session timeout
			string strPage = Send( "AdvancedSettings.aspx", null );
			// OK and Cancel answer only the question that Save asks
			Assert.DoesNotContain( "ButtonOK", strPage );
			List<string> listValues = new List<string>();
			foreach ( Match m in Regex.Matches( strPage, "value=\"([^\"]*)\" name=\"[^\"]*\\$(TextBox\\w+)\"" ) )
				listValues.AddRange( new string[] { m.Groups[2].Value, m.Groups[2].Value == "TextBoxSessionTimeout" ? ( int.Parse( m.Groups[1].Value ) % 100 + 1 ).ToString() : m.Groups[1].Value } );
			listValues.AddRange( new string[] { "ButtonSave", "Save" } );
			Assert.Contains( "Press OK to save them", Post( "AdvancedSettings.aspx", strPage, listValues.ToArray() ) );
		}

		/// <summary>The admin service's AddUser, as the admin tool sends it.</summary>
		class AdminProxy : VaultClientNetLib.ClientService.VaultAdminService
		{
			const string NS = "http://www.dorlaren.com/schemas/vault";

			[System.Web.Services.Protocols.SoapHeader( "VaultAuthValue" ), System.Web.Services.Protocols.SoapDocumentMethod( NS + "/AddUser", RequestNamespace = NS, ResponseNamespace = NS )]
			public int AddUser( ref VaultLib.VaultUser vUser ) { object[] r = Invoke( "AddUser", new object[] { vUser } ); vUser = (VaultLib.VaultUser)r[1]; return (int)r[0]; }

			[System.Web.Services.Protocols.SoapHeader( "VaultAuthValue" ), System.Web.Services.Protocols.SoapDocumentMethod( NS + "/EditUser", RequestNamespace = NS, ResponseNamespace = NS )]
			public int EditUser( VaultLib.VaultUser vUser ) { return (int)Invoke( "EditUser", new object[] { vUser } )[0]; }
		}

		[Fact]
		public void AWindowsUserWithNoDomainStaysOneWhenSaved()
		{
			LogIn();
			AdminProxy adm = new AdminProxy();
			adm.Url = _strBase + "VaultAdminService.asmx";
			adm.CookieContainer = new CookieContainer();
			string strToken = string.Empty;
			Assert.Equal( 0, adm.Login( Environment.MachineName, false, "admin", Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin", null, ref strToken ) );
			adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			adm.VaultAuthValue.Token = strToken;
			string strLogin = "win" + DateTime.Now.Ticks;
			VaultLib.VaultUser user = new VaultLib.VaultUser( 0, strLogin, strLogin, "pw", string.Empty, string.Empty, false, 1, 0, new VaultLib.VaultFolderRightsItem[0], new VaultLib.VaultGroup[0],
				VaultLib.UserAuthType.AuthWindows, string.Empty, VaultLib.VaultUserType.FullClientUser );
			adm.AddUser( ref user );

			// the user's form saved as shown: the browser sends the value of the chosen authentication
			string strPage = "User.aspx?uid=" + user.UserID;
			string strForm = Send( strPage, null );
			string strAuth = HttpUtility.HtmlDecode( Regex.Match( strForm, "<option selected=\"selected\" value=\"([^\"]*)\">\\(Windows, no domain\\)<" ).Groups[1].Value );
			Post( strPage, strForm, "TextBoxLogin", strLogin, "TextBoxFullName", strLogin, "DropDownListStatus", "1", "DropDownListADDomain", strAuth, "DropDownListUserType", "0", "ButtonSubmit", "Submit" );
			Assert.Matches( "<option selected=\"selected\" value=\"[^\"]*\">\\(Windows, no domain\\)<", Send( strPage, null ) );
		}

		/// <summary>A password holding '<' before a letter, as the admin service takes it, logs in on the login page too.</summary>
		[Fact]
		public void APasswordWithALessThanSignLogsInOnTheLoginPage()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			_strBase = strURL.TrimEnd( '/' ) + "/";
			AdminProxy adm = new AdminProxy();
			adm.Url = _strBase + "VaultAdminService.asmx";
			adm.CookieContainer = new CookieContainer();
			string strToken = string.Empty;
			Assert.Equal( 0, adm.Login( Environment.MachineName, false, "admin", Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin", null, ref strToken ) );
			adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			adm.VaultAuthValue.Token = strToken;
			string strLogin = "lt" + DateTime.Now.Ticks;
			VaultLib.VaultUser user = new VaultLib.VaultUser( 0, strLogin, strLogin, VaultLib.VaultUserCrypt.HashPassword( strLogin, "a<b" ), string.Empty, string.Empty, true, 1, 0, new VaultLib.VaultFolderRightsItem[0], new VaultLib.VaultGroup[0],
				VaultLib.UserAuthType.AuthVault, string.Empty, VaultLib.VaultUserType.FullClientUser );
			Assert.Equal( 0, adm.AddUser( ref user ) );
			try
			{
				string strPage = Post( "VaultWeb/Login.aspx", Send( "VaultWeb/Login.aspx", null ), "TextBoxLogin", strLogin, "TextBoxPassword", "a<b", "ButtonLogin", "Log In" );
				Assert.DoesNotContain( "TextBoxPassword", strPage );
			}
			finally
			{
				user.isActive = false;
				adm.EditUser( user );
			}
		}

		[Fact]
		public void AnAdminPageWithATitleShowsItAsItsHeading()
		{
			LogIn();
			Assert.Contains( "LabelPageTitle\">Backup/Restore<", Send( "BackupRestore.aspx", null ) );
		}

		[Fact]
		public void ASourceFormOpenedByTheAddLinkIsTestedOnCreate()
		{
			LogIn();
			string strPage = "Admin/HandoffSources.aspx?addNew=1";
			// Create tests the connection and comes back to the same page (with the test's message), not to the error page
			Assert.Matches( "<title>\\s*Handoff Sources\\s*</title>", Post( strPage, Send( strPage, null ), "TextBox1", Path.Combine( Path.GetTempPath(), "novss" ), "Button1", "Create" ) );
		}

		[Fact]
		public void BackupsOkClosesItsDialog()
		{
			LogIn();
			// OK pressed in the open dialog (with no name, so nothing is backed up) brings the page back with the dialog closed
			Assert.Contains( "_message\" style=\"display:none\"", Post( "BackupRestore.aspx", Send( "BackupRestore.aspx", null ),
				"ModalPopupExtenderBackup_ClientState", "true", "ButtonBackupOK", "OK" ) );
		}

		[Fact]
		public void RestoreOfARowsBackupBringsItsStateBack()
		{
			LogIn();
			string strName = "rst" + DateTime.Now.Ticks;
			string strPage = Post( "BackupRestore.aspx", Send( "BackupRestore.aspx", null ), "TextBoxBackupFileName", strName, "ButtonBackupOK", "OK" );
			Post( "Repository.aspx?repid=new", Send( "Repository.aspx?repid=new", null ), "TextBoxRepositoryName", strName, "ButtonSave", "Create" );
			// Restore in the dialog the link of the first (newest) row opened, on the client
			Assert.DoesNotContain( "Unable to restore", Post( "BackupRestore.aspx", strPage, "ModalPopupExtender_0_ClientState", "true", "TextBoxSAPassword", "x", "ButtonOK2", "Restore" ) );
			Assert.DoesNotContain( "alt=\"Expand " + strName + "\"", Send( "Repositories.aspx", null ) );
		}

		/// <summary>Registers a plugin for the work-item database on the Plugins page (its Notification Events) at a listener
		/// here, runs act with a GUI client logged in as admin and gives the first call to the plugin holding every text act
		/// gives back (null when none came within 10 s); the plugin is deleted on its page again.</summary>
		string PluginCallOf( Func<VaultClientPresentationLib.GUIClientInstance, string[]> act )
		{
			LogIn();
			TcpListener probe = new TcpListener( IPAddress.Loopback, 0 );
			probe.Start();
			string strPrefix = "http://127.0.0.1:" + ( (IPEndPoint)probe.LocalEndpoint ).Port + "/e2eplugin/";
			probe.Stop();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add( strPrefix );
			listener.Start();
			List<string> listCalls = new List<string>();
			new System.Threading.Thread( delegate()
			{
				try
				{
					while ( true )
					{
						HttpListenerContext ctx = listener.GetContext();
						lock ( listCalls )
							listCalls.Add( new StreamReader( ctx.Request.InputStream ).ReadToEnd() );
						ctx.Response.Close();
					}
				}
				catch ( Exception )
				{
				}
			} ) { IsBackground = true }.Start();
			string strURL = strPrefix + "Plugin.asmx";
			string strName = "E2E.Plugin" + DateTime.Now.Ticks;
			string strPage = Send( "PluginInfo.aspx", null );
			// the work-item database is the second choice; choosing it offers its Notification Events
			string strOrigin = Regex.Matches( strPage, "<option[^>]* value=\"([^\"]*)\"" )[1].Groups[1].Value;
			strPage = Post( "PluginInfo.aspx", strPage, "DropDownListDatabaseOrigin", strOrigin );
			Post( "PluginInfo.aspx", strPage, "DropDownListDatabaseOrigin", strOrigin, "TextBoxName", strName, "TextBoxURL", strURL,
				"DropDownListEvents", "16355", "CheckBoxActive", "on", "ButtonSave", "Save" );
			try
			{
				Assert.Contains( strURL, Send( "PluginConfiguration.aspx", null ) );
				VaultClientPresentationLib.GUIClientInstance gci = new VaultClientPresentationLib.GUIClientInstance();
				gci.Init( null, VaultClientNetLib.VaultConnection.AccessLevelType.Normal );
				Assert.Equal( 0, gci.ClientInstance.Login( _strBase.TrimEnd( '/' ), "admin", Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin" ) );
				string[] arTexts = act( gci );
				string strCall = null;
				for ( int i = 0; i < 100 && strCall == null; i++ )
				{
					System.Threading.Thread.Sleep( 100 );
					lock ( listCalls )
						strCall = listCalls.Find( str => Array.TrueForAll( arTexts, str.Contains ) );
				}
				return strCall;
			}
			finally
			{
				string strDelete = "PluginConfiguration.aspx?mode=d&src=" + strOrigin + "&id=" + HttpUtility.UrlEncode( Convert.ToBase64String( VaultLib.Misc.GetStringMD5HashCode( strURL.ToLower() ) ) ) + "&name=" + strName;
				Post( strDelete, Send( strDelete, null ), "ButtonDelete", "Delete" );
				listener.Stop();
			}
		}

		/// <summary>An item added through the work-item service: a plugin registered for the work-item database is called
		/// with its event.</summary>
		[Fact]
		public void APluginRegisteredForWorkItemsIsToldOfAnAddedItem()
		{
			Assert.NotNull( PluginCallOf( gci =>
			{
				MantisLib.MantisItem mi = new MantisLib.MantisItem();
				mi.ProjectID = 1;
				mi.Description = "e2e item told to plugins";
				Assert.Equal( MantisLib.EnumFuncRetVal.SUCCESS, gci.Connection.DragnetServiceInstance.AddItem2( ref mi ) );
				return new string[] { "\"VaultTriggerEventAddWorkItem\"", "<ItemID>" + mi.ID + "</ItemID>" };
			} ) );
		}

		/// <summary>The comment a commit adds to its work items (the client's ModifyItemFromSCC) is told to the plugins as an
		/// added comment of the item.</summary>
		[Fact]
		public void ACommitsCommentOnAWorkItemIsToldAsAnAddedComment()
		{
			Assert.NotNull( PluginCallOf( gci =>
			{
				MantisLib.MantisItem mi = new MantisLib.MantisItem();
				mi.ProjectID = 1;
				mi.Description = "e2e item of a commit";
				Assert.Equal( MantisLib.EnumFuncRetVal.SUCCESS, gci.Connection.DragnetServiceInstance.AddItem2( ref mi ) );
				MantisLib.MantisItemFullDetail full;
				Assert.Equal( MantisLib.EnumFuncRetVal.SUCCESS, gci.Connection.DragnetServiceInstance.ListItemFullDetails( mi.ID, out full ) );
				Assert.Equal( MantisLib.EnumFuncRetVal.SUCCESS, gci.Connection.DragnetServiceInstance.ModifyItemFromSCC( full, new MantisLib.MantisItemComment { ID = mi.ID, Content = "e2e commit comment" } ) );
				return new string[] { "\"VaultTriggerEventAddWorkItemComment\"", "<ItemID>" + mi.ID + "</ItemID>", "e2e commit comment" };
			} ) );
		}
	}
}
