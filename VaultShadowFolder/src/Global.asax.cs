/*
 * Ties the shadow folder manager to the ASP.NET application lifetime. At start it logs and stores
 * a single manager in application state under a shared key. Every request is first screened: a
 * backslash in the path, or a physical path that changes when normalized, ends it with a 404.
 * After that, the first request that finds no cached path stores its path for later use. At
 * shutdown the manager stops its worker threads before the shutdown line is logged.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.IO;

namespace VaultShadowFolder
{
	public class Global : System.Web.HttpApplication
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Global()
		{
			InitializeComponent();
		}	
		
		protected void Application_Start(Object sender, EventArgs e)
		{
			// A logging failure is swallowed so that the manager is still created and stored.
			try
			{
				VaultLib.SimpleLogger.Log.WriteLine( null, "Vault Shadow Folder: System Startup" );
			}
			catch {}
			Application[VaultShadowFolderDefines.ShadowFolderManager] = VaultShadowFolderManager.CreateVaultShadowFolderManager();
		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{
	
		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{
			// Path.GetFullPath normalizes the mapped path, so any difference means the request
			// path was not in canonical form.
			if ( Request.Path.IndexOf('\\') >= 0 || Path.GetFullPath(Request.PhysicalPath) != Request.PhysicalPath )
			{
				throw new HttpException( 404, "Not Found" );
			}
			// The entry is checked before taking the lock, so once it is set, later requests skip
			// this block entirely.
			if ( Application[VaultShadowFolderDefines.RequestPathInfo] == null )
			{
				Application.Lock();
				string strPath = Request.Path;
				// For example, "/app/page.aspx" is stored as "app/page.aspx".
				if ( strPath.StartsWith( "/" ) )
				{
					Application[VaultShadowFolderDefines.RequestPathInfo] = strPath.Substring(1);
				}
				else
				{
					Application[VaultShadowFolderDefines.RequestPathInfo] = strPath;
				}
				Application.UnLock();
			}
		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{
	
		}

		protected void Application_Error(Object sender, EventArgs e)
		{

		}

		protected void Session_End(Object sender, EventArgs e)
		{

		}

		protected void Application_End(Object sender, EventArgs e)
		{
			// The manager may be null if startup never stored it, so stopping is skipped in that
			// case.
			VaultShadowFolderManager vsm = (VaultShadowFolderManager)Application[VaultShadowFolderDefines.ShadowFolderManager];
			if ( vsm != null)
			{
				vsm.SetExitFlag();
			}
			try
			{
				VaultLib.SimpleLogger.Log.WriteLine( null, "Vault Shadow Folder: System Shutdown" );
			}
			catch {}
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
