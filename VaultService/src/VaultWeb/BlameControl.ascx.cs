/*
 * Shows a per-line blame for one version of a repository file, taking the repository, path,
 * version and number of earlier versions to include from the query string. VaultServiceAPI.Blame
 * returns nodes, each covering a run of lines and naming the version they came from. The file at
 * the resolved end version is fetched locally so each run's text can be shown beside its line
 * numbers. Runs go to the blame grid, one node per originating version goes to the summary grid,
 * and the local copy is then deleted.
 */
using System;
using System.Web;
using System.Collections;
using System.Web.UI;
using System.Linq;
using System.Web.UI.WebControls;
using VaultServiceAPILib;
using VaultLib;
using System.Text;
using System.IO;


namespace VaultService.VaultWeb
{
  /// <summary>
  ///		Summary description for BlameControl.
  /// </summary>
  public class BlameControl : System.Web.UI.UserControl
  {
    protected Label LabelError;
    protected DataGrid DataGridSummary;
    protected DataGrid DataGridBlame;
    protected VaultWebLib.CustomCaption cc1;

    private void Page_Load(object sender, System.EventArgs e)
    {
      int repid = int.Parse(Request.QueryString["repid"]);
      string strPath = Request.QueryString["path"];
      int iversion = int.Parse(Request.QueryString["version"]);
      int iincludedversions = int.Parse(Request.QueryString["includedversions"]);

      int userid = VaultServiceAPISystem.GetSessionUserID();

      System.Collections.ArrayList vblamenodes = new System.Collections.ArrayList();

      // The included count is passed negated as the start, and both bounds go by ref, so
      // endversion afterward is the version whose file is fetched.
      long startversion = -iincludedversions;
      long endversion = iversion;
      int iReturn = VaultServiceAPI.Blame(repid, userid, strPath,
        ref startversion, ref endversion,
        ref vblamenodes);

      // This return code is handled as the path naming a folder, and nothing else is shown.
      if (iReturn == 1205)
      {
        LabelError.Text = "The object at " + HttpUtility.HtmlEncode(strPath) + " is a folder.  Blame can only be used on files.";
        return;
      }

      cc1.Text = HttpUtility.HtmlEncode(strPath);

      // Otherwise, get the file and process
      string strFullName = VaultServiceAPI.GetFileForWeb(userid, repid, strPath, (int)endversion, null);

      if (!System.IO.File.Exists(strFullName))
      {
        LabelError.Text = "Version " + iversion + " of " + HttpUtility.HtmlEncode(strPath) + " could not be loaded.";
        return;
      }

      VaultLib.FileOfLines vfolfile = new FileOfLines(strFullName);

      // Bind to controls
      ArrayList blamedisplayitems = new ArrayList();

      Hashtable hashnodes = new Hashtable();

      foreach (VaultBlameNode vnode in vblamenodes)
      {
        // Nodes with originating version 0 are left out of both grids.
        if (vnode.OriginatingVersion != 0)
        {
          // The linenum goes down the right hand side.  The ints end with a CRLF, and then the trimmed is pulled out and displayed
          // The chunk goes in the middle, and it goes chunk, CRLF, chunk, ... In order to match up the item with the linenums next to it,
          // It needs to start with a CRLF

          BlameDisplayItem vitem = new BlameDisplayItem();
          vitem.BlameNode = vnode;

          StringBuilder sblines = new StringBuilder();

          // FirstLine is a zero-based index into the file's lines and is shown one-based. For
          // FirstLine 4 and CountLines 3 the text is "5\r\n6\r\n7", with no trailing line break.
          for (int i = vnode.FirstLine; i <= vnode.FirstLine + vnode.CountLines - 1; i++)
          {
            sblines.AppendFormat("{0}", i + 1);

            if (i != ((vnode.FirstLine + vnode.CountLines) - 1))
            {
              sblines.AppendFormat("\r\n");
            }
          }

          vitem.Lines = sblines.ToString();

          StringBuilder vstrb = new StringBuilder();

          for (int i = vnode.FirstLine; i <= vnode.FirstLine + vnode.CountLines - 1; i++)
          {
            FileLine vline = vfolfile.m_lines[i];
            if (vline.m_text == "")
            {
              vstrb.Append("\r\n&nbsp;");
            }
            else
            {
              vstrb.AppendFormat("\r\n{0}", HttpUtility.HtmlEncode(vline.m_text));
            }
          }

          vitem.Chunk = vstrb.ToString();

          // Only the first node seen for each originating version is kept for the summary, so a
          // version behind several runs appears once.
          if (!hashnodes.ContainsKey(vnode.OriginatingVersion))
          {
            hashnodes[vnode.OriginatingVersion] = vnode;
          }

          blamedisplayitems.Add(vitem);
        }
      }

      this.DataGridBlame.DataSource = blamedisplayitems;
      this.DataGridBlame.DataBind();

      // Add total items
      this.DataGridSummary.DataSource = hashnodes.Values;
      this.DataGridSummary.DataBind();

      // Delete the local copy
      File.Delete(strFullName);

    }


    #region Web Form Designer generated code


    //NOTE: The following procedure is required by the Web Form Designer
    //It can be modified using the Web Form Designer.  
    //DO NOT MODIFY IT USING THE CODE EDITOR.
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


  } // BlameControl class
} // VaultService.VaultWeb namespace
