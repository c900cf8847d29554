/*
 * Shows one shelveset's details, chosen by owner, shelveset id and repository in the query string.
 * On first load it lists the owner's shelvesets in the repository, finds the one with the matching
 * id and fetches its details by name. It then builds the caption and work item text, sorts the
 * items and binds them to the grid. Binding raises RowDataBound, which turns the footer into
 * comment and work item cells, so m_shelvesetDetails and _workItems must be set before DataBind.
 * WriteDiffLink and GetQueryArgs build links to the diff page from the same ids.
 */
using System;
using System.Collections;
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
  ///		Summary description for Shelveset.
  /// </summary>
  public class ShelvesetDetails : VaultPage
  {
    // Sorts shelveset items by change type first, then by repository path.
    class ShelvesetItemComparer : IComparer
    {
      // Compare method.
      public int Compare(object one, object two)
      {
        // Items with Type 2 sort first, then Type 5, then all others, with ties ordered by
        // repository path; types 1, 5 and 2 come out as 2, 5, 1. Arguments that aren't
        // ShelvesetItem compare equal.
        if (one is ShelvesetItem && two is ShelvesetItem)
        {
          ShelvesetItem tone = (ShelvesetItem)one;
          ShelvesetItem ttwo = (ShelvesetItem)two;

          if (tone.Type == 2 && ttwo.Type != 2)
          {
            return -1;
          }
          else if (tone.Type != 2 && ttwo.Type == 2)
          {
            return 1;
          }
          else if (tone.Type == 5 && ttwo.Type != 5)
          {
            return -1;
          }
          else if (tone.Type != 5 && ttwo.Type == 5)
          {
            return 1;
          }

          return RepositoryPath.Compare(tone.RepositoryPath, ttwo.RepositoryPath);
        }
        return 0;
      }
    }

    protected CustomCaption cc1;
    protected GridView GridViewShelvesetItems;

    // private members variable
    VaultLib.ShelvesetDetails m_shelvesetDetails;

    /// <summary>
    /// Parsed from the query string on first load only, and left at 0 when a parameter is missing.
    /// GetQueryArgs reads these.
    /// </summary>
    int shelvesetownerID;
    int shelvesetID;
    int repID;

    /// <summary>
    /// Comma-separated work item text for the footer. It stays empty when the shelveset has no bug
    /// ids, which leaves the footer's work item cell out.
    /// </summary>
    string _workItems = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
      Page.Title = "Shelveset Details";

      if (!IsPostBack)
      {
        if (Page.Request.QueryString["uid"] != null)
        {
          shelvesetownerID = int.Parse(Page.Request.QueryString["uid"]);
        }

        if (Page.Request.QueryString["ssid"] != null)
        {
          shelvesetID = int.Parse(Page.Request.QueryString["ssid"]);
        }

        if (Page.Request.QueryString["repid"] != null)
        {
          repID = int.Parse(Page.Request.QueryString["repid"]);
        }

        ShelvesetSummary[] vshelvesetSummaries = null;

        // The details call needs the shelveset's name, so the owner's list is searched by id
        // first.
        int iReturn = VaultServiceAPI.GetShelveSetList(shelvesetownerID, repID, ref vshelvesetSummaries);

        if (iReturn == 0 && vshelvesetSummaries != null)
        {
          bool boldandunused = false;
          foreach (ShelvesetSummary ss in vshelvesetSummaries)
          {
            if (ss.ShelvesetId == shelvesetID)
            {
              VaultLib.ShelvesetDetails vshelvesetDetails = null;
              iReturn = VaultServiceAPI.GetShelveSetDetails(Helpers.LoggedInUserID(), shelvesetownerID, repID, ss.Name, ref vshelvesetDetails);

              if (iReturn == 0)
              {
                m_shelvesetDetails = vshelvesetDetails;

                cc1.Text = string.Format("Shelveset Name: {0} | Creator: {1} | Date: {2}", HttpUtility.HtmlEncode(vshelvesetDetails.Name), vshelvesetDetails.CreatorLogin, vshelvesetDetails.ShelveDate.ToShortDateString() + " " + vshelvesetDetails.ShelveDate.ToShortTimeString());

                string workitems = "";

                // Under Vault Pro each id becomes a link to its item in the work item site.
                // Otherwise ids stay plain text, so ids 12 and 40 give "12, 40".
                if (vshelvesetDetails.BugIds != null && vshelvesetDetails.BugIds.Length > 0)
                {
                  foreach (int workitemid in vshelvesetDetails.BugIds)
                  {
                    if (Brander.IsVaultPro())
                    {
                      workitems += string.Format("{0}<a target=\"_blank\" href=\"/{1}/ShowItem.aspx?pid=0&itemid={2}\">{3}</a>",
                                                 workitems == string.Empty ? "" : ", ", 
                                                 Brander.VirtualWorkItemDirName,
                                                 workitemid,
                                                 workitemid);
                    }
                    else
                    {
                      workitems += string.Format("{0}{1}",
                                                 workitems == string.Empty ? "" : ", ",
                                                 workitemid);
                    }
                  }

                  _workItems = workitems;
                }

                ArrayList itemCollection = new ArrayList(m_shelvesetDetails.Items);
                itemCollection.Sort(new ShelvesetItemComparer());

                GridViewShelvesetItems.DataSource = itemCollection;
                GridViewShelvesetItems.DataBind();

                // Set only after a successful bind. In every other case, including a details
                // error, the id message below is shown too.
                boldandunused = true;
                break;
              }
              else
              {
                ShowErrorMessage("Could not find shelveset " + Helpers.ErrorMessage(iReturn));
                break;
              }
            }
          }
          if (!boldandunused)
          {
            ShowErrorMessage("Could not find shelveset with the id " + shelvesetID);
          }
        } // if (vshelvesetSummaries)
        else
        {
          // A zero return with a null list is reported as the owner having no shelvesets here.
          if (iReturn != 0)
          {
            ShowErrorMessage("Could not find shelvesets " + Helpers.ErrorMessage(iReturn));
          }
          else
          {
            ShowErrorMessage("Could not find any shelvesets for the uid " + shelvesetownerID);
          }
        }
      }
    }

    /// <summary>
    /// Collapses the footer into one cell holding the HTML-encoded comment, with newlines turned
    /// into &lt;br&gt;, spanning every column. When there are work items, the comment keeps 3
    /// columns and a second cell spans the rest, for example 3 and 3 of 6.
    /// </summary>
    protected void RowDataBound(Object sender, GridViewRowEventArgs e)
    {
    	if (e.Row.RowType == DataControlRowType.Footer)
    	{
    		// get the number of columns
    		int cellCount = e.Row.Cells.Count;

    		// remove the extra cells
    		for (int index = cellCount - 1; index >= 1; index--)
    		{
    			// Removing from the end keeps the lower indexes stable while cells are removed.
    			e.Row.Cells.RemoveAt(index);
    		}

    		// set the column span to fill the row.
    		e.Row.Cells[0].Text = "<b>Comment:</b> " + HttpUtility.HtmlEncode(m_shelvesetDetails.Comment).Replace("\n", "<br>");
    		e.Row.Cells[0].ColumnSpan = cellCount;

        // if we have work items in the shelveset, then add them.
        if (!string.IsNullOrEmpty(this._workItems))
        {
          e.Row.Cells[0].ColumnSpan = 3;

          // Add the new cell.
          e.Row.Cells.AddAt(1, new TableCell());

          e.Row.Cells[1].Text = "<b>Work Items</b>: " + _workItems;
          e.Row.Cells[1].ColumnSpan = cellCount - 3;
        }
    	}
    }

    public string WriteDiffLink(int SSItemID, bool CanDiff, string Details)
    {
      // Write a link to the diff page, with the appropriate arguments
      if(CanDiff)
      {
        // Only items that can be diffed get a link; the others return just their Details text.
        return("<a href='"
          + GetQueryArgs(SSItemID)
          + "'>" + Details + "</a>");
      }
      else
      {
        return(Details);
      }
    }

    // Return a string containing the query arguments for the diff page
    // given SSItemID as the item to diff
    public string GetQueryArgs(int ssItemID)
    {
      // Repository 1, shelveset 7, owner 3 and item 9 give
      // "VaultDiff.aspx?repid=1&ssid=7&uid=3&ssItemID=9".
      return "VaultDiff.aspx?repid=" + repID + "&ssid=" + shelvesetID + "&uid=" + shelvesetownerID + "&ssItemID=" + ssItemID;
    }
  }
} // VaultService.VaultWeb namespace
