/*
 * Lists the history of a repository item or folder named by the File query value, one grid row per
 * history entry. Page_Load splits File into a repository id and a path, sets the caption, fetches
 * the entries with GetHistoryForWeb and binds them; any error is shown in LabelError. The other
 * public methods are called from the grid's bindings for each row. The visibility tests decide
 * which links appear, the URL builders link to the GetFile, VaultDiff, Blame and
 * TransactionDetails pages, and PrintAction turns an entry's type code and extra info into action
 * text. The URL builders share GetItemPath to work out each row's own path.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using VaultLib;
using VaultServiceAPILib;
using VaultWebLib;

namespace VaultService.VaultWeb
{
	public class HistoryGrid : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.Label LabelError;
        protected System.Web.UI.WebControls.DataGrid DataGridHistoryItems;
        protected string _strFileAndRepID = string.Empty;
        protected string _strPath = string.Empty;
        protected int _nRepID;
        protected CustomCaption cc1;

        private void Page_Load(object sender, System.EventArgs e)
        {
			try
			{
                // get the file path
                _strFileAndRepID = Request.QueryString["File"];
                string strRepID = string.Empty;
                _strPath = string.Empty;
                _nRepID = 0;
                int nDelimPos;

                if (_strFileAndRepID != null)
                {
                    // A value that does not start with $ must have the form <repid>$<path>. For
                    // example, "3$/src/a.cs" gives repid "3" and path "$/src/a.cs", because the
                    // substring keeps the $. If there is no $ at all, IndexOf returns -1,
                    // Substring throws, and the outer catch shows the message.
                    if (_strFileAndRepID.StartsWith("$") == false)
                    {
                        // parse <repid>$<path>
                        nDelimPos = _strFileAndRepID.IndexOf("$");
                        strRepID = _strFileAndRepID.Substring(0, nDelimPos);
                        _strPath = _strFileAndRepID.Substring(nDelimPos);
                        
                        if (strRepID != string.Empty)
                        {
                            try
                            {
                                // A repid part that is not a whole number falls back to repository
                                // 1 instead of failing.
                                _nRepID = int.Parse(strRepID);
                            }
                            catch
                            {
                                _nRepID = 1;
                            }
                        }
                    }
                    else if (_strFileAndRepID.StartsWith("$"))
                    {
                        // A bare path such as "$/src" is taken to be in repository 1.
                        _nRepID = 1;
                        _strPath = _strFileAndRepID;
                    }
                }
                else
                {
                    // Without a File value the page shows the history of the root, $, in
                    // repository 1.
                    _nRepID = 1;
                    _strPath = "$";
                }
                // update page caption
                this.cc1.Text = HttpUtility.HtmlEncode(_strPath);

                int nSessionUserID = VaultServiceAPISystem.GetSessionUserID();
                VaultHistoryItem[] vHiItems = null;
                // vHiItems is filled through ref. A result of 0 means success; any other code is
                // turned into text for both the log and LabelError.
                int nGetError = VaultServiceAPILib.VaultServiceAPI.GetHistoryForWeb(nSessionUserID, _nRepID, _strPath, ref vHiItems);
                if (nGetError == 0)
                {
                    this.DisplayHistoryItems(_nRepID, _strPath, vHiItems);
                }
                else
                {
					VaultServiceAPISystem.LogMessage(VaultServiceBase.VaultLogEntryTypeConstants.vltERROR, VaultServiceAPISystem.GetErrorString(nGetError)); 
                    LabelError.Text = string.Format(WebResources.WebErrors.GetString("UnableToGetHistory"), VaultServiceAPISystem.GetErrorString(nGetError));
                }
			}
			catch(Exception ex)
			{
                LabelError.Text = ex.Message;
			}
        }

        /// <summary>
        /// The path of a row's item: the shown item itself, or the child of the shown folder that the
        /// row names (a folder's history holds its children's rows too).
        /// </summary>
        private string GetItemPath(VaultHistoryItem vHiItem)
        {
            return (string.Compare(vHiItem.Name, RepositoryPath.GetLeafName(_strPath), true) == 0) ? _strPath : RepositoryPath.Combine(_strPath, vHiItem.Name);
        }

        /// <summary>
        /// Bound from the grid; a null row or a folder's row yields an empty link (GetFile serves files
        /// only), and any non-null value must be a VaultHistoryItem or the cast throws.
        /// </summary>
        public string GetFileURL(Object o)
        {
            if (o != null && ((VaultHistoryItem)o).Type == 2)
            {
                VaultHistoryItem vHiItem = (VaultHistoryItem)o;
                return string.Format("GetFile.aspx?repid={0}&path={1}&version={2}",
                                                _nRepID, 
                                                HttpUtility.UrlEncode(GetItemPath(vHiItem)), 
                                                vHiItem.Version.ToString());
            }
            return string.Empty;
        }

        public bool IsBlameVisible(Object o)
        {
            // Unlike the other tests, this one receives a boxed ushort rather than a history item.
            // Unboxing throws InvalidCastException if the binding passes any other type, even an
            // int. It returns true only for the value 2.
            ushort nRequestType = (ushort)o;
            const ushort nHitItemTypeRequest = 2;
            return nRequestType == nHitItemTypeRequest;
        }

        public bool IsDiffVisible(Object o)
        {
            VaultHistoryItem vHiItem = (VaultHistoryItem)o;
            // Diff needs a file row that has an earlier version, because GetDiffURL uses Version -
            // 1 as the baseline.
            return vHiItem.Type == 2 && 
                vHiItem.Version > 1;
        }
        
        public bool IsDetailsVisible(Object o)
        {
            VaultHistoryItem vHiItem = (VaultHistoryItem)o;
            // Shown for file rows tied to a transaction. TxID 0 means there is none, matching the
            // empty link from GetTransactionDetailUrl.
            return vHiItem.Type == 2 && 
                vHiItem.TxID >= 1;
        }

        public string GetDiffURL(object o)
        {
            if (o != null)
            {
                VaultHistoryItem vHiItem = (VaultHistoryItem) o;
                // Builds a link for any non-null row, file or folder; whether it appears is left
                // to IsDiffVisible. The repid and the encoded path run together as <repid>$<path>,
                // the form Page_Load parses. For example, repository 3, path $/a.txt and version 5
                // give File=3%24%2fa.txt, then Object, then Version=5&Baseline=4.
                return string.Format("VaultDiff.aspx?File={0}{1}&Object={2}&Version={3}&Baseline={4}",
                                                _nRepID,
                                                HttpUtility.UrlEncode(GetItemPath(vHiItem)),
                                                vHiItem.ID,
                                                vHiItem.Version,
                                                vHiItem.Version - 1);
            }
            return string.Empty;
        }


        public string GetBlameURL(Object o)
        {
            if (o != null)
            {
                VaultHistoryItem vHiItem = (VaultHistoryItem)o;
                // Like GetDiffURL, this has no type test. The path comes from GetItemPath, so in a
                // folder's history the link points at the child named by the row, not at the
                // folder.
                return string.Format("Blame.aspx?repid={0}&path={1}&version={2}&includedversions={3}",
                                                _nRepID,
                                                HttpUtility.UrlEncode(GetItemPath(vHiItem)),
                                                vHiItem.Version,
                                                20);
                    }   // 20 is the maximum version back to display at initial load time
            return string.Empty;
        }

        public string GetTransactionDetailUrl(object o)
        {
            if (o == null)
            {
                return string.Empty;
            }

            VaultHistoryItem vHiItem = (VaultHistoryItem)o;
            // A TxID of 0 gives no link. The link carries repid and txid, the two query values
            // HistoryDetailsGrid reads.
            if (vHiItem.TxID == 0)
            {
                return string.Empty;
            }

            return string.Format( "TransactionDetails.aspx?repid={0}&txid={1}",
                                            _nRepID,
                                            vHiItem.TxID);
        }

        private void DisplayHistoryItems(int repID, string path, VaultHistoryItem[] vHiItems) 
        { 
			// Only the array is bound; repID and path are not used.
			DataGridHistoryItems.DataSource = vHiItems;
			DataGridHistoryItems.DataBind();
		
		}

        public string PrintAction(object o) 
        { 
            VaultHistoryItem VaultHItem = (VaultHistoryItem)o;
            string strAction;

            // Each HistItemType code maps to localized phrases from HistoryStrings, combined with
            // MiscInfo1 and MiscInfo2, whose roles differ by case. For 20, MiscInfo2 comes first
            // and MiscInfo1 follows the From word. For 40, MiscInfo1 is the item and the Share
            // word stands where a source would be.
            switch (VaultHItem.HistItemType)
            {
                case 10: // added
                    strAction = string.Format("{0} {1}", WebResources.HistoryStrings.GetString("ActionAdded"), VaultHItem.MiscInfo1);
                    break;
                case 20: // branched
                    strAction = string.Format("{0} {1} {2} {3}", WebResources.HistoryStrings.GetString("ActionBranchedItem"), 
                                                       VaultHItem.MiscInfo2, 
                                                       WebResources.HistoryStrings.GetString("From"),
                                                       VaultHItem.MiscInfo1);
                    break;
                case 40: // branched to
                    strAction = string.Format("{0} {1} {2} {3}", WebResources.HistoryStrings.GetString("ActionBranchedItem"), 
                                                       VaultHItem.MiscInfo1, 
                                                       WebResources.HistoryStrings.GetString("From"),
                                                       WebResources.HistoryStrings.GetString("Share"));
                    break;
                case 30: // branched from parent
                    strAction = string.Format("{0} {1} {2}", WebResources.HistoryStrings.GetString("ActionBranchedItem"),
                                                       WebResources.HistoryStrings.GetString("From"), 
                                                       VaultHItem.MiscInfo1);
                    break;
                case 50: // branched from share
                    strAction = string.Format("{0} {1} {2}", WebResources.HistoryStrings.GetString("ActionBranchedItem"),
                                                       WebResources.HistoryStrings.GetString("From"), 
                                                       WebResources.HistoryStrings.GetString("Share"));
                    break;
                case 60: // checked in
                    strAction = WebResources.HistoryStrings.GetString("ActionCheckIn");
                    break;
                case 70: // created
                    strAction = WebResources.HistoryStrings.GetString("ActionCreated");
                    break;
                case 80: // deleted
                    strAction = string.Format("{0} {1}", WebResources.HistoryStrings.GetString("ActionDeleted"), VaultHItem.MiscInfo1);
                    break;
                case 90: // labeled
                    strAction = string.Format("{0} {1} ", WebResources.HistoryStrings.GetString("ActionLabeled"), VaultHItem.MiscInfo1);
                    break;
                case 120: // moved from
                    // Moved from and moved to both put MiscInfo1 first and MiscInfo2 after the
                    // From or To word.
                    strAction = string.Format("{0} {1} {2} {3}", WebResources.HistoryStrings.GetString("ActionMovedFrom"), VaultHItem.MiscInfo1, WebResources.HistoryStrings.GetString("From"), VaultHItem.MiscInfo2);
                    break;
                case 130: // moved to
					strAction = string.Format("{0} {1} {2} {3}", WebResources.HistoryStrings.GetString("ActionMovedTo"), VaultHItem.MiscInfo1, WebResources.HistoryStrings.GetString("To"), VaultHItem.MiscInfo2);
                    break;
                case 140: // obliterated
                    strAction = string.Format("{0} {1}", WebResources.HistoryStrings.GetString("ActionObliterated"), VaultHItem.MiscInfo1);
                    break;
                case 150: // pinned
                    strAction = string.Format("{0} {1} {2} {3}", WebResources.HistoryStrings.GetString("ActionPinned"), VaultHItem.MiscInfo1, WebResources.HistoryStrings.GetString("AtVersion"), VaultHItem.MiscInfo2);
                    break;
                case 160: // property modified
                    try
                    {
                        // MiscInfo1 holds comma-separated entries of the form letter:number, where
                        // E is an end-of-line setting and M a file type. For example,
                        // "E:-100,M:-1" skips the first entry, since -100 marks it as unset. The
                        // second is rendered from the FileType, changedTo and UseSystemDefault
                        // strings.
                        string strTemp = VaultHItem.MiscInfo1;
                        string[] strSep = VaultHItem.MiscInfo1.Split(',');
                        string strProp = string.Empty;
                        string strValue = string.Empty;
                        string[] strEOL, strMergeableOption;
                        strEOL = null;
                        strMergeableOption = null;
                        strAction = "";
                        if (strSep != null)
                        {
                            strEOL = new string[strSep.Length];
                            strMergeableOption = new string[strSep.Length];
                            for(int j =0; j<strSep.Length; j++)
                            {
                                string[] strEOLCode = strSep[j].Split(':');
                                // An entry without a colon or with a non-numeric value throws
                                // here, as does a null MiscInfo1. The catch below then replaces
                                // the whole text with PropertyChanged.
                                if (int.Parse(strEOLCode[1]) == -100)
                                {
                                    strEOL[j] = null;
                                    strMergeableOption[j] = null;
                                }
                                else
                                {
                                    // A letter other than E or M leaves the label null, so that
                                    // entry is dropped from the text.
                                    if (strEOLCode[0] == "E")
                                    {
                                        strEOL[j] = WebResources.HistoryStrings.GetString("EOLConversion");
                                        switch (int.Parse(strEOLCode[1]))
                                        {
                                            case (int)VaultServiceBase.CRLFStyleTypeConstants.vltCR:
                                                strMergeableOption[j] = WebResources.HistoryStrings.GetString("CR");
                                                // continue moves the for loop on to the next entry.
                                                // A number that matches no case leaves the option
                                                // null while the label is set, so the entry prints
                                                // with an empty value after changedTo.
                                                continue;
                                            case (int)VaultServiceBase.CRLFStyleTypeConstants.vltCRLF:
                                                strMergeableOption[j] = WebResources.HistoryStrings.GetString("CRLF");
                                                continue;
                                            case (int)VaultServiceBase.CRLFStyleTypeConstants.vltLF:
                                                strMergeableOption[j] = WebResources.HistoryStrings.GetString("LF");
                                                continue;
                                            case (int)VaultServiceBase.CRLFStyleTypeConstants.vltNative:
                                                strMergeableOption[j] = WebResources.HistoryStrings.GetString("Native");
                                                continue;
                                            case (int)VaultServiceBase.CRLFStyleTypeConstants.vltNone:
                                                strMergeableOption[j] = WebResources.HistoryStrings.GetString("None");
                                                continue;
                                        }
                                    }
                                    else if (strEOLCode[0] == "M")
                                    {
                                        strEOL[j] = WebResources.HistoryStrings.GetString("FileType");
                                        switch (int.Parse(strEOLCode[1]))
                                        {
                                            case (int)VaultServiceBase.VaultMergeObjectTypeConstants.vltNotMergeable:
                                                strMergeableOption[j] = WebResources.HistoryStrings.GetString("Binary");
                                                continue;
                                            case (int)VaultServiceBase.VaultMergeObjectTypeConstants.vltMergeableText:
                                                strMergeableOption[j] = WebResources.HistoryStrings.GetString("Mergeable");
                                                continue;
                                            case -1:
                                                strMergeableOption[j] = WebResources.HistoryStrings.GetString("UseSystemDefault");
                                                continue;
                                        }
                                    }
                                }
                            }
                        }
                        // Joins every entry that has a label, each followed by a space. If every
                        // entry was skipped, the action text is empty.
                        for(int j=0; j<strEOL.Length; j++)
                        {
                            if (strEOL[j] != null)
                                strAction = strAction + 
                                    string.Format("{0} {1} {2} ", strEOL[j], WebResources.HistoryStrings.GetString("changedTo"), strMergeableOption[j]);
                        }
                    }
                    catch
                    {
                        strAction = WebResources.HistoryStrings.GetString("PropertyChanged");
                    }
                    break;
                case 170: // renamed item
                    strAction = string.Format("{0} {1} {2} {3} {4}", WebResources.HistoryStrings.GetString("ActionRenamedItem"),WebResources.HistoryStrings.GetString("From"), VaultHItem.MiscInfo2, WebResources.HistoryStrings.GetString("To"), VaultHItem.MiscInfo1);
                    break;
                case 180: // renamed
                    strAction = string.Format("{0} {1} {2} {3}", WebResources.HistoryStrings.GetString("ActionRenamed"), VaultHItem.MiscInfo2, WebResources.HistoryStrings.GetString("To"), VaultHItem.MiscInfo1);
                    break;
                case 230: // rollback
                    strAction = WebResources.HistoryStrings.GetString("ActionRollback");
                    break;
                case 190: // shared
                    strAction = string.Format("{0} {1} {2} {3}", WebResources.HistoryStrings.GetString("ActionShared"), VaultHItem.MiscInfo1, WebResources.HistoryStrings.GetString("As"), VaultHItem.MiscInfo2);
                    break;
                case 210: // undeleted
                    strAction = string.Format("{0} {1}", WebResources.HistoryStrings.GetString("ActionUndeleted"), VaultHItem.MiscInfo1);
                    break;
                case 220: // unpinned
                    strAction = string.Format("{0} {1} {2} {3}", WebResources.HistoryStrings.GetString("ActionUnPinned"), VaultHItem.MiscInfo1, WebResources.HistoryStrings.GetString("FromVersion"), VaultHItem.MiscInfo2);
                    break;
                case 200: // snapshot
                    strAction = string.Format("{0} {1} ", WebResources.HistoryStrings.GetString("ActionSnapshot"), VaultHItem.MiscInfo1);
                    break;
                case 201: // snapshot to
                    string strTargetName = string.Empty;
                    if (VaultHItem.MiscInfo2 != null)
                    {
                        // Only the last /-separated part of MiscInfo2 is shown, so
                        // "$/snapshots/v1" shows as v1. A null MiscInfo2 leaves the name empty.
                        string[] strComponents = VaultHItem.MiscInfo2.Split('/');
                        strTargetName = strComponents[strComponents.Length - 1];
                    }
                    strAction = string.Format("{0} {1} {2} {3}", WebResources.HistoryStrings.GetString("ActionSnapshot"), VaultHItem.MiscInfo1, WebResources.HistoryStrings.GetString("As"), strTargetName);
                    break;
                case 202: // snapshot from
                    strAction = string.Format("{0} {1} {2} ", WebResources.HistoryStrings.GetString("ActionSnapshot"), WebResources.HistoryStrings.GetString("From"), VaultHItem.MiscInfo1); 

                    break;
                default:
                    strAction = WebResources.HistoryStrings.GetString("ActionUnknown");
					break;
			}
			// The result of every branch, including MiscInfo text taken from the history, is
			// HTML-encoded once here. The phrases therefore must not contain markup of their own.
			return HttpUtility.HtmlEncode(strAction);
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			// Attaches Page_Load to the Load event before base.OnInit runs.
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
