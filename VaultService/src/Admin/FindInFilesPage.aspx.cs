/*
 * Lets a repository administrator view and change the Find in Files index state of the current
 * repository. On first load, RefreshControlRepositoryIndexInfo asks the admin service for the
 * repository's index info. It maps the status onto three radio items (on, suspend, off), which
 * OnInit takes from the list by position. Saving reads the chosen item's value, turns it into a
 * status and sends one state change to the index web service, whose URL comes from the request.
 * After any save attempt the save button and status message are hidden, so another change needs
 * the page to be reloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services.Protocols;

using VaultLib;
using VaultServiceAPILib;
using VaultPluginClientLib.VaultIndexService;
using VaultWebLib;



namespace VaultService.Admin
{
  public class FindInFilesPage : VaultPage
  {
    protected CustomCaption _vwlCC;
    protected RadioButtonList _rbFindInFilesStatus;
    protected ListItem _liOn;
    protected ListItem _liSuspend;
    protected ListItem _liOff;
    protected CheckBox _chkPurgeData;
    protected System.Web.UI.HtmlControls.HtmlGenericControl _htmlReindexWarning;
    protected Label _lblFindInFileStatusMsgHeader;
    protected Label _lblFindInFileStatusMsg;
    protected Button _btnSave;

    /// <summary>
    /// Selects the radio item that matches the current index status and shows the last status
    /// message. Building counts as on, and both suspend states select suspend. Suspend is enabled
    /// here only for On and the two suspend states. An unknown status disables On and Suspend and
    /// reports an error, but the message is still shown. If the info can't be fetched at all, the
    /// list and the save button are disabled so nothing can be sent.
    /// </summary>
    private void RefreshControlRepositoryIndexInfo(int nRepID)
    {
      RepositoryIndexInfo riiRepositoryIndexInfo = null;

      if (VaultAdminServiceAPI.GetRepositoryIndexInfo(nRepID, out riiRepositoryIndexInfo) == VaultHTTPErrors.NOERROR)
      {
        if (riiRepositoryIndexInfo.IndexStatus == RepositoryIndexInfo.RepositoryIndexStatus.On)
        {
          _liOn.Selected = true;
          _liSuspend.Enabled = true;
        }
        else if (riiRepositoryIndexInfo.IndexStatus == RepositoryIndexInfo.RepositoryIndexStatus.Building)
        {
          _liOn.Selected = true;
        }
        else if (riiRepositoryIndexInfo.IndexStatus == RepositoryIndexInfo.RepositoryIndexStatus.SuspendBuildRequested || riiRepositoryIndexInfo.IndexStatus == RepositoryIndexInfo.RepositoryIndexStatus.DisabledAndSuspended)
        {
          _liSuspend.Selected = true;
          _liSuspend.Enabled = true;
        }
        else if (riiRepositoryIndexInfo.IndexStatus == RepositoryIndexInfo.RepositoryIndexStatus.Off)
        {
          _liOff.Selected = true;
        }
        else
        {
          _liOn.Enabled = _liSuspend.Enabled = false;
          ShowErrorMessage("An error occurred retrieving Find In Files status information for {0}", Helpers.RepName(nRepID));
        }

        _lblFindInFileStatusMsg.Text = riiRepositoryIndexInfo.LastStatusMessage;
      }
      else
      {
        ShowErrorMessage("An error occurred retrieving Find In Files status information for {0}", Helpers.RepName(nRepID));
        _rbFindInFilesStatus.Enabled = _btnSave.Enabled = false;
      }
    } // RefreshControlRepositoryIndexInfo()

    protected override void OnInit(EventArgs e)
    {
      // The Load handler is wired by hand, before base.OnInit, so it is in place before the Load
      // event fires.
      Load += new EventHandler(Page_Load);

      base.OnInit(e);

      // list items are no controls, so the page never sets these fields: they are the list's items (on, suspend, off)
      _liOn = _rbFindInFilesStatus.Items[0];
      _liSuspend = _rbFindInFilesStatus.Items[1];
      _liOff = _rbFindInFilesStatus.Items[2];
    }

    protected void Page_Load(object sender, EventArgs e)
    {
      // Runs on every request, postbacks included, before any control is filled or any save
      // handler runs.
      Helpers.RequireRepositoryAdmin();
      
      //  initialize UI controls...
      if (!IsPostBack)
      {
        _vwlCC.Text = string.Format("Find in Files Status - {0}", Helpers.RepName(RepID));
        // Status is read only on first load. On postbacks the selection comes from view state and
        // posted values, so the admin's choice isn't overwritten before _btnSave_Click reads it.
        RefreshControlRepositoryIndexInfo(RepID);
      }

      if (_btnSave.Enabled)
      {
        try { Convert.ToInt32(_rbFindInFilesStatus.SelectedItem.Value); }
        catch { }
      }
    } // Page_Load()

    protected void _btnSave_Click(object sender, EventArgs e)
    {
      // -1 is a sentinel for no valid selection. If the selected value is missing or doesn't
      // convert, the catch leaves it in place and nothing is sent.
      RepositoryIndexInfo.RepositoryIndexStatus nNewRepIndexStatus = (RepositoryIndexInfo.RepositoryIndexStatus)(-1);

      //  STATE: no save change made 
      try { nNewRepIndexStatus = RepositoryIndexInfo.ConvertIntToRepositoryIndexStatus(Convert.ToInt32(_rbFindInFilesStatus.SelectedItem.Value)); }
      catch { }

      if (nNewRepIndexStatus != (RepositoryIndexInfo.RepositoryIndexStatus)(-1))
      {
        //  update repository state changes
        VaultPluginClientLib.VaultIndexService.RepositoryIndexStateChange rsc = new VaultPluginClientLib.VaultIndexService.RepositoryIndexStateChange();
        rsc.RepID = RepID;
        rsc.IndexStatus = nNewRepIndexStatus;
        // Purging existing index data is requested only when turning indexing off; for On or
        // Suspend the checkbox is ignored.
        rsc.PurgeExistingData = (nNewRepIndexStatus == RepositoryIndexInfo.RepositoryIndexStatus.Off) ? _chkPurgeData.Checked : false;

        // The service takes an array of changes, and this page always sends exactly one, for the
        // current repository.
        List<VaultPluginClientLib.VaultIndexService.RepositoryIndexStateChange> lstRepositoryIndexStateChanges = new List<VaultPluginClientLib.VaultIndexService.RepositoryIndexStateChange>(1);
        lstRepositoryIndexStateChanges.Add(rsc);

        Guid gdSecurityToken = Helpers.GetSecurityToken("SecurityToken");

        //  Call Web Service to change the repository state
        VaultPluginClientLib.VaultIndexService.VaultIndexService vpvis = new VaultPluginClientLib.VaultIndexService.VaultIndexService();
        vpvis.Url = Helpers.GetVaultIndexServiceURL(Request);

        int nReturn = 1;
        try
        {
          nReturn = vpvis.ChangeRepositoryIndexState(gdSecurityToken, lstRepositoryIndexStateChanges.ToArray());

          if (nReturn == VaultHTTPErrors.NOERROR)
          {
            ShowFeedbackMessage(FeedbackMessageType.Information, "The request to change settings have been sent to the Index Server.  It may take a moment before the change is seen.  If you encounter a problem saving this setting, please check the Index Server log file for additional information.");
            // Clearing the box after success means a later save won't purge again unless the admin
            // ticks it anew.
            _chkPurgeData.Checked = false; // revert checkbox back to off
          }
          else
          {
            string errMsg = string.Format("An error occurred updating the Find in Files for {0}. [{1}]", Helpers.RepName(rsc.RepID), VaultServiceAPISystem.GetErrorString(nReturn));
            VaultServiceAPISystem.LogMessage(VaultServiceBase.VaultLogEntryType.Failure, errMsg);
            ShowErrorMessage(errMsg);
          }

          // Reached both on success and on an error code from the service. Only an exception skips
          // it, and the catch hides the button as well.
          _btnSave.Visible = false; // hide save button after we try to update
          _lblFindInFileStatusMsgHeader.Visible = _lblFindInFileStatusMsg.Visible = false;
        }
        catch (Exception exc)
        {
          string soapErrorMessage = string.Empty;
          if (exc is SoapException)
          {
            // For a SoapException the server-side message is pulled out for the log and the
            // display; other exceptions leave it empty here.
            soapErrorMessage = SoapExceptions.GetSoapExceptionErrorMessage(exc);
          }

          // The log entry names the service URL, or a placeholder when none was set, along with
          // the repository name.
          VaultServiceAPISystem.LogMessage(VaultServiceBase.VaultLogEntryType.Failure,
                                           exc,
                                           "An error occurred updating the Find in Files on {0} for Repository {1}. {2}",
                                           !String.IsNullOrEmpty(vpvis.Url) ? vpvis.Url : "http://???",
                                           Helpers.RepName(rsc.RepID),
                                           soapErrorMessage);
          // When no SOAP message was found, the exception's own message is shown instead.
          if (soapErrorMessage.Length == 0)
          {
            soapErrorMessage = exc.Message;
          }

          ShowErrorMessage(string.Format("An error occurred updating the Find in Files for some of the repositories. {0}", soapErrorMessage));
          _btnSave.Visible = false;
        }
      }
    } // _btnSave_Click()
  } // FindInFilesPage class
} // VaultService.Admin namespace
