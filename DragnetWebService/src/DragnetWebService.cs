using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Web.SessionState;
using System.Xml.Serialization;

using AlleNo;
using MantisLib;
using VaultLib;
using MSAPI = MantisServiceAPI.MantisServiceAPI;

namespace DragnetWebService
{
	/// <summary>
	/// The work-item web service (DragnetWebService.asmx) that the DragnetWebService proxy of
	/// VaultWebLib calls: the Vault clients, the Visual Studio packages and the Vault admin pages
	/// (RemoteDragnetService). Each call is forwarded to the Fortress helpers (AlleNo.Helpers) and
	/// the service facade (MantisServiceAPI) and answers with their result code (0 is success).
	/// </summary>
	/// <remarks>
	/// The user a call is made for is kept in the ASP.NET session, under the keys the Fortress web
	/// pages use ("Login", "curr_uid", "SGM_AUTHTICKET"). A session gets its user from
	/// LoginPlainText, or from the auth ticket in the VaultAuth header (VaultSessionID): a ticket
	/// the session does not hold yet is checked once against the database, so a caller that only
	/// holds a ticket (the admin pages pass their Vault session) is logged in on its first call.
	/// Calls without a user are refused with NotLoggedIn (false, -1 or null where the operation
	/// returns no result code).
	/// </remarks>
	[WebService(Namespace = DragnetWebService.XmlNamespace, Description = "Work item tracking")]
	[SoapDocumentService(Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
	[XmlInclude(typeof(ItemPost))]
	[XmlInclude(typeof(ItemFieldBase))]
	public class DragnetWebService : WebService
	{
		#region Fields

		/// <summary>
		/// The XML namespace of the service, its SOAP actions and its messages.
		/// </summary>
		public const string XmlNamespace = "http://www.dorlaren.com/schemas/dragnet";

		/// <summary>
		/// Result of a call made without a logged-in user ("You are not logged in, or your session
		/// has ended.").
		/// </summary>
		public const int NotLoggedIn = 1004;

		private const string SESSION_LOGIN = "Login";
		private const string SESSION_UID = "curr_uid";
		private const string SESSION_AUTHTICKET = "SGM_AUTHTICKET";
		private const string SESSION_HOSTNAME = "SessionHostName";
		private const string SESSION_HOSTADDRESS = "SessionHostAddress";

		/// <summary>
		/// The VaultAuth SOAP header of the call: VaultSessionID holds the caller's auth ticket.
		/// </summary>
		public VaultAuth VaultAuthValue;

		#endregion

		#region Session and authentication

		/// <summary>
		/// The session of the current request; null outside a request or without session state.
		/// </summary>
		private static HttpSessionState CurrentSession
		{
			get
			{
				HttpContext ctx = HttpContext.Current;
				return (ctx != null) ? ctx.Session : null;
			}
		}

		/// <summary>
		/// The ID of the user the call is made for, or -1 when there is none. A session user
		/// counts when the call names no ticket or the ticket the session was logged in with;
		/// another ticket is checked against the database and, when valid, becomes the session's
		/// user (an invalid one is refused and leaves the session as it was).
		/// </summary>
		private int GetAuthUID()
		{
			HttpSessionState hss = CurrentSession;
			if (hss == null)
			{
				return -1;
			}

			string strTicket = (VaultAuthValue != null) ? VaultAuthValue.VaultSessionID : null;
			if (hss[SESSION_UID] != null
				&& (string.IsNullOrEmpty(strTicket) || string.Equals(strTicket, hss[SESSION_AUTHTICKET] as string, StringComparison.Ordinal)))
			{
				return Helpers.GetCurrUIDAndUpdateSession(hss);
			}
			if (string.IsNullOrEmpty(strTicket))
			{
				return -1;
			}

			int nUID;
			string strLogin;
			if (MSAPI.CheckAuth(strTicket, out nUID, out strLogin) != EnumFuncRetVal.SUCCESS)
			{
				Helpers.LogMessage(DNLogEntryType.Warning, "DragnetWebService: refused an invalid auth ticket");
				return -1;
			}
			SetSessionUser(hss, strLogin, nUID, strTicket);
			return nUID;
		}

		/// <summary>
		/// Makes the user the session's user (the keys the Fortress helpers read), with the host
		/// the request came from for the log.
		/// </summary>
		private static void SetSessionUser(HttpSessionState hss, string strLogin, int nUID, string strTicket)
		{
			hss[SESSION_LOGIN] = strLogin;
			hss[SESSION_UID] = nUID;
			hss[SESSION_AUTHTICKET] = strTicket;
			HttpContext ctx = HttpContext.Current;
			if (ctx != null)
			{
				hss[SESSION_HOSTNAME] = ctx.Request.UserHostName;
				hss[SESSION_HOSTADDRESS] = ctx.Request.UserHostAddress;
			}
		}

		private static void ClearSessionUser(HttpSessionState hss)
		{
			hss.Remove(SESSION_LOGIN);
			hss.Remove(SESSION_UID);
			hss.Remove(SESSION_AUTHTICKET);
		}

		/// <summary>
		/// True when the call has a user (see GetAuthUID).
		/// </summary>
		private bool IsLoggedIn
		{
			get { return GetAuthUID() >= 0; }
		}

		/// <summary>
		/// Logs in with a login and a plain password and opens a session for the user; the auth
		/// ticket returned names it (send it as VaultAuth.VaultSessionID, or keep the session
		/// cookie). A failed login leaves the session without a user.
		/// </summary>
		[WebMethod(EnableSession = true)]
		public int LoginPlainText(string strLogin, string strPassword, out string strAuthTicket)
		{
			strAuthTicket = null;
			HttpSessionState hss = CurrentSession;
			if (hss == null)
			{
				return NotLoggedIn;
			}
			ClearSessionUser(hss);
			if (string.IsNullOrEmpty(strLogin))
			{
				return EnumFuncRetVal.AUTHFAILED;
			}

			int nUID;
			string strTicket;
			int nStatus = Helpers.Login(hss, strLogin, strPassword ?? string.Empty, hss.SessionID, null, out strTicket, out nUID);
			if (nStatus == EnumFuncRetVal.SUCCESS)
			{
				SetSessionUser(hss, (string)hss[SESSION_LOGIN], nUID, strTicket);
				strAuthTicket = strTicket;
			}
			return nStatus;
		}

		/// <summary>
		/// True when the call has a logged-in user.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public bool CheckLoggedIn()
		{
			return IsLoggedIn;
		}

		/// <summary>
		/// The ID of the logged-in user; -1 when there is none.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int GetLoggedInUserID()
		{
			return GetAuthUID();
		}

		/// <summary>
		/// Ends the session: its database session is deleted and the ASP.NET session abandoned.
		/// </summary>
		[WebMethod(EnableSession = true)]
		public void Logout()
		{
			HttpSessionState hss = CurrentSession;
			if (hss != null)
			{
				Helpers.DeleteSession(hss, false);
			}
		}

		#endregion

		#region Projects, groups and users

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListProjects(out MantisProject[] mProjects)
		{
			mProjects = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			MantisProjectColl coll;
			int nStatus = Helpers.ListProjects(CurrentSession, out coll);
			mProjects = ToArray(coll);
			return nStatus;
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int GetProject(int nPID, out MantisProject mProject)
		{
			mProject = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			return Helpers.ListProject(CurrentSession, nPID, out mProject);
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int AddProject(MantisProject mProject)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (mProject == null || string.IsNullOrEmpty(mProject.Name))
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			return Helpers.AddProject(mProject);
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ModifyProject(MantisProject mProject)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (mProject == null || string.IsNullOrEmpty(mProject.Name))
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			return Helpers.ModifyProject(mProject);
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int DeleteProject(int nPID)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			return Helpers.DeleteProject(nPID);
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListGroups(int pid, out MantisGroup[] mGroups)
		{
			mGroups = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			MantisGroupColl coll;
			int nStatus = Helpers.ListGroups(CurrentSession, pid, out coll);
			mGroups = ToArray(coll);
			return nStatus;
		}

		/// <summary>
		/// The users of a project (all users for 0).
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListUsers(int pid, out MantisUser[] mUsers)
		{
			mUsers = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			MantisUserColl coll;
			int nStatus = Helpers.ListUsers(CurrentSession, pid, out coll);
			mUsers = ToArray(coll);
			return nStatus;
		}

		#endregion

		#region Milestones and categories

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListMilestones(int pid, out MantisMilestone[] mMilestones)
		{
			mMilestones = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			MantisMilestoneColl coll;
			int nStatus = Helpers.ListMilestones(CurrentSession, pid, out coll);
			mMilestones = ToArray(coll);
			return nStatus;
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int GetMilestone(int nPID, int nMID, out MantisMilestone mMilestone)
		{
			mMilestone = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			return Helpers.GetMilestone(nPID, nMID, out mMilestone);
		}

		/// <summary>
		/// Saves a milestone of project nPID.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ModifyMilestone(int nPID, MantisMilestone mMilestone)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (mMilestone == null || string.IsNullOrEmpty(mMilestone.Name))
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			mMilestone.ProjectID = nPID;
			return Helpers.ModifyMilestone(mMilestone);
		}

		/// <summary>
		/// Adds a milestone to project nPID.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int AddMilestone(int nPID, MantisMilestone mMilestone)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (mMilestone == null || string.IsNullOrEmpty(mMilestone.Name))
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			mMilestone.ProjectID = nPID;
			return Helpers.AddMilestone(mMilestone);
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int DeleteMilestone(int pid, int mid)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			return Helpers.DeleteMilestone(pid, mid);
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListCategories(int pid, out MantisCategory[] mCategories)
		{
			mCategories = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			MantisCategoryColl coll;
			int nStatus = Helpers.ListCategories(CurrentSession, pid, out coll);
			mCategories = ToArray(coll);
			return nStatus;
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int GetCategory(int nPID, int nCID, out MantisCategory mCategory)
		{
			mCategory = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			return Helpers.GetCategory(nPID, nCID, out mCategory);
		}

		/// <summary>
		/// Saves a category of project nPID.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ModifyCategory(int nPID, MantisCategory mCategory)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (mCategory == null || string.IsNullOrEmpty(mCategory.Label))
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			mCategory.ProjectID = nPID;
			return Helpers.ModifyCategory(mCategory);
		}

		/// <summary>
		/// Adds a category to project nPID.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int AddCategory(int nPID, MantisCategory mCategory)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (mCategory == null || string.IsNullOrEmpty(mCategory.Label))
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			mCategory.ProjectID = nPID;
			return Helpers.AddCategory(mCategory);
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int DeleteCategory(int pid, int cid)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			return Helpers.DeleteCategory(pid, cid);
		}

		#endregion

		#region List values, summaries and tags

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListPriorities(out MantisPriority[] priorities)
		{
			priorities = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			MantisPriorityColl coll;
			int nStatus = Helpers.ListItemPriorities(CurrentSession, out coll);
			priorities = ToArray(coll);
			return nStatus;
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListStatusValues(out MantisStatus[] statusValues)
		{
			statusValues = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			MantisStatusColl coll;
			int nStatus = Helpers.ListItemStatusValues(CurrentSession, out coll);
			statusValues = ToArray(coll);
			return nStatus;
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListPlatforms(out MantisPlatform[] platforms)
		{
			platforms = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			MantisPlatformColl coll;
			int nStatus = Helpers.ListPlatforms(CurrentSession, out coll);
			platforms = ToArray(coll);
			return nStatus;
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListTypes(out MantisItemType[] types)
		{
			types = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			MantisItemTypeColl coll;
			int nStatus = Helpers.ListTypes(CurrentSession, out coll);
			types = ToArray(coll);
			return nStatus;
		}

		/// <summary>
		/// The labels of the custom item fields.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListCustomLabels(out MantisCustomLabel[] values)
		{
			values = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			MantisCustomLabelColl coll;
			int nStatus = MSAPI.ListCustomLabels(out coll);
			values = ToArray(coll);
			return nStatus;
		}

		/// <summary>
		/// Item counts per milestone of a project, broken down by the item field summaryColumn
		/// (Status, Priority, ...).
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListSummaries(int pid, string summaryColumn, out MilestoneSummary[] summaries)
		{
			summaries = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (string.IsNullOrEmpty(summaryColumn))
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			MilestoneSummaryColl coll;
			int nStatus = Helpers.ListSummary(CurrentSession, pid, summaryColumn, out coll);
			summaries = ToArray(coll);
			return nStatus;
		}

		/// <summary>
		/// The tags of the project's open items in pages of pageBy (all in one page when pageBy
		/// is not positive), by popularity or, with bOrderFlatAlpha, alphabetically.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int GetOpenItemTags(int projID, bool bOrderFlatAlpha, int pageBy, [XmlArrayItem("ArrayOfCloudItem")] [XmlArrayItem(NestingLevel = 1)] out CloudItem[][] cloudItems)
		{
			cloudItems = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			Cloud tagCloud;
			int nStatus = Helpers.GetOpenItemTags(CurrentSession, projID, bOrderFlatAlpha, out tagCloud);
			if (nStatus == EnumFuncRetVal.SUCCESS && tagCloud != null)
			{
				cloudItems = tagCloud.PagedBy(pageBy, bOrderFlatAlpha);
			}
			return nStatus;
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListAtAGlance(int pid, out MilestoneAaG[] ataglance)
		{
			ataglance = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			MilestoneAaGColl coll;
			int nStatus = Helpers.ListAtAGlance(CurrentSession, pid, out coll);
			ataglance = ToArray(coll);
			return nStatus;
		}

		#endregion

		#region Items

		/// <summary>
		/// True when the item exists and the user may see it.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public bool IsItemIDValid(int itemid)
		{
			return IsLoggedIn && Helpers.ValidateItemID(CurrentSession, itemid);
		}

		/// <summary>
		/// An item's own fields, as ModifyItem takes them.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListItemForEdit(int itemid, out MantisItem item)
		{
			item = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			return Helpers.ListItemEdit(CurrentSession, itemid, out item);
		}

		/// <summary>
		/// An item with its comments, attachments, change sets and time log.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListItemFullDetails(int itemID, out MantisItemFullDetail mItem)
		{
			mItem = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			return Helpers.ListItemDetails(CurrentSession, itemID, out mItem);
		}

		/// <summary>
		/// The open items of a project (of all projects for 0).
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListOpenItems(int pid, bool bSendDetails, out MantisItemExpanded[] meiColl, out CloudColl clouds)
		{
			return RunQuery(pid, false, bSendDetails, out meiColl, out clouds);
		}

		/// <summary>
		/// The open items of a project (of all projects for 0) assigned to the user.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListMyOpenItems(int pid, bool bSendDetails, out MantisItemExpanded[] meiColl, out CloudColl clouds)
		{
			return RunQuery(pid, true, bSendDetails, out meiColl, out clouds);
		}

		private int RunQuery(int pid, bool bMine, bool bSendDetails, out MantisItemExpanded[] meiColl, out CloudColl clouds)
		{
			meiColl = null;
			clouds = null;
			int nUID = GetAuthUID();
			if (nUID < 0)
			{
				return NotLoggedIn;
			}
			MantisItemExpandedColl coll;
			int nStatus = Helpers.QueryItems(Helpers.OpenItemsQuery(pid, bMine ? nUID : 0), bSendDetails, out coll, out clouds);
			meiColl = ToArray(coll);
			return nStatus;
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListAttachmentInfo(int msgID, int attId, out MantisItemAttachmentFullDetail maifd)
		{
			maifd = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			return Helpers.ListAttachmentInfo(CurrentSession, msgID, attId, out maifd);
		}

		/// <summary>
		/// Attaches contents, as fileName with description, to message msgID (an item's MsgID for
		/// the item itself); attId is the new attachment's ID.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int AddAttachment(int msgID, string fileName, string description, byte[] contents, out int attId)
		{
			attId = 0;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (string.IsNullOrEmpty(fileName) || contents == null)
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			MantisItemAttachmentFullDetail att = new MantisItemAttachmentFullDetail(msgID, fileName, null, description);
			att.FileCRC = (int)new FileCRC32().GetCRC(new System.IO.MemoryStream(contents));
			att.FileLength = contents.Length;
			att.AttStream = new System.IO.MemoryStream(contents);
			MantisItemAttachmentFullDetailColl atts = new MantisItemAttachmentFullDetailColl();
			atts.Add(att);
			int nStatus = Helpers.AddAttachment(CurrentSession, msgID, atts);
			attId = att.AttID;
			return nStatus;
		}

		/// <summary>
		/// The contents of attachment attId of message msgID.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int GetAttachment(int msgID, int attId, out byte[] contents)
		{
			contents = null;
			int nUID = GetAuthUID();
			if (nUID < 0)
			{
				return NotLoggedIn;
			}
			System.IO.Stream s = null;
			int nStatus = Helpers.GetAttachment(nUID, msgID, attId, 262144, ref s);
			if (nStatus == EnumFuncRetVal.SUCCESS)
			{
				contents = ((System.IO.MemoryStream)s).ToArray();
			}
			return nStatus;
		}

		/// <summary>
		/// Removes attachment attId of message msgID of item itemid.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int DeleteAttachment(int msgID, int attId, int itemid)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			return Helpers.DeleteAttachment(CurrentSession, msgID, attId, itemid);
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListItemAudit(int itemid, out AuditTrail[] auditTrail)
		{
			auditTrail = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			AuditTrailColl coll;
			int nStatus = Helpers.ListItemAudit(CurrentSession, itemid, out coll);
			auditTrail = ToArray(coll);
			return nStatus;
		}

		/// <summary>
		/// Saves the changes of an item (its ChangeComment, when set, is added to it).
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ModifyItem(MantisItem mItem)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (mItem == null || mItem.ID <= 0)
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			return Helpers.ModifyItem(CurrentSession, mItem);
		}

		/// <summary>
		/// ModifyItem that hands back the item as it was saved.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ModifyItem2(ref MantisItem mItem)
		{
			int nStatus = ModifyItem(mItem);
			if (nStatus == EnumFuncRetVal.SUCCESS)
			{
				MantisItem miSaved;
				if (Helpers.ListItemEdit(CurrentSession, mItem.ID, out miSaved) == EnumFuncRetVal.SUCCESS && miSaved != null)
				{
					mItem = miSaved;
				}
			}
			return nStatus;
		}

		/// <summary>
		/// Adds an item reported by the user.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int AddItem(MantisItem item)
		{
			return AddItem2(ref item);
		}

		/// <summary>
		/// AddItem that hands back the added item (with its new ID).
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int AddItem2(ref MantisItem item)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (item == null || item.ProjectID <= 0 || string.IsNullOrEmpty(item.Description))
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			return Helpers.AddItem(CurrentSession, ref item);
		}

		/// <summary>
		/// Adds an item submitted from outside (e-mail, public form) under the external user, as
		/// a new, normal-priority item.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int AddItemExternal(MantisItem item)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (item == null || item.ProjectID <= 0 || string.IsNullOrEmpty(item.Description))
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			return Helpers.AddItemExternal(item);
		}

		/// <summary>
		/// Sets the same changes on several items, with one comment on each.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int BatchModifyItems(MantisItem[] items, MantisItemComment comment)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (items == null || items.Length == 0 || Array.IndexOf(items, null) >= 0)
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			MantisItemColl coll = new MantisItemColl();
			coll.AddRange(items);
			return Helpers.BatchModifyItems(CurrentSession, coll, comment);
		}

		#endregion

		#region Comments

		/// <summary>
		/// Adds a comment to the item.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int AddItemComment(MantisItem item, MantisItemComment comment)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (item == null || item.ID <= 0 || comment == null)
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			return Helpers.AddItemComment(CurrentSession, CommentForItem(comment, item.ID));
		}

		/// <summary>
		/// Saves a changed comment (its MsgID names it).
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ModifyItemComment(MantisItemComment comment)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (comment == null || comment.MsgID <= 0)
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			return Helpers.ModifyItemComment(CurrentSession, comment);
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int DeleteItemComment(int itemid, int commentid)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			return Helpers.DeleteItemComment(CurrentSession, itemid, commentid);
		}

		/// <summary>
		/// A copy of comment for item nItemID (a comment's ID is the ID of its item), so one
		/// comment can be added to several items.
		/// </summary>
		private static MantisItemComment CommentForItem(MantisItemComment comment, int nItemID)
		{
			MantisItemComment mic = new MantisItemComment(nItemID, comment.MsgID, comment.UID, comment.Subject, comment.Posted, comment.Content, comment.Html, comment.UserLogin);
			mic.Attachments = comment.Attachments;
			mic.VaultChangeSet = comment.VaultChangeSet;
			return mic;
		}

		#endregion

		#region Queries

		/// <summary>
		/// Runs a query filter.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int QueryItems(MantisItemQueryFilter qf, bool sendDetails, out MantisItemExpanded[] items, out CloudColl clouds)
		{
			items = null;
			clouds = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (qf == null)
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			MantisItemExpandedColl coll;
			int nStatus = Helpers.QueryItems(qf, sendDetails, out coll, out clouds);
			items = ToArray(coll);
			return nStatus;
		}

		/// <summary>
		/// Runs saved query qid; sq gets the saved query.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int RunSavedQuery(int qid, bool sendDetails, ref SavedQuery sq, out MantisItemExpanded[] items, out CloudColl clouds)
		{
			items = null;
			clouds = null;
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			MantisItemExpandedColl coll;
			int nStatus = Helpers.RunSavedQuery(CurrentSession, qid, sendDetails, ref sq, out coll, out clouds);
			items = ToArray(coll);
			return nStatus;
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int GetSavedQuery(int qid, ref SavedQuery query)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			return Helpers.GetSavedQuery(CurrentSession, qid, ref query);
		}

		/// <summary>
		/// The saved queries of a project; queries gets them.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ListSavedQueries(int pid, ref SavedQuery[] queries)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			SavedQueryColl coll = new SavedQueryColl();
			int nStatus = Helpers.ListSavedQueries(CurrentSession, pid, ref coll);
			queries = ToArray(coll);
			return nStatus;
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int DeleteQuery(int qid)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			return Helpers.DeleteQuery(CurrentSession, qid);
		}

		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ModifyQuery(SavedQuery sq)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (sq == null || sq.QueryFilter == null)
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			return Helpers.ModifyQuery(CurrentSession, sq);
		}

		/// <summary>
		/// Saves a query filter under a name; sq gets the saved query.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int SaveQuery(string name, MantisItemQueryFilter qf, ref SavedQuery sq)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (string.IsNullOrEmpty(name) || qf == null)
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			return Helpers.AddQuery(CurrentSession, name, qf, ref sq);
		}

		#endregion

		#region Source control links

		/// <summary>
		/// Saves the fields a source control client changed on an item (as read with
		/// ListItemFullDetails), with comment, when given, as the change comment.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int ModifyItemFromSCC(MantisItemFullDetail mItem, MantisItemComment comment)
		{
			if (!IsLoggedIn)
			{
				return NotLoggedIn;
			}
			if (mItem == null || mItem.ID <= 0)
			{
				return EnumFuncRetVal.INVALIDPARAM;
			}
			MantisItem mi = ItemForEdit(mItem);
			if (comment != null)
			{
				mi.ChangeComment = CommentForItem(comment, mItem.ID);
			}
			return Helpers.ModifyItem(CurrentSession, mi);
		}

		/// <summary>
		/// Adds comment (a check-in comment) to each item and, with bResolve, resolves each by the
		/// user. Gives a result code per item, in the order of itemIDs; null when the call is
		/// refused.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int[] UpdateItemsFromSCC(int[] itemIDs, MantisItemComment comment, bool bResolve)
		{
			int nUID = GetAuthUID();
			if (nUID < 0 || itemIDs == null || (comment == null && !bResolve))
			{
				return null;
			}
			HttpSessionState hss = CurrentSession;
			int nResolvedStatusID = bResolve ? GetResolvedStatusID() : 0;
			int[] arStatus = new int[itemIDs.Length];
			for (int i = 0; i < itemIDs.Length; i++)
			{
				MantisItem mi;
				int nStatus = Helpers.ListItemEdit(hss, itemIDs[i], out mi);
				if (nStatus == EnumFuncRetVal.SUCCESS && mi == null)
				{
					nStatus = EnumFuncRetVal.INVALIDPARAM;
				}
				if (nStatus == EnumFuncRetVal.SUCCESS && bResolve)
				{
					if (nResolvedStatusID > 0)
					{
						mi.StatusID = nResolvedStatusID;
						mi.ResolverID = nUID;
					}
					else
					{
						nStatus = EnumFuncRetVal.INVALIDPARAM;
					}
				}
				if (nStatus == EnumFuncRetVal.SUCCESS)
				{
					if (comment != null)
					{
						mi.ChangeComment = CommentForItem(comment, mi.ID);
					}
					nStatus = Helpers.ModifyItem(hss, mi);
				}
				arStatus[i] = nStatus;
			}
			return arStatus;
		}

		/// <summary>
		/// Adds comment (a check-in comment, with its change set) to each item. Gives a result
		/// code per item, in the order of mItems; null when the call is refused.
		/// </summary>
		[WebMethod(EnableSession = true)]
		[SoapHeader("VaultAuthValue")]
		public int[] AddCheckinComments(MantisItem[] mItems, MantisItemComment comment)
		{
			if (!IsLoggedIn || mItems == null || comment == null)
			{
				return null;
			}
			int[] arStatus = new int[mItems.Length];
			for (int i = 0; i < mItems.Length; i++)
			{
				arStatus[i] = (mItems[i] != null && mItems[i].ID > 0)
					? Helpers.AddItemComment(CurrentSession, CommentForItem(comment, mItems[i].ID))
					: EnumFuncRetVal.INVALIDPARAM;
			}
			return arStatus;
		}

		/// <summary>
		/// The ID of the status an item gets when resolved: the first status meaning resolved,
		/// else the first meaning completed; 0 when there is none.
		/// </summary>
		private static int GetResolvedStatusID()
		{
			MantisStatusColl stats;
			if (Helpers.ListItemStatusValues(CurrentSession, out stats) != EnumFuncRetVal.SUCCESS || stats == null)
			{
				return 0;
			}
			MantisStatus ms = stats.Find(delegate(MantisStatus s) { return s.StatusMeaning == ItemStatusType.Resolved; })
				?? stats.Find(delegate(MantisStatus s) { return s.StatusMeaning == ItemStatusType.Completed; });
			return (ms != null) ? ms.ID : 0;
		}

		/// <summary>
		/// The editable fields of an item read in full (LastModified guards against changes made
		/// since it was read).
		/// </summary>
		private static MantisItem ItemForEdit(MantisItemFullDetail mifd)
		{
			MantisItem mi = new MantisItem();
			mi.ID = mifd.ID;
			mi.MsgID = mifd.MsgID;
			mi.ProjectID = mifd.ProjectID;
			mi.TypeID = mifd.TypeID;
			mi.StatusID = mifd.StatusID;
			mi.PriorityID = mifd.PriorityID;
			mi.PlatformID = mifd.PlatformID;
			mi.CategoryID = mifd.CategoryID;
			mi.MilestoneID = mifd.MilestoneID;
			mi.AssigneeID = mifd.AssigneeID;
			mi.ResolverID = mifd.ResolverID;
			mi.ReporterID = mifd.ReporterID;
			mi.ItemAccessType = mifd.ItemAccessType;
			mi.Description = mifd.Description;
			mi.Details = mifd.Details;
			mi.Html = mifd.Html;
			mi.Version = mifd.Version;
			mi.Custom1 = mifd.Custom1;
			mi.Custom2 = mifd.Custom2;
			mi.DueDate = mifd.DueDate;
			mi.LastModified = mifd.LastModified;
			mi.TimeEstimateValue = mifd.TimeEstimateValue;
			mi.TimeEstimateUnitID = mifd.TimeEstimateUnitID;
			mi.Tags = mifd.Tags;
			return mi;
		}

		#endregion

		private static T[] ToArray<T>(List<T> list)
		{
			return (list != null) ? list.ToArray() : null;
		}
	}
}
