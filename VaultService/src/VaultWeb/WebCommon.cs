/*
 * Shared helpers for the web pages. They read the logged-in user, write bare HTML header, error
 * and footer blocks, log out, and decide paths and links for history entries. Both GetTxHistory
 * overloads open a version history query for a folder over the last given number of days, fetch
 * every row, then fetch each transaction's detail and dispose the query. RecentCheckinItem pairs
 * one history row with its detail collection for display binding.
 */
using System;
using System.Collections.Generic;

using System.Web;
using System.Web.SessionState;
using System.Web.UI;

using VaultLib;
using VaultServiceBase;
using VaultServiceAPILib;

namespace VaultService.VaultWeb
{
	public class WebCommon 
	{
        public WebCommon() { }

        /// <summary>
        /// The logged-in user's login and e-mail address ("" for what is unknown).
        /// </summary>
        public static void GetUserAndEmail(out string strUser, out string strEmail)
        {
            // Both outputs start empty, so callers get non-null strings even when no user is
            // logged in.
            strUser = String.Empty;
            strEmail = String.Empty;
            VaultUser user = VaultLoginInfo.Current.LoginVaultUser;
            if (user != null)
            {
                strUser = user.Login ?? String.Empty;
                strEmail = user.Email ?? String.Empty;
            }
        }

        /// <summary>
        /// The logged-in user's login.
        /// </summary>
        public static void GetUserAndEmail(out string strUser)
        {
            string strEmail;
            GetUserAndEmail(out strUser, out strEmail);
        }

        /// <summary>
        /// The address the current request came from.
        /// </summary>
        public static string GetClientIP()
        {
            // Relies on HttpContext.Current, so it can only be called while a request is being
            // handled.
            return HttpContext.Current.Request.UserHostAddress;
        }

        public static void ShowHeader(Page page, string title, string heading)
        {
            // The title and heading are HTML-encoded. Only the opening tags are written, so
            // ShowFooter must follow to close body and html, as ShowError does.
            page.Response.Write("<html><head><title>" + HttpUtility.HtmlEncode(title) + "</title></head><body><h1>" + HttpUtility.HtmlEncode(heading) + "</h1>");
        }

        public static void ShowNavBar(Page page)
        {
            page.Response.Write("<p><a href=\"Default.aspx\">Browse Repository</a></p>");
        }

        public static void ShowError(Page page, string message, bool bNavBar)
        {
            ShowHeader(page, "Vault Error", "Vault Error");
            page.Response.Write("<p>" + HttpUtility.HtmlEncode(message) + "</p>");
            if (bNavBar)
            {
                ShowNavBar(page);
            }
            ShowFooter(page);
        }

        public static void ShowFooter(Page page)
        {
            page.Response.Write("</body></html>");
        }

        public static void WebLogout(HttpSessionState session)
        {
            try
            {
                // Any exception from DoLogout reaches the caller.
                VaultServiceAPISystem.DoLogout(session, true);
            }
            catch (Exception exUnknown)
            {
                throw exUnknown;
            }
        }

        /// <summary>
        /// Returns the last status seen. ciItems is always assigned, and is empty when the query
        /// fails or finds no rows.
        /// </summary>
        public static int GetTxHistory(int repid, long rootid, int days, ref RecentCheckinItem[] ciItems)
        {
            List<RecentCheckinItem> items = new List<RecentCheckinItem>();

            int userid = VaultServiceAPISystem.GetSessionUserID();

            VaultHistoryQueryRequest qrReq = new VaultHistoryQueryRequest();

            qrReq.TopID = rootid;

            qrReq.EndDate = VaultDateTime.Now;
            // The window starts at midnight, days before today, and ends now. Called at 15:30 on
            // the 10th with days = 7, it covers 00:00 on the 3rd up to 15:30 on the 10th.
            qrReq.BeginDate = new VaultDateTime(
                qrReq.EndDate.Year,
                qrReq.EndDate.Month,
                qrReq.EndDate.Day).AddDays(-1 * days);

            long ctReqRows = 0;

            VaultIntHistoryQuery iHistQry = null;
            VaultTxHistoryItem firstItem = null;
            int status = VaultServiceAPI.BeginVersionHistoryQuery(repid, userid, 1000, 1, qrReq, out ctReqRows, out iHistQry, ref firstItem);
            if (status == 0 && ctReqRows > 0)
            {
                VaultTxHistoryItem[] vTxHistoryReq = null;
                // The row range is inclusive: rows 0 to ctReqRows - 1 return every counted row.
                status = VaultServiceAPI.GetVersionHistoryQueryItems(iHistQry, 0, ctReqRows - 1, ref vTxHistoryReq);
                if (status == 0)
                {
                    for (int itemIndex = 0; itemIndex < vTxHistoryReq.Length; itemIndex++)
                    {
                        string strTxComment = null;
                        int iTxUserId = 0;
                        string strTxLogin = null;
                        VaultDateTime dtBeginTxDate = VaultDate.EmptyDate();
                        VaultDateTime dtEndTxDate = VaultDate.EmptyDate();
                        VaultTxDetailHistoryItemColl detailHistColl = null;
     
                        // Transactions with status 1009 are left out of the list and the status is
                        // reset. Any other failure stops the loop, returning that status with the
                        // items gathered so far.
                        status = VaultServiceAPI.GetTxItemDetail(repid, userid, vTxHistoryReq[itemIndex].TxID, out dtBeginTxDate, out dtEndTxDate, out iTxUserId, out strTxLogin, out strTxComment, out detailHistColl);
                        if (status == 0)
                        {
                            items.Add(new RecentCheckinItem(vTxHistoryReq[itemIndex], detailHistColl));
                        }
                        else if (status == 1009) // no rows, set status to 0
                        {
                            status = 0; 
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            // The query is disposed whether the fetches succeeded or not.
            if (iHistQry != null)
            {
                iHistQry.Dispose();
            }

            ciItems = items.ToArray();

            return status;
        }

        /// <summary>
        /// Unlike the other overload, the window starts exactly days × 24 hours before now: 15:30
        /// on the 10th with days = 7 begins at 15:30 on the 3rd. With no rows, items and details
        /// are returned as passed in, with status 0.
        /// </summary>
        public static int GetTxHistory(int repid, long rootid, int days, ref VaultTxHistoryItem[] items, ref VaultTxDetailHistoryItemColl[] details)
        {
            VaultIntHistoryQuery iHistQry = null;
            
            VaultDateTime start = VaultDateTime.Now.AddDays(-days);
            long ctReqRows = 0;

            int userid = VaultServiceAPISystem.GetSessionUserID();

            VaultHistoryQueryRequest qrReq = new VaultHistoryQueryRequest();

            qrReq.TopID = rootid;
            qrReq.BeginDate = start;
            qrReq.EndDate = VaultDateTime.Now;
            VaultTxHistoryItem firstItem = null;
            
            int status = VaultServiceAPI.BeginVersionHistoryQuery(repid, userid, 1000, 1, qrReq, out ctReqRows, out iHistQry, ref firstItem);
            if(status != 0)
            {
                return status;
            }
            
            if (ctReqRows > 0)
            {
                // Preallocated with one slot per counted row and passed by ref, so the call fills
                // it or replaces it.
                items = new VaultTxHistoryItem[ctReqRows];
                status = VaultServiceAPI.GetVersionHistoryQueryItems(iHistQry, 0, ctReqRows - 1, ref items);
                if(status != 0)
                {
                    return status;
                }

                // details is parallel to items, one index per transaction.
                details = new VaultTxDetailHistoryItemColl[ctReqRows];
                for (int itemIndex = 0; itemIndex < items.Length; itemIndex++)
                {
                    // A placeholder only; the out argument of GetTxItemDetail overwrites this
                    // slot.
                    details[itemIndex] = new VaultTxDetailHistoryItemColl();
                    string strTxComment = null;
                    int iTxUserId = 0;
                    string strTxLogin = null;
                    VaultDateTime dtBeginTxDate = VaultDate.EmptyDate();
                    VaultDateTime dtEndTxDate = VaultDate.EmptyDate();
              
                    status = VaultServiceAPI.GetTxItemDetail(repid, userid, items[itemIndex].TxID, out dtBeginTxDate, out dtEndTxDate, out iTxUserId, out strTxLogin, out strTxComment, out details[itemIndex]);
                    if (status == 1009) // no items the user may see: the slot is left null and the transaction left out
                    {
                        details[itemIndex] = null;
                        status = 0;
                    }
                    else if (status != 0)
                    {
                        return status;
                    }
                }
            }

            iHistQry.Dispose();

            return 0;
        }

        /// <summary>
        /// Whether the object is still at the path in the repository's current tree. The pages that take a file by its
        /// path (GetFile, Blame, the history) cannot show one deleted or moved since, so no link is made to them.
        /// </summary>
        public static bool IsAtPath(int nRepID, string strPath, long nObjID)
        {
            VaultRepository rep;
            VaultFSObjects fsos;
            int nPinCount;
            ((VaultTreeManager)ApplicationState.Instance["TreeManager"]).GetCurrentTree(nRepID, out rep);
            // Compares the ID of the last object GetObjectsByPath resolves for the path with
            // nObjID. A failed lookup, a missing current tree or a different object at that path
            // gives false.
            return rep != null && rep.GetObjectsByPath(strPath, out fsos, out nPinCount) == 0 && fsos[fsos.Count - 1].ID == nObjID;
        }

        public static string GetPathFromDetails(VaultTxDetailHistoryItem dit)
        {
            int operation = dit.RequestType;
            
            // For this request type, ItemPath1's parent folder (through its last '/') is joined to
            // ItemPath2. For example, "$/a/b" and "c" give "$/a/c". If ItemPath1 has no '/', the
            // prefix is empty and the result is just ItemPath2.
            if (operation == (int)VaultRequestType.vrtAddMoveFolder)
            {
                int i;
                i = dit.ItemPath1.LastIndexOf('/');
                string fullname;
                fullname = dit.ItemPath1.Substring(0, i + 1);
                fullname += dit.ItemPath2;
                return fullname;
            }
            else
            {
                // Other request types use the first non-empty value of ItemPath2, ItemPath1 and
                // Name, in that order.
                if (string.IsNullOrEmpty(dit.ItemPath2) == false)
                {
                    return dit.ItemPath2;
                }
                else
                {
                    if (string.IsNullOrEmpty(dit.ItemPath1) == false)
                    {
                        return dit.ItemPath1;
                    }
                    else
                    {
                        return dit.Name;
                    }
                }
            }
        }
	}

    /// <summary>
    /// Wraps a history row and its details for data binding. Every read-only property reads from
    /// _item, so _item must be non-null when they are used.
    /// </summary>
    public class RecentCheckinItem
    {
        private VaultTxHistoryItem _item;
        private VaultTxDetailHistoryItemColl _detail;

        public VaultTxHistoryItem Item
        {
            get { return _item; }
            set { _item = value; }
        }

        public VaultTxDetailHistoryItemColl Details
        {
            get { return _detail; }
            set { _detail = value; }
        }

        public RecentCheckinItem(VaultTxHistoryItem i, VaultTxDetailHistoryItemColl d)
        {
            _item = i;
            _detail = d;
        }

        public string TxInfo
        {
            get
            {
                // The login and comment are HTML-encoded; the version and date are inserted as
                // formatted. Version 12 starts the block with "<b>Revision&nbsp;12</b>".
                return string.Format("<b>Revision&nbsp;{0}</b><br>{1}<br>{2}<br><br>{3}",
                    _item.Version,
                    _item.TxDate,
                    HttpUtility.HtmlEncode(_item.UserLogin),
                    HttpUtility.HtmlEncode(_item.Comment));
            }
        }

        public VaultDateTime TxDate
        {
            get
            {
                return _item.TxDate;
            }
        }

        public long ItemVersion
        {
            get
            {
                return _item.Version;
            }
        }

        public string User
        {
            get
            {
                return _item.UserLogin;
            }
        }

        public string Comment
        {
            get
            {
                return _item.Comment;
            }
        }
    }
}
