/*
 * Declares the entries of an action menu control and wires each entry's Click event to a handler
 * during initialization, so clicks are routed before the control's later events run.
 */
namespace VaultService.VaultWeb {
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using VaultLib;
	using VaultServiceBase;
	using VaultWebLib;
    
	/// <summary>
	///		Summary description for WebMenu.
	/// </summary>
	public partial class WebMenu : System.Web.UI.UserControl {

		/// <summary>
		/// Root, Upload, Download, Copy, Cut and Zip are all wired to WebMenuEntry_NewItemClick, so
		/// that one handler receives clicks from each of them.
		/// </summary>
		protected WebMenuEntry WebMenuEntryRoot;
		protected WebMenuEntry WebMenuEntryViewFile;
		protected WebMenuEntry WebMenuEntryHistory;
		protected WebMenuEntry WebMenuEntryGetFile;
		protected WebMenuEntry WebMenuEntryEdit;
		protected WebMenuEntry WebMenuEntryAnnotations;
		protected WebMenuEntry WebMenuEntryWorkingCopy;

		protected WebMenuEntry WebMenuEntryNewItem;
		protected WebMenuEntry WebMenuEntryAnalyzeEdits;
		protected WebMenuEntry WebMenuEntryLock;
		protected WebMenuEntry WebMenuEntryLocks;
		protected WebMenuEntry WebMenuEntryShares;

		protected WebMenuEntry WebMenuEntryUpload;
		protected WebMenuEntry WebMenuEntryDownload;
		protected WebMenuEntry WebMenuEntryCopy;
		protected WebMenuEntry WebMenuEntryCut;
		protected WebMenuEntry WebMenuEntryPaste;
		protected WebMenuEntry WebMenuEntryRefreshCache;
		protected WebMenuEntry WebMenuEntryZip;

        protected WebMenuEntry WebMenuEntryDelete;
        protected WebMenuEntry WebMenuEntryDeleteAnnotation;
        protected WebMenuEntry WebMenuEntryResolveConflict;
		
		protected System.Web.UI.WebControls.PlaceHolder PlaceHolder1;
		
		protected HtmlContainerControl HtmlTable1;
		protected System.Web.UI.HtmlControls.HtmlTableRow ButtonsUploadDownload;
		protected System.Web.UI.HtmlControls.HtmlTableRow ButtonsCopyCutPasteZip;
		protected System.Web.UI.HtmlControls.HtmlTableRow ButtonDelete;


		/*
		 * Private.
		 */
		
		
        private UserControls.CommitCommentDialog CommitCommentDialog1;

	
		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so every Click handler is attached before
		/// the base initialization and before any postback events.
		/// </summary>
		override protected void OnInit(EventArgs e) {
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
		private void InitializeComponent() {

            this.WebMenuEntryRoot.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntry_NewItemClick);
            this.WebMenuEntryViewFile.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntryViewFile_Click);
			this.WebMenuEntryHistory.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntryHistory_Click);		
			this.WebMenuEntryGetFile.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntryGetFile_Click);		
			this.WebMenuEntryEdit.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntryEdit_Click);		
			this.WebMenuEntryAnnotations.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntryAnnotations_Click);		
			this.WebMenuEntryAnalyzeEdits.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntryAnalyzeEdits_Click);		
			this.WebMenuEntryLock.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntryLock_Click);		
			this.WebMenuEntryLocks.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntryLocks_Click);		
			this.WebMenuEntryWorkingCopy.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntryWorkingCopy_Click);		
			this.WebMenuEntryUpload.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntry_NewItemClick);		
			this.WebMenuEntryDownload.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntry_NewItemClick);		
			this.WebMenuEntryCopy.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntry_NewItemClick);		
			this.WebMenuEntryCut.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntry_NewItemClick);		
			this.WebMenuEntryPaste.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntryPaste_Click);		
			this.WebMenuEntryRefreshCache.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntryRefreshCache_Click);		
			this.WebMenuEntryZip.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntry_NewItemClick);		
			this.WebMenuEntryDelete.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntryDelete_Click);		
			this.WebMenuEntryDeleteAnnotation.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntryDeleteAnnotation_Click);		
			this.WebMenuEntryShares.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntryShares_Click);		
			this.WebMenuEntryResolveConflict.Click += new VaultWebLib.WebMenuEntryEvent(this.WebMenuEntryResolveConflict_Click);

		}
		#endregion
	}
}
