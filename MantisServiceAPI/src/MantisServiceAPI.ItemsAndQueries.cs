/*
 * Exposes static entry points for work items, their comments, attachments and time log, saved and
 * ad hoc queries, audit history and summaries, all on the MantisServiceAPI partial class. Each
 * method puts its database work in an anonymous delegate handed to Run, which supplies the
 * MantisSqlConn and whose integer result is the method's result code. Ref and out parameters are
 * copied into locals first, because C# anonymous methods cannot capture them, and are assigned
 * back after Run returns. Methods that change data fill a VaultTrigger event inside the delegate,
 * then pass it with Run's code to GenerateEventTriggerPlugins. Time log changes from several
 * methods share ApplyTimeLogEntries, and the query methods share RunQuery and BuildQueryFilterXml.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;

using MantisLib;
using MantisSQLService;
using VaultLib;
using MSS = MantisSQLService.MantisSQLService;

namespace MantisServiceAPI
{
	/// <summary>
	/// Items, comments, attachments, time log, queries, history and summaries.
	/// </summary>
	public sealed partial class MantisServiceAPI
	{
		/// <summary>
		/// One saved-query filter value: its QueryItemType, ID and label (XmlParam of spaddquery
		/// and spmodifyquery, inside XmlRootOpen/XmlRootClose).
		/// </summary>
		private const string XMLFMT_QUERYFILTERVALUE = "<qf type=\"{0}\" id=\"{1}\" label=\"{2}\"/>";

		#region Items

		/// <summary>
		/// Adds an item with its keywords and tags, then its time log entries (AddedTimeLogEntries),
		/// in one transaction. mItem gets the new ID and message ID.
		/// </summary>
		public static int AddItem(int nAuthUID, string strLogin, ref MantisItem mItem, int nAttDBBufSize)
		{
			// The ref parameter cannot be captured by the delegate, so a local copy is used and
			// written back once Run returns, letting the caller see the ID and message ID that
			// MSS.AddItem set on mi.
			MantisItem mi = mItem;
			int nRet = Run("AddItem", false, true, delegate(MantisSqlConn conn)
			{
				// Tags are normalized by MantisTagParser before they become keyword XML; the
				// item's own text is turned into keyword XML separately, in the next call.
				string strXmlTags = MantisKeywordParser.ParseTagsIntoXmlKeywords(conn, MantisTagParser.ParseAndNormalize(mi.Tags));
				int n = MSS.AddItem(conn, nAuthUID, ref mi, MantisKeywordParser.ParseIntoXmlKeywords(conn, mi), strXmlTags, nAttDBBufSize);
				// Time log entries are added only after the item was added, because they need the
				// new item ID that MSS.AddItem put into mi.ID.
				if (n == 0)
				{
					n = ApplyTimeLogEntries(conn, nAuthUID, mi.ID, mi.AddedTimeLogEntries, null, null);
				}
				return n;
			});
			// This runs whatever Run returned, so a failed add still hands back mi.
			mItem = mi;
			return GenerateEventTriggerPlugins(nRet, new VaultTriggerEventAddWorkItem { ItemID = mi.ID }, nAuthUID, strLogin);
		}

		/// <summary>
		/// Saves the changes of an item: its fields, keywords of changed text, tags, the change
		/// comment and the added, changed and deleted time log entries, in one transaction.
		/// </summary>
		public static int ModifyItem(int nAuthUID, string strLogin, MantisItem mItem, int nAttDBBufSize)
		{
			// Created outside the delegate so the delegate can fill in the change list and comment
			// data, and the filled event is still there after Run returns.
			VaultTriggerEventModifyWorkItem evt = new VaultTriggerEventModifyWorkItem { ItemID = mItem.ID };
			int nRet = Run("ModifyItem", false, true, delegate(MantisSqlConn conn)
			{
				// Only bTagsChanged is initialized because TagTextChanged takes it by ref; the
				// other flags are out parameters.
				bool bDescChanged, bDetailsChanged, bTagsChanged = false;
				string strOldDesc, strOldDetails;
				// Compares the new description and details with the stored text; a nonzero code
				// stops here, before anything is written.
				int n = MSS.ItemTextChanged(conn, nAuthUID, mItem.ID, mItem.Description, mItem.Details, out bDescChanged, out bDetailsChanged, out strOldDesc, out strOldDetails);
				if (n != 0)
				{
					return n;
				}
				n = MSS.TagTextChanged(conn, nAuthUID, mItem.ID, mItem.Tags, ref bTagsChanged);
				if (n != 0)
				{
					return n;
				}
				// Keyword XML is rebuilt only for text that changed; a null argument goes with
				// false change flags, so the stored keywords are not resent for unchanged text.
				string strXmlKeywords = (bDescChanged || bDetailsChanged) ? MantisKeywordParser.ParseIntoXmlKeywords(conn, mItem) : null;
				string strCommentXmlKeywords = (mItem.ChangeComment != null) ? MantisKeywordParser.ParseIntoXmlKeywords(conn, mItem.ChangeComment) : null;
				string strXmlTags = bTagsChanged ? MantisKeywordParser.ParseTagsIntoXmlKeywords(conn, MantisTagParser.ParseAndNormalize(mItem.Tags)) : null;
				MantisItemFullDetail mifd;
				// MSS.ModifyItem takes the item by ref, which a captured parameter cannot be
				// passed as, so a local is used.
				MantisItem mi = mItem;
				n = MSS.ModifyItem(conn, nAuthUID, ref mi, bDescChanged, bDetailsChanged, strXmlKeywords, strCommentXmlKeywords, bTagsChanged, strXmlTags, nAttDBBufSize, out mifd);
				if (n == 0)
				{
					n = ApplyTimeLogEntries(conn, nAuthUID, mItem.ID, mItem.AddedTimeLogEntries, mItem.ModifiedTimeLogEntries, mItem.DeletedTimeLogEntries);
				}
				// Filled even when the save or the time log step failed; mifd comes from
				// MSS.ModifyItem and is set as an out parameter on every path.
				evt.WorkItemChanges = GetWorkItemChanges(mifd, mItem);
				evt.ChangeCommentExists = (mItem.ChangeComment != null);
				evt.ChangeCommentID = evt.ChangeCommentExists ? mItem.ChangeComment.MsgID : 0;
				return n;
			});
			// a change that only adds its comment (as a commit does to its work items) is an added comment
			return GenerateEventTriggerPlugins(nRet, (evt.ChangeCommentExists && evt.WorkItemChanges.Length == 0)
				? new VaultTriggerEventAddWorkItemComment { ItemID = mItem.ID, MsgID = evt.ChangeCommentID, Subject = mItem.ChangeComment.Subject, Comment = mItem.ChangeComment.Content }
				: (VaultTriggerEvent)evt, nAuthUID, strLogin);
		}

		/// <summary>
		/// Sets the same changes on several items, with one comment on each.
		/// </summary>
		public static int BatchModifyItems(int nAuthUID, string strLogin, MantisItemColl mItems, MantisItemComment micChgComment)
		{
			// No trigger event is raised here; the comment's keyword XML is computed once and used
			// for every item in mItems.
			return Run("BatchModifyItems", false, true, delegate(MantisSqlConn conn)
			{
				string strCommentXml = (micChgComment != null) ? MantisKeywordParser.ParseIntoXmlKeywords(conn, micChgComment) : null;
				MantisItemFullDetailColl mifdColl;
				return MSS.BatchModifyItems(conn, nAuthUID, mItems, micChgComment, strCommentXml, out mifdColl);
			});
		}

		public static int DeleteItem(int nAuthUID, string strLogin, int nItemID)
		{
			VaultTriggerEventDeleteWorkItem evt = new VaultTriggerEventDeleteWorkItem { ItemID = nItemID };
			// The two-argument Run overload is used here, unlike AddItem and ModifyItem.
			return GenerateEventTriggerPlugins(Run("DeleteItem", delegate(MantisSqlConn conn)
			{
				// the item's last values, for the notification of its deletion
				MantisItemFullDetail mifd;
				// The read must come before the delete because the values are gone afterwards;
				// false asks for the item's own fields, as ListItemForEdit does, and the read's
				// result code does not stop the delete.
				MSS.ListItem(conn, nAuthUID, nItemID, false, out mifd);
				// A null new item gives GetWorkItemChanges only the old values to report.
				evt.WorkItemChanges = GetWorkItemChanges(mifd, null);
				return MSS.DeleteItem(conn, nAuthUID, nItemID);
			}), evt, nAuthUID, strLogin);
		}

		/// <summary>
		/// True when the item exists and nAuthUID may see it.
		/// </summary>
		public static bool ValidateItemID(int nAuthUID, int nItemID)
		{
			// Both conditions are needed: bValid stays false when Run fails, and a zero code alone
			// does not mean the item is visible.
			bool bValid = false;
			int nRet = Run("ValidateItemID", delegate(MantisSqlConn conn) { return MSS.ValidateItemID(conn, nAuthUID, nItemID, ref bValid); });
			return (nRet == 0 && bValid);
		}

		/// <summary>
		/// An item with its comments, attachments, change sets and time log.
		/// </summary>
		public static int ListItemFullDetail(int nAuthUID, int nItemID, out MantisItemFullDetail mItem)
		{
			// Initialized because the compiler cannot tell that the delegate runs, so a captured
			// local read after Run must already be definitely assigned.
			MantisItemFullDetail mifd = null;
			int nRet = Run("ListItemFullDetail", delegate(MantisSqlConn conn) { return MSS.ListItem(conn, nAuthUID, nItemID, true, out mifd); });
			mItem = mifd;
			return nRet;
		}

		/// <summary>
		/// An item's own fields, as ModifyItem takes them (LastModified guards against
		/// concurrent changes).
		/// </summary>
		public static int ListItemForEdit(int nAuthUID, int nItemID, out MantisItem mItem)
		{
			MantisItemFullDetail mifd = null;
			// false loads only the item's own fields, without comments, attachments, change sets
			// or time log.
			int nRet = Run("ListItemForEdit", delegate(MantisSqlConn conn) { return MSS.ListItem(conn, nAuthUID, nItemID, false, out mifd); });
			// mItem stays null when the call failed or returned no item, so callers must check
			// both the code and null.
			mItem = null;
			if (nRet == 0 && mifd != null)
			{
				// Only editable fields are copied; AddedTimeLogEntries, ChangeComment and the
				// other change lists stay empty on the new object.
				mItem = new MantisItem();
				mItem.ID = mifd.ID;
				mItem.MsgID = mifd.MsgID;
				mItem.ProjectID = mifd.ProjectID;
				mItem.TypeID = mifd.TypeID;
				mItem.StatusID = mifd.StatusID;
				mItem.PriorityID = mifd.PriorityID;
				mItem.PlatformID = mifd.PlatformID;
				mItem.CategoryID = mifd.CategoryID;
				mItem.MilestoneID = mifd.MilestoneID;
				mItem.AssigneeID = mifd.AssigneeID;
				mItem.ResolverID = mifd.ResolverID;
				mItem.ReporterID = mifd.ReporterID;
				mItem.ItemAccessType = mifd.ItemAccessType;
				mItem.Description = mifd.Description;
				mItem.Details = mifd.Details;
				mItem.Html = mifd.Html;
				mItem.Version = mifd.Version;
				mItem.Custom1 = mifd.Custom1;
				mItem.Custom2 = mifd.Custom2;
				mItem.DueDate = mifd.DueDate;
				mItem.LastModified = mifd.LastModified;
				mItem.TimeEstimateValue = mifd.TimeEstimateValue;
				mItem.TimeEstimateUnitID = mifd.TimeEstimateUnitID;
				mItem.Tags = mifd.Tags;
			}
			return nRet;
		}

		#endregion

		#region Comments and attachments

		public static int AddItemComment(int nAuthUID, string strLogin, MantisItemComment mic, int nAttDBBufSize)
		{
			// For a comment, mic.ID holds the item ID and mic.MsgID its message ID; the MsgID is
			// added to the event only after the message is stored.
			VaultTriggerEventAddWorkItemComment evt = new VaultTriggerEventAddWorkItemComment { ItemID = mic.ID, Subject = mic.Subject, Comment = mic.Content };
			return GenerateEventTriggerPlugins(Run("AddItemComment", delegate(MantisSqlConn conn)
			{
				AddItemCommentNotifyParam aicn;
				int n = MSS.AddMessage(conn, nAuthUID, mic, MantisKeywordParser.ParseIntoXmlKeywords(conn, mic), nAttDBBufSize, out aicn);
				// Read after AddMessage, so the event gets whatever message ID that call left in
				// mic.MsgID.
				evt.MsgID = mic.MsgID;
				// a check-in comment keeps the change set it tells of (none: nothing is added)
				return (n != 0) ? n : MSS.AddVaultChangeSetItems(conn, nAuthUID, mic.MsgID, mic.VaultChangeSet);
			}), evt, nAuthUID, strLogin);
		}

		/// <summary>
		/// Saves a changed comment; its keywords are sent again only when its text changed.
		/// </summary>
		public static int ModifyItemComment(int nAuthUID, MantisItemComment mic, int nAttDBBufSize)
		{
			VaultTriggerEventModifyWorkItemComment evt = new VaultTriggerEventModifyWorkItemComment { ItemID = mic.ID, MsgID = mic.MsgID };
			// Not a parameter here: it is taken from the database inside the delegate and stays
			// null when MessageTextChanged fails.
			string strLogin = null;
			int nRet = Run("ModifyItemComment", delegate(MantisSqlConn conn)
			{
				bool bSubjectChanged, bContentChanged;
				string strOldSubject, strOldContent, strAssignee, strAuthLogin;
				int nAccessType, nProjectID, nAssigneeID, nResolverID;
				int n = MSS.MessageTextChanged(conn, nAuthUID, mic.MsgID, mic.Subject, mic.Content, out bSubjectChanged, out bContentChanged,
					out strOldSubject, out strOldContent, out nAccessType, out nProjectID, out nAssigneeID, out strAssignee, out nResolverID, out strAuthLogin);
				if (n != 0)
				{
					return n;
				}
				// As with items, keyword XML is rebuilt only when the subject or content changed.
				string strXml = (bSubjectChanged || bContentChanged) ? MantisKeywordParser.ParseIntoXmlKeywords(conn, mic) : null;
				strLogin = strAuthLogin;
				// The subject is reported as field "Description" and the content as "Details", the
				// same field names an item's text changes use.
				List<VaultTriggerEventWorkItemChange> listChanges = new List<VaultTriggerEventWorkItemChange>();
				if (bSubjectChanged)
				{
					listChanges.Add(new VaultTriggerEventWorkItemChange { FieldName = "Description", OldValue = strOldSubject, NewValue = mic.Subject });
				}
				if (bContentChanged)
				{
					listChanges.Add(new VaultTriggerEventWorkItemChange { FieldName = "Details", OldValue = strOldContent, NewValue = mic.Content });
				}
				// An empty array, not null, when neither part changed.
				evt.CommentChange = listChanges.ToArray();
				return MSS.ModifyMessage(conn, nAuthUID, mic, bSubjectChanged, bContentChanged, strXml, nAttDBBufSize);
			});
			return GenerateEventTriggerPlugins(nRet, evt, nAuthUID, strLogin);
		}

		public static int DeleteItemComment(int nAuthUID, string strLogin, int nItemID, int nMsgID)
		{
			VaultTriggerEventDeleteWorkItemComment evt = new VaultTriggerEventDeleteWorkItemComment { ItemID = nItemID, MsgID = nMsgID };
			return GenerateEventTriggerPlugins(Run("DeleteItemComment", delegate(MantisSqlConn conn)
			{
				// the comment and its item as they were, for the notification of its deletion
				bool bSubjectChanged, bContentChanged;
				string strSubject, strComment, strAssignee, strAuthLogin;
				int nAccessType, nProjectID, nAssigneeID, nResolverID;
				// Null new text is passed only to get the old values out; the change flags are not
				// used, and the call's result code does not stop the delete.
				MSS.MessageTextChanged(conn, nAuthUID, nMsgID, null, null, out bSubjectChanged, out bContentChanged,
					out strSubject, out strComment, out nAccessType, out nProjectID, out nAssigneeID, out strAssignee, out nResolverID, out strAuthLogin);
				evt.Subject = strSubject;
				evt.Comment = strComment;
				evt.AccessType = nAccessType;
				evt.ProjectID = nProjectID;
				evt.AssigneeID = nAssigneeID;
				evt.Assignee = strAssignee;
				evt.ResolverID = nResolverID;
				return MSS.DeleteMessage(conn, nAuthUID, nItemID, nMsgID);
			}), evt, nAuthUID, strLogin);
		}

		/// <summary>
		/// Adds the attachments to message nMsgID. An attachment without a stream is read from
		/// its LocalPath. Stops at the first failure and returns its code.
		/// </summary>
		public static int AddAttachment(int nAuthUID, string strLogin, int nMsgID, MantisItemAttachmentFullDetailColl atts, int nAttDBBufSize)
		{
			// The event is filled as the attachments are stored, so its list holds only
			// attachments that were stored before any failure.
			VaultTriggerEventAddWorkItemAttachment evt = new VaultTriggerEventAddWorkItemAttachment();
			List<VaultTriggerEventAttachment> listAdded = new List<VaultTriggerEventAttachment>();
			return GenerateEventTriggerPlugins(Run("AddAttachment", delegate(MantisSqlConn conn)
			{
				foreach (MantisItemAttachmentFullDetail att in atts)
				{
					// Every attachment is tied to nMsgID, whatever MsgID it carried.
					att.MsgID = nMsgID;
					// Holds only a stream opened here, so the finally block closes this method's
					// own streams and leaves caller-supplied streams open.
					Stream sOpened = null;
					try
					{
						// A stream already set on the attachment takes precedence over LocalPath;
						// FileLength is set from the file only when the file is opened here.
						if (att.AttStream == null && !string.IsNullOrEmpty(att.LocalPath))
						{
							att.AttStream = sOpened = File.OpenRead(att.LocalPath);
							att.FileLength = sOpened.Length;
						}
						if (att.AttStream == null)
						{
							// Neither a stream nor a path: the loop stops, and attachments stored
							// before this one are not undone here.
							return (int)ResultCode.INVALID_ATTACHMENT_FILE;
						}
						AddItemAttachmentNotifyParam aian;
						int n = MSS.AddAttachment(conn, nAuthUID, nAttDBBufSize, att, out aian);
						if (n != 0)
						{
							return n;
						}
						// Keeps the previous item ID when the call gives no notify data.
						evt.ItemID = (aian != null) ? aian.ItemID : evt.ItemID;
						listAdded.Add(new VaultTriggerEventAttachment { AttachmentID = att.AttID, FileName = att.FileName, Description = att.Description });
						// The array is rebuilt after every success so that an early return still
						// leaves the event with every attachment added so far.
						evt.Attachments = listAdded.ToArray();
					}
					finally
					{
						if (sOpened != null)
						{
							sOpened.Close();
							// Cleared so the caller's attachment object does not keep a reference
							// to a closed stream.
							att.AttStream = null;
						}
					}
				}
				return 0;
			}), evt, nAuthUID, strLogin);
		}

		public static int ListAttachmentInfo(int nAuthUID, int nMsgID, int nAttID, out MantisItemAttachmentFullDetail att)
		{
			MantisItemAttachmentFullDetail a = null;
			int nRet = Run("ListAttachmentInfo", delegate(MantisSqlConn conn) { return MSS.ListAttachmentInfo(conn, nAuthUID, nMsgID, nAttID, out a); });
			att = a;
			return nRet;
		}

		/// <summary>
		/// The contents of an attachment in a stream positioned at its start.
		/// </summary>
		public static int GetAttachment(int nAuthUID, int nMsgID, int nAttID, int nDBBufSize, out Stream s)
		{
			// Passed by ref, so MSS.GetAttachment may replace it; the stream is returned even on
			// failure, possibly empty.
			Stream ms = new MemoryStream();
			int nRet = Run("GetAttachment", delegate(MantisSqlConn conn) { return MSS.GetAttachment(conn, nAuthUID, nMsgID, nAttID, nDBBufSize, ref ms); });
			ms.Position = 0;
			s = ms;
			return nRet;
		}

		public static int DeleteAttachment(int nAuthUID, string strLogin, int nMsgID, int nAttID, int nItemID)
		{
			VaultTriggerEventDeleteWorkItemAttachment evt = new VaultTriggerEventDeleteWorkItemAttachment { ItemID = nItemID, MsgID = nMsgID };
			return GenerateEventTriggerPlugins(Run("DeleteAttachment", delegate(MantisSqlConn conn)
			{
				string strAuthLogin, strAssignee;
				int nItem, nAccessType, nProjectID, nAssigneeID, nResolverID;
				// the attachment as it was, for the notification of its deletion
				MantisItemAttachmentFullDetail att;
				// Read before the delete for the notification; att may be null, and the ?.
				// operators then leave FileName and Description null.
				MSS.ListAttachmentInfo(conn, nAuthUID, nMsgID, nAttID, out att);
				evt.Attachment = new VaultTriggerEventAttachment { AttachmentID = nAttID, FileName = att?.FileName, Description = att?.Description };
				evt.FileName = evt.Attachment.FileName;
				evt.Description = evt.Attachment.Description;
				int n = MSS.DeleteAttachment(conn, true, nAuthUID, nMsgID, nAttID, out strAuthLogin, out nItem, out nAccessType, out nProjectID, out nAssigneeID, out strAssignee, out nResolverID);
				// The item, access and assignee details come back from the delete itself and are
				// copied only when it succeeded.
				if (n == 0)
				{
					evt.ItemID = nItem;
					evt.AccessType = nAccessType;
					evt.ProjectID = nProjectID;
					evt.AssigneeID = nAssigneeID;
					evt.Assignee = strAssignee;
					evt.ResolverID = nResolverID;
				}
				return n;
			}), evt, nAuthUID, strLogin);
		}

		#endregion

		#region Time log

		public static int AddTimeLogEntries(int nAuthUID, string strLogin, int nItemID, ref MantisItemTimeLogEntryFullDetailColl timeLogEntries)
		{
			// The ref parameter cannot be captured, so a local is used; the entries are objects,
			// so the StatusCode, ID and display fields ApplyTimeLogEntries sets on them reach the
			// caller.
			MantisItemTimeLogEntryFullDetailColl coll = timeLogEntries;
			return Run("AddTimeLogEntries", false, true, delegate(MantisSqlConn conn) { return ApplyTimeLogEntries(conn, nAuthUID, nItemID, coll, null, null); });
		}

		public static int ModifyTimeLogEntries(int nAuthUID, string strLogin, int nItemID, ref MantisItemTimeLogEntryFullDetailColl timeLogEntries)
		{
			MantisItemTimeLogEntryFullDetailColl coll = timeLogEntries;
			return Run("ModifyTimeLogEntries", false, true, delegate(MantisSqlConn conn) { return ApplyTimeLogEntries(conn, nAuthUID, nItemID, null, coll, null); });
		}

		public static int DeleteTimeLogEntries(int nAuthUID, string strLogin, int nItemID, ref MantisItemTimeLogEntryFullDetailColl timeLogEntries)
		{
			MantisItemTimeLogEntryFullDetailColl coll = timeLogEntries;
			return Run("DeleteTimeLogEntries", false, true, delegate(MantisSqlConn conn) { return ApplyTimeLogEntries(conn, nAuthUID, nItemID, null, null, coll); });
		}

		/// <summary>
		/// Adds, changes and deletes time log entries of an item (any list may be null). Each
		/// entry's StatusCode gets its own result; added and changed entries get their display
		/// fields from the database again. Returns the first failure, or 0.
		/// </summary>
		private static int ApplyTimeLogEntries(MantisSqlConn conn, int nAuthUID, int nItemID, MantisItemTimeLogEntryFullDetailColl added,
			MantisItemTimeLogEntryFullDetailColl modified, MantisItemTimeLogEntryFullDetailColl deleted)
		{
			// Deletions run first, then additions, then changes; nRet keeps the first nonzero code
			// while every remaining entry is still tried, e.g. deletes returning 0, 5, 7 give 5
			// with all three attempted.
			int nRet = 0;
			List<int> listReload = new List<int>();
			List<MantisItemTimeLogEntryFullDetail> listEntries = new List<MantisItemTimeLogEntryFullDetail>();
			// A null list is replaced by an empty one so the loop simply does nothing.
			foreach (MantisItemTimeLogEntryFullDetail tle in (deleted ?? new MantisItemTimeLogEntryFullDetailColl()))
			{
				tle.StatusCode = MSS.DeleteTimeLogEntry(conn, nAuthUID, nItemID, tle.TimeLogEntryID);
				nRet = (nRet != 0) ? nRet : tle.StatusCode;
			}
			foreach (MantisItemTimeLogEntryFullDetailColl coll in new MantisItemTimeLogEntryFullDetailColl[] { added, modified })
			{
				if (coll == null)
				{
					continue;
				}
				foreach (MantisItemTimeLogEntryFullDetail tleFull in coll)
				{
					// The MSS calls take a ref MantisItemTimeLogEntry, and a ref argument must
					// have exactly that type, so the entry goes through a base-typed variable and
					// its ID is copied back from it.
					MantisItemTimeLogEntry tle = tleFull;
					// Add or edit is chosen by reference equality with added; if the same
					// collection were passed as both added and modified, both passes would add.
					tleFull.StatusCode = (coll == added) ? MSS.AddTimeLogEntry(conn, nAuthUID, nItemID, ref tle) : MSS.EditTimeLogEntry(conn, nAuthUID, nItemID, ref tle);
					tleFull.TimeLogEntryID = tle.TimeLogEntryID;
					// Only entries that succeeded are reloaded; a failed entry keeps its own
					// StatusCode and its display fields unchanged.
					if (tleFull.StatusCode == 0)
					{
						listReload.Add(tleFull.TimeLogEntryID);
						listEntries.Add(tleFull);
					}
					nRet = (nRet != 0) ? nRet : tleFull.StatusCode;
				}
			}
			// The reload happens only when every step succeeded; its code then becomes the result.
			if (nRet == 0 && listReload.Count > 0)
			{
				Dictionary<int, MantisItemTimeLogEntryFullDetail> dict;
				nRet = MSS.ListTimeLogEntries(conn, nAuthUID, nItemID, listReload, out dict);
				foreach (MantisItemTimeLogEntryFullDetail tleFull in listEntries)
				{
					MantisItemTimeLogEntryFullDetail tleDB;
					// An entry missing from the returned dictionary keeps the display fields it
					// had.
					if (dict != null && dict.TryGetValue(tleFull.TimeLogEntryID, out tleDB))
					{
						tleFull.TimeLogUserLogin = tleDB.TimeLogUserLogin;
						tleFull.TimeLogTypeDisplay = tleDB.TimeLogTypeDisplay;
						tleFull.TimeLogDurationUnitDisplay = tleDB.TimeLogDurationUnitDisplay;
						tleFull.TimeLogDurationDisplay = tleDB.TimeLogDurationDisplay;
						tleFull.TimeLogDateDisplay = tleDB.TimeLogDateDisplay;
						tleFull.TimeLogDurationTotalMinutes = tleDB.TimeLogDurationTotalMinutes;
					}
				}
			}
			return nRet;
		}

		#endregion

		#region Queries

		/// <summary>
		/// Runs a query filter: keywords (see MantisKeywordParser) and tags become XML, the rest
		/// goes as parameters. A keyword expression that does not parse gives
		/// EnumFuncRetVal.INVALIDPARAM.
		/// </summary>
		public static int QueryItems(int nAuthUID, string strSessionID, MantisItemQueryFilter qf, bool bRetrieveContents, out MantisItemExpandedColl mItems, out CloudColl clouds)
		{
			MantisItemExpandedColl items = null;
			CloudColl cc = null;
			int nRet = Run("QueryItems", delegate(MantisSqlConn conn) { return RunQuery(conn, nAuthUID, qf, bRetrieveContents, out items, out cc); });
			// Callers always get non-null collections, even when the query failed.
			mItems = items ?? new MantisItemExpandedColl();
			clouds = cc ?? new CloudColl();
			return nRet;
		}

		private static int RunQuery(MantisSqlConn conn, int nAuthUID, MantisItemQueryFilter qf, bool bRetrieveContents, out MantisItemExpandedColl items, out CloudColl clouds)
		{
			items = null;
			clouds = null;
			string strXmlKeywords;
			try
			{
				// Empty keywords send no keyword XML; an expression GetKeywordSearchXml cannot
				// parse throws, and the exception is turned into a logged warning and
				// INVALIDPARAM.
				strXmlKeywords = string.IsNullOrEmpty(qf.Keywords) ? null : MantisKeywordParser.GetKeywordSearchXml(conn, qf.Keywords);
			}
			catch (Exception e)
			{
				LogMessage(DNLogEntryType.Warning, string.Empty, string.Empty, string.Empty, "QueryItems: " + e.Message, EnumFuncRetVal.INVALIDPARAM);
				return EnumFuncRetVal.INVALIDPARAM;
			}
			// AnyTags and AllTags are each turned into their own keyword XML.
			return MSS.QueryItems(conn, nAuthUID, qf, strXmlKeywords, MantisKeywordParser.ParseTagsIntoXmlKeywords(conn, qf.AnyTags),
				MantisKeywordParser.ParseTagsIntoXmlKeywords(conn, qf.AllTags), bRetrieveContents, out items, out clouds);
		}

		/// <summary>
		/// Runs saved query nQueryID; sq gets the saved query.
		/// </summary>
		public static int RunSavedQuery(int nAuthUID, string strSessionID, int nQueryID, bool bRetrieveContents, ref SavedQuery sq, out MantisItemExpandedColl mItems, out CloudColl clouds)
		{
			// A null sq is replaced by a new SavedQuery, which GetSavedQueryItem fills, including
			// the QueryFilter the query then runs.
			SavedQuery query = sq ?? new SavedQuery();
			MantisItemExpandedColl items = null;
			CloudColl cc = null;
			int nRet = Run("RunSavedQuery", delegate(MantisSqlConn conn)
			{
				int n = MSS.GetSavedQueryItem(conn, nQueryID, ref query);
				return (n != 0) ? n : RunQuery(conn, nAuthUID, query.QueryFilter, bRetrieveContents, out items, out cc);
			});
			sq = query;
			mItems = items ?? new MantisItemExpandedColl();
			clouds = cc ?? new CloudColl();
			return nRet;
		}

		/// <summary>
		/// Runs the saved query of project nProjectID named strName (case-insensitive); sq gets
		/// it. MantisErrorTable.ReportNotFound when there is none.
		/// </summary>
		public static int RunSavedQueryByName(int nAuthUID, string strSessionID, int nProjectID, string strName, ref SavedQuery sq, bool bRetrieveContents, out MantisItemExpandedColl mItems, out CloudColl clouds)
		{
			SavedQuery query = null;
			MantisItemExpandedColl items = null;
			CloudColl cc = null;
			int nRet = Run("RunSavedQueryByName", delegate(MantisSqlConn conn)
			{
				SavedQueryColl queries = new SavedQueryColl();
				int n = MSS.ListSavedQueriesWithDetails(conn, nAuthUID, nProjectID, ref queries);
				if (n != 0)
				{
					return n;
				}
				// ignoreCase is true; if two saved queries differ only in case, Find returns the
				// first in list order.
				query = queries.Find(delegate(SavedQuery q) { return string.Compare(q.Name, strName, true) == 0; });
				if (query == null)
				{
					return (int)MantisErrorTable.ReportNotFound;
				}
				return RunQuery(conn, nAuthUID, query.QueryFilter, bRetrieveContents, out items, out cc);
			});
			// sq is left as the caller passed it when the list failed or no name matched.
			if (query != null)
			{
				sq = query;
			}
			mItems = items ?? new MantisItemExpandedColl();
			clouds = cc ?? new CloudColl();
			return nRet;
		}

		/// <summary>
		/// The latest items of the given projects by date created, modified or commented
		/// (cbDateArea).
		/// </summary>
		public static int QueryMyRecentItems(int nAuthUID, int nRowLimit, byte cbDateArea, int[] arProjectIDs, out MantisItemExpandedColl mItems)
		{
			MantisItemExpandedColl items = null;
			// Like QueryItems, the caller always gets a non-null collection.
			int nRet = Run("QueryMyRecentItems", delegate(MantisSqlConn conn) { return MSS.QueryMyRecentItems(conn, nAuthUID, nRowLimit, cbDateArea, arProjectIDs, out items); });
			mItems = items ?? new MantisItemExpandedColl();
			return nRet;
		}

		public static int AddQuery(int nAuthUID, string strName, MantisItemQueryFilter qf, ref SavedQuery sq)
		{
			SavedQuery query = sq ?? new SavedQuery();
			// The filter XML is built inside the delegate because its root elements come from the
			// connection's database resources.
			int nRet = Run("AddQuery", delegate(MantisSqlConn conn) { return MSS.AddQuery(conn, nAuthUID, strName, qf, BuildQueryFilterXml(conn, qf), ref query); });
			sq = query;
			return nRet;
		}

		public static int ModifyQuery(int nAuthUID, SavedQuery sq)
		{
			// The XML is rebuilt from sq.QueryFilter, so its ID and label lists replace the stored
			// ones.
			return Run("ModifyQuery", delegate(MantisSqlConn conn) { return MSS.ModifyQuery(conn, nAuthUID, BuildQueryFilterXml(conn, sq.QueryFilter), sq); });
		}

		public static int RenameQuery(int nAuthUID, int nQueryID, string strNewName)
		{
			return Run("RenameQuery", delegate(MantisSqlConn conn) { return MSS.RenameQuery(conn, nAuthUID, nQueryID, strNewName); });
		}

		public static int DeleteQuery(int nAuthUID, int nQueryID)
		{
			return Run("DeleteQuery", delegate(MantisSqlConn conn) { return MSS.DeleteQuery(conn, nQueryID); });
		}

		public static int GetSavedQueryDetails(int nAuthUID, int nQueryID, ref SavedQuery sq)
		{
			SavedQuery query = sq ?? new SavedQuery();
			int nRet = Run("GetSavedQueryDetails", delegate(MantisSqlConn conn) { return MSS.GetSavedQueryItem(conn, nQueryID, ref query); });
			sq = query;
			return nRet;
		}

		public static int ListSavedQueries(int nAuthUID, int nProjectID, ref SavedQueryColl queries)
		{
			SavedQueryColl coll = queries ?? new SavedQueryColl();
			int nRet = Run("ListSavedQueries", delegate(MantisSqlConn conn) { return MSS.ListSavedQueries(conn, nAuthUID, nProjectID, ref coll); });
			queries = coll;
			return nRet;
		}

		public static int ListSavedQueriesWithDetails(int nAuthUID, int nProjectID, ref SavedQueryColl queries)
		{
			SavedQueryColl coll = queries ?? new SavedQueryColl();
			int nRet = Run("ListSavedQueriesWithDetails", delegate(MantisSqlConn conn) { return MSS.ListSavedQueriesWithDetails(conn, nAuthUID, nProjectID, ref coll); });
			queries = coll;
			return nRet;
		}

		/// <summary>
		/// The value lists of a filter (projects, types, statuses, ...) as XML: one element per
		/// ID with its label, as the saved-query details are read back.
		/// </summary>
		private static string BuildQueryFilterXml(MantisSqlConn conn, MantisItemQueryFilter qf)
		{
			// The root open and close text are database resources; a null filter gives just the
			// root, with no values.
			StringBuilder sb = new StringBuilder(conn.GetDbResource("XmlRootOpen"));
			if (qf != null)
			{
				// Each list is written with its QueryItemType, so reading the XML back can tell
				// the project IDs from the status IDs and so on.
				AppendFilterValues(sb, QueryItemType.Project, qf.Projects, qf.ProjectStrings);
				AppendFilterValues(sb, QueryItemType.Type, qf.Types, qf.TypeStrings);
				AppendFilterValues(sb, QueryItemType.Status, qf.Statuses, qf.StatusStrings);
				AppendFilterValues(sb, QueryItemType.Priority, qf.Priorities, qf.PriorityStrings);
				AppendFilterValues(sb, QueryItemType.Platform, qf.Platforms, qf.PlatformStrings);
				AppendFilterValues(sb, QueryItemType.Category, qf.Categories, qf.CategoryStrings);
				AppendFilterValues(sb, QueryItemType.Milestone, qf.Milestones, qf.MilestoneStrings);
				AppendFilterValues(sb, QueryItemType.Assignee, qf.Assignees, qf.AssigneeStrings);
				AppendFilterValues(sb, QueryItemType.Resolver, qf.Resolvers, qf.ResolverStrings);
				AppendFilterValues(sb, QueryItemType.Reporter, qf.Reporters, qf.ReporterStrings);
			}
			sb.Append(conn.GetDbResource("XmlRootClose"));
			return sb.ToString();
		}

		private static void AppendFilterValues(StringBuilder sb, QueryItemType qit, int[] arIDs, string[] arLabels)
		{
			// A null ID array writes nothing; labels are matched to IDs by index.
			if (arIDs == null)
			{
				return;
			}
			for (int i = 0; i < arIDs.Length; i++)
			{
				// A missing or null label becomes empty, e.g. IDs {3, 8} with labels {"Open"} give
				// two elements, the second with an empty label.
				string strLabel = (arLabels != null && i < arLabels.Length) ? arLabels[i] : string.Empty;
				// HtmlEncode escapes quotes, ampersands and angle brackets, so a label cannot
				// break out of its attribute; the type is written as the enum's integer value.
				sb.AppendFormat(XMLFMT_QUERYFILTERVALUE, (int)qit, arIDs[i], HttpUtility.HtmlEncode(strLabel ?? string.Empty));
			}
		}

		#endregion

		#region History, summaries and tags

		public static int ListAuditTrail(int nAuthUID, int nItemID, out AuditTrailColl atColl)
		{
			// A new collection is filled in place by MSS.ListAuditTrail and returned even when the
			// call fails.
			AuditTrailColl coll = new AuditTrailColl();
			int nRet = Run("ListAuditTrail", delegate(MantisSqlConn conn) { return MSS.ListAuditTrail(conn, nAuthUID, nItemID, ref coll); });
			atColl = coll;
			return nRet;
		}

		/// <summary>
		/// The changed blocks of one change (nDiffID) of an item's details.
		/// </summary>
		public static int ListAuditTrailDiffItem(int nAuthUID, int nItemID, long nDiffID, bool bFormatForHtml, out ItemDetailsDiffList list)
		{
			ItemDetailsDiffList l = null;
			int nRet = Run("ListAuditTrailDiffItem", delegate(MantisSqlConn conn) { return MSS.ListItemContentDiff(conn, nAuthUID, nItemID, nDiffID, bFormatForHtml, out l); });
			// Never null for the caller; an empty list when MSS gave none.
			list = l ?? new ItemDetailsDiffList();
			return nRet;
		}

		/// <summary>
		/// Old and new value of one field change of an item.
		/// </summary>
		public static int ListItemAuditField(int nAuthUID, int nItemID, int nUserID, DateTime dtWhenChanged, string strFieldName, out string[] arOldNewValues)
		{
			string[] ar = null;
			int nRet = Run("ListItemAuditField", delegate(MantisSqlConn conn) { return MSS.ListItemAuditField(conn, nAuthUID, nItemID, nUserID, dtWhenChanged, strFieldName, out ar); });
			arOldNewValues = ar;
			return nRet;
		}

		public static int ListAtAGlance(int nAuthUID, int nProjectID, out MilestoneAaGColl maagColl)
		{
			MilestoneAaGColl coll = new MilestoneAaGColl();
			// The collection is passed to MSS.ListAtAGlance to be filled and is returned whatever
			// the result code.
			int nRet = Run("ListAtAGlance", delegate(MantisSqlConn conn) { return MSS.ListAtAGlance(conn, nAuthUID, nProjectID, coll); });
			maagColl = coll;
			return nRet;
		}

		/// <summary>
		/// Item counts per milestone, broken down by the field strSummaryCol (an item field such
		/// as Status or Priority). The field's ID column groups the rows, its label names them
		/// and orders them.
		/// </summary>
		public static int ListSummary(int nAuthUID, int nProjectID, string strSummaryCol, out MilestoneSummaryColl msColl)
		{
			MilestoneSummaryColl coll = new MilestoneSummaryColl();
			// Column names are built from the field name: spaces removed, lowercased and prefixed
			// with "i", e.g. "Status" gives "istatus", with ID column "istatusid" and label column
			// "istatus".
			string strCol = "i" + (strSummaryCol ?? string.Empty).Replace(" ", string.Empty).ToLowerInvariant();
			// A name already ending in "id" is used as the ID column as it is, e.g. "Milestone ID"
			// gives "imilestoneid", and the label column drops the "id": "imilestone".
			string strIDCol = strCol.EndsWith("id") ? strCol : strCol + "id";
			string strLabelCol = strCol.EndsWith("id") ? strCol.Substring(0, strCol.Length - 2) : strCol;
			// The label column goes twice, once to name the rows and once to order them; a null
			// strSummaryCol gives "iid" and "i".
			int nRet = Run("ListSummary", delegate(MantisSqlConn conn) { return MSS.ListSummary(conn, nAuthUID, nProjectID, strIDCol, strLabelCol, strLabelCol, coll); });
			msColl = coll;
			return nRet;
		}

		/// <summary>
		/// The tags of the project's open items with their counts.
		/// </summary>
		public static int GetOpenItemTags(int nAuthUID, int nProjectID, bool bOrderFlatAlpha, out Cloud tagCloud)
		{
			Cloud c = null;
			int nRet = Run("GetOpenItemTags", delegate(MantisSqlConn conn) { return MSS.GetOpenItemTags(conn, nAuthUID, nProjectID, bOrderFlatAlpha, out c); });
			// Never null for the caller; an empty Cloud when MSS gave none.
			tagCloud = c ?? new Cloud();
			return nRet;
		}

		#endregion
	}
}
