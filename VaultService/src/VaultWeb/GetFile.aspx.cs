/*
 * Sends one version of a repository file to the browser as a download. It reads repid, path and
 * version from the query string and asks the service for a local file for the session user. That
 * file is written as an attachment. When the service returns null, an error page is shown instead.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using VaultWebLib;
using VaultServiceAPILib;

namespace VaultService.VaultWeb
{
	public class GetFile : VaultWebLib.VaultPage 
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			Response.Clear();
			// With buffering off, output goes to the client as it is written instead of being held
			// until the end.
			Response.BufferOutput = false;

			// int.Parse throws on a missing or non-numeric value, so such a request stops before
			// any service call.
			int iRepID = int.Parse( Request.QueryString["repid"] );
			string szPath = Request.QueryString["path"];
			int iVersion = int.Parse( Request.QueryString["version"] );

			int iUser = VaultServiceAPISystem.GetSessionUserID();
			string szFile = VaultServiceAPILib.VaultServiceAPI.GetFileForWeb(iUser, iRepID, szPath, iVersion, null);
			
			Response.Clear();
			
			if ( szFile != null )
			{
				string szFileName = VaultLib.RepositoryPath.GetFile(szPath);
				// The download name is the last part of the repository path. The octet-stream type
				// makes browsers save the file rather than display it.
				Response.AddHeader("Content-Disposition", "attachment;filename=\"" + szFileName + "\"");
				Response.ContentType = "application/octet-stream";
				Response.WriteFile( szFile );
			}
			else
			{
				WebCommon.ShowError(this, "Permission Denied, or the object no longer exists.", true);
			}

			// Ending the response stops page processing, so no page markup follows the file bytes.
			Response.End();
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
