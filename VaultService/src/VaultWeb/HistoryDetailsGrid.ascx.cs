/*
 * Shows the items changed in one repository transaction, chosen by the repid and txid query
 * values, in a data grid whose caption gives the transaction number and the user. On first load it
 * fetches the transaction's items and comment through GetTxItemDetail and binds the grid; errors
 * are shown in LabelError rather than thrown. The public methods are called from the grid's
 * bindings for each row, to decide which links appear and to build their URLs. As rows bind, the
 * footer is turned into a single cell holding the comment.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using VaultLib;
using VaultServiceBase;
using VaultServiceAPILib;
using VaultWebLib;

namespace VaultService.VaultWeb
{
	public class HistoryDetailsGrid : System.Web.UI.UserControl
	{

		protected System.Web.UI.WebControls.DataGrid DataGridHistoryItems;
        protected VaultTxDetailHistoryItemColl _vtdhiItems;
        protected int _nRepID = -1;
        protected long _nTxID = -1;
        private string _strTxComment = string.Empty;
        protected System.Web.UI.WebControls.Label LabelError;
        protected CustomCaption cc1;

        private void Page_Load(object sender, System.EventArgs e)
        {

            string strRepID = Request.QueryString["repid"];
            string strTxID = Request.QueryString["txid"];

            // int.Parse throws on a missing or non-numeric value, and Page_Load has no try, so
            // such a request fails instead of showing LabelError. txid is parsed as an int even
            // though the field is a long.
            _nRepID = int.Parse(strRepID);
            _nTxID = int.Parse(strTxID);

            // On a postback the fields are not loaded again here; only the first request fetches
            // data.
            if (!this.Page.IsPostBack)
            {
			    GetTransactionDetails();
            }
        }

        private void GetTransactionDetails()
        {
            int nError = 0;
            try
            {
                int nSessionUserID = VaultServiceAPISystem.GetSessionUserID();
                string strUserName = string.Empty;
                int nUserID = 0;
                string strComputerName = null;
                VaultDateTime vtCheckinDate = VaultDate.EmptyDate();

                VaultDateTime vtUploadDate = VaultDate.EmptyDate();

                // Only the comment and the item collection are kept, in fields used by Display and
                // the footer handler. The dates, user id and computer name are discarded.
                nError = VaultServiceAPILib.VaultServiceAPI.GetTxItemDetail(_nRepID, nSessionUserID, _nTxID, out vtCheckinDate, out vtUploadDate,  out nUserID, out strComputerName, out _strTxComment, out _vtdhiItems);

                if (nError == VaultLib.VaultAPIError.ERR_NO_ERROR)
                {
                    Display();
                }
                else
                {
					VaultServiceAPISystem.LogMessage(VaultServiceBase.VaultLogEntryTypeConstants.vltERROR, VaultServiceAPISystem.GetErrorString(nError)); 
                    LabelError.Text = string.Format("Unable to load transaction details.  Got error: {0}", VaultServiceAPISystem.GetErrorString(nError));
                }
            }
            catch(Exception ex)
			{
                // Display runs inside this try, so a failure there, such as an empty item
                // collection, also ends up as text in LabelError.
                LabelError.Text = ex.Message;
			}
        }


        public bool IsDiffVisible(Object o)
        {

            VaultTxDetailHistoryItem vItem = (VaultTxDetailHistoryItem)o;

            // Type 2 marks a file row. Version 1 has no earlier version to act as the Baseline in
            // GetDiffURL.
            return vItem.Type == 2 && vItem.Version > 1;


        }

        public bool IsBlameVisible(Object o)
        {

            VaultTxDetailHistoryItem vItem = (VaultTxDetailHistoryItem)o;

            // GetFile and Blame find the file by its path: none for a file deleted (or moved) since, as in a Delete row
            return vItem.Type == 2 && WebCommon.IsAtPath(_nRepID, WebCommon.GetPathFromDetails(vItem), vItem.ID);


        }

        private void Display()
        {
            string strTransaction = "Transaction " + _nTxID;
            // The user is taken from the first item, so the collection must hold at least one
            // item. The login is HTML-encoded because the caption text is written as markup.
            string strUser = "User: " + HttpUtility.HtmlEncode(_vtdhiItems[0].UserLogin);

            cc1.Text = string.Format("{0} | {1}", strTransaction, strUser);
            DataGridHistoryItems.DataSource = _vtdhiItems;
            DataGridHistoryItems.DataBind();
        }

        private string EncodeString(string strString)
        {
            // Encoding comes first so that the markup added below is not escaped. For example, "a
            // b\tc\nd" becomes "a&nbsp;&nbsp;b&nbsp;&nbsp;&nbsp;&nbsp;c<br>d". Carriage returns
            // are left as they are.
            string strTempString =  HttpUtility.HtmlEncode(strString);
            strTempString = strTempString.Replace("  ", "&nbsp;&nbsp;");
            strTempString = strTempString.Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;");
            strTempString = strTempString.Replace("\n", "<br>");
            return strTempString;
        }

        public string GetFileURL(Object o)
        {
            if (o != null)
            {
                VaultTxDetailHistoryItem vItem = (VaultTxDetailHistoryItem)o;
                // Uses the same test as IsBlameVisible, so a file link exists only while the file
                // is still at its recorded path.
                if (vItem.Type == 2 && WebCommon.IsAtPath(_nRepID, WebCommon.GetPathFromDetails(vItem), vItem.ID))
                {
                    return string.Format("GetFile.aspx?repid={0}&path={1}&version={2}",
                                                    _nRepID, 
                                                    HttpUtility.UrlEncode(WebCommon.GetPathFromDetails(vItem)), 
                                                    vItem.Version.ToString());
                    
                }
            }     

            return string.Empty;
        }

        public string GetDiffURL(object o)
        {
            if (o != null)
            {
                VaultTxDetailHistoryItem vItem = (VaultTxDetailHistoryItem) o;
                if (vItem.Type == 2)
                {
                    // The repository id is placed right before the URL-encoded path with no
                    // separator, in the <repid>$<path> form that HistoryGrid parses. For example,
                    // repid 3 and path $/a.txt give File=3%24%2fa.txt.
                    return string.Format("VaultDiff.aspx?File={0}{1}&Object={2}&Version={3}&Baseline={4}",
                                                    _nRepID,
                                                    HttpUtility.UrlEncode(WebCommon.GetPathFromDetails(vItem)),
                                                    vItem.ID,
                                                    vItem.Version,
                                                    vItem.Version - 1);
                }
            }
            return string.Empty;
        }

        public string PrintAction(Object o)
        {
            VaultTxDetailHistoryItem VaultTxDetailHItem = (VaultTxDetailHistoryItem)o;
            // Maps the row's RequestType code to a name through VaultRequestType.
            return VaultRequestType.GetRequestTypeName(VaultTxDetailHItem.RequestType);

        }


        public string GetBlameURL(Object o)
        {
            if (o != null)
            {
                VaultTxDetailHistoryItem vItem = (VaultTxDetailHistoryItem)o;
                if (vItem.Type == 2)
                {
                    return string.Format("Blame.aspx?repid={0}&path={1}&version={2}&includedversions={3}",
                                                    _nRepID,
                                                    HttpUtility.UrlEncode(WebCommon.GetPathFromDetails(vItem)),
                                                    vItem.Version,
                                                    20);
                }   // 20 is the maximum version back to display at initial load time

            }
            return string.Empty;
        }

        private void DisplayHistoryItems(int repID, string path, VaultServiceBase.VaultTxDetailHistoryItemColl _vtdhiItems)
        {
            // Binds the field through this., so the arguments play no part in what is shown.
            DataGridHistoryItems.DataSource = this._vtdhiItems;
            DataGridHistoryItems.DataBind();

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

        protected void DataGridHistoryItems_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            // Runs for every grid item but acts only on the footer, and only when a comment was
            // loaded.
            if (_strTxComment != null && e.Item.ItemType == ListItemType.Footer)
            {
                int cellCount = e.Item.Cells.Count;
                // remove all cells but the first
                
                for (int i = cellCount - 1; i >= 1; i-- )
                {
                    e.Item.Cells.RemoveAt(i);
                }
                e.Item.Cells[0].Text = "<b>Comment:</b> " + EncodeString(_strTxComment);
                e.Item.Cells[0].ColumnSpan = cellCount;
            }
        }
    }
}
