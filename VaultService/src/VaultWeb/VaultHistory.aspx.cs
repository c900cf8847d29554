/*
 * Sets the page title to "History" on load. OnInit wires Page_Load to the Load event through
 * InitializeComponent before calling base.OnInit, so the handler is attached before the Load event
 * fires.
 */
using System;
using VaultServiceAPILib;
using VaultWebLib;
namespace VaultService.VaultWeb
{
	public class VaultHistory : VaultWebLib.VaultPage
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			Page.Title="History";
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	}
}
