/*
 * Loads the details of one transaction, chosen by repository and transaction id in the query
 * string. Page_Load parses the ids, turns off output buffering and calls GetTransactionDetails,
 * which asks the service for the transaction's dates, type, label, comment and items. On success,
 * DisplayTransactionDetails gets the repository's current tree from the shared tree manager and
 * sets the page title. Error codes are logged and, like exceptions, shown through
 * WebCommon.ShowError.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using VaultServiceBase;
using VaultServiceAPILib;
using VaultLib;
using VaultWebLib;

namespace VaultService.VaultWeb
{
  /// <summary>
  ///		Shows the details of a single transaction.
  /// </summary>
  public class VaultTransactionDetails : VaultPage
  {
    private void GetTransactionDetails(int repID, long txID)
    {
      int iReturn = 0;

      try
      {
        int uid = VaultServiceAPISystem.GetSessionUserID();

        VaultTxDetailHistoryItemColl vtransitem = null;
        string txcomment = string.Empty;

        int txtype = 0;
        string txLabel = null;
        VaultDateTime txdate = VaultDate.EmptyDate();
        VaultDateTime txclosetime = VaultDate.EmptyDate();
        // Every result comes back through out parameters; only the comment and the item collection
        // are passed on.
        iReturn = VaultServiceAPI.GetTxItemDetail(repID, uid, txID, out txdate, out txclosetime, out txtype, out txLabel, out txcomment, out vtransitem);


        if (iReturn == 0)
        {
          DisplayTransactionDetails(repID, txID, txcomment, vtransitem);
        }
        else
        {
          VaultServiceAPISystem.LogMessage(VaultLogEntryType.Failure, VaultServiceAPISystem.GetErrorString(iReturn));
          WebCommon.ShowError(this, "Unable to load transaction details.  Got error: " + VaultServiceAPISystem.GetErrorString(iReturn), true);
        }
      }
      catch (Exception ex)
      {
        WebCommon.ShowError(this, ex.Message, true);
      }
    }

    /// <summary>
    /// Turns text into HTML that keeps its layout. Encoding comes first so the entities added
    /// afterward aren't encoded again; for example "a  b\tc\n" gives
    /// "a&amp;nbsp;&amp;nbsp;b&amp;nbsp;&amp;nbsp;&amp;nbsp;&amp;nbsp;c&lt;br&gt;".
    /// </summary>
    private string EncodeString(string strString)
    {
      string strTemp;
      string strTemp2;
      string strTemp3;
      strTemp = System.Web.HttpUtility.HtmlEncode(strString);
      strTemp2 = strTemp.Replace("  ", "&nbsp;&nbsp;");
      strTemp3 = strTemp2.Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;");
      return strTemp3.Replace("\n", "<br>");
    }

    private void DisplayTransactionDetails(int repid, long txID, string strComment, VaultTxDetailHistoryItemColl vtdhiItems)
    {
      // The tree manager lives in shared application state under "TreeManager".
      VaultTreeManager vtreeManager = (VaultTreeManager)ApplicationState.Instance["TreeManager"];

      VaultRepository vr = null;
      vtreeManager.GetCurrentTree(repid, out vr);

      Page.Title = "Transaction details";
    }

    private void Page_Load(object sender, EventArgs e)
    {
      string strRepID = Request.QueryString["repid"];
      string strTxID = Request.QueryString["txid"];
      int repID = int.Parse(strRepID);
      long txID = int.Parse(strTxID);

      // Discards anything already buffered and sends later output as it is written.
      Response.Clear();
      Response.BufferOutput = false;


      GetTransactionDetails(repID, txID);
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
      this.Load += new EventHandler(this.Page_Load);
    }
    #endregion

  } // VaultTransactionDetails class
} // VaultService.VaultWeb namespace
