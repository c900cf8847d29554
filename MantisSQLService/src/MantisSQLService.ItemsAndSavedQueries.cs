/*
 * Calls stored procedures on the supplied connection to add, validate and read issue items, and to
 * list, load, rename and delete saved queries. Each method builds a command, with procedure and
 * parameter names either looked up through GetDbResource or written literally, binds its inputs
 * and a return-value parameter, and runs it. It then maps the procedure's return code onto an
 * application error number, where 0 means success. ListItem and the saved-query readers walk
 * several result sets in a fixed order and use a hashtable keyed by ID to attach rows from later
 * result sets to objects built from earlier ones. The item methods and ListSavedQueries let
 * execution exceptions reach the caller, while the two saved-query detail readers catch them and
 * report through the return value only.
 */
using System;
using System.Web;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using MantisLib;

namespace MantisSQLService
{
	public sealed partial class MantisSQLService
	{
		#region Mantis Functions

		/// <summary>
		/// Inserts mItem through the AddItem procedure. mItem is passed by ref because, when the
		/// procedure returns 0, its ID and MsgID are overwritten with the procedure's output
		/// values. The method returns 0 on success, 1406 or 1009 for the two recognized procedure
		/// codes, and 1102 for any other code. Failures during execution propagate as exceptions.
		/// </summary>
		public static int AddItem(
			MantisSqlConn conn,
			int nAuthUID,
			ref MantisItem mItem,
			string strXmlKeywords,
			string strXmlTags,
			int nAttDBBufSize)
		{
			// This starting value is never returned, because the switch below has a default branch
			// that overwrites it on every path that reaches the return.
			int nError = 1101;
			SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("AddItem"));

			// project id
			AddParam(cmd, conn.GetDbResource("ProjectIDParam"), mItem.ProjectID);
			// type id
			AddParam(cmd, conn.GetDbResource("ItemTypeIDParam"), mItem.TypeID);
			// author user id
			AddParam(cmd, conn.GetDbResource("CreatorUIDParam"), mItem.ReporterID);
			// html
			AddParam(cmd, conn.GetDbResource("HtmlParam"), BitAndIntConverter.ConvertToInt(mItem.Html));
			// subject
			AddParam(cmd, conn.GetDbResource("SubjectParam"), 256, mItem.Description);
			// content
			AddParam(
				cmd, 
				conn.GetDbResource("ContentParam"),
				System.Data.SqlDbType.NText, 
				mItem.Details);
			// status id
			AddParam(cmd, conn.GetDbResource("StatusIDParam"), mItem.StatusID);
			// assignee user id
			AddParamIfNotNone(cmd, conn.GetDbResource("AssigneeUIDParam"), mItem.AssigneeID);
			// resolver user id
			AddParamIfNotNone(cmd, conn.GetDbResource("ResolverUIDParam"), mItem.ResolverID);
			// category id
			AddParamIfNotNone(cmd, conn.GetDbResource("CategoryIDParam"), mItem.CategoryID);
			// milestone id
			AddParamIfNotNone(cmd, conn.GetDbResource("MilestoneIDParam"), mItem.MilestoneID);
			// priority id
			AddParam(cmd, conn.GetDbResource("PriorityIDParam"), mItem.PriorityID);
			// time estimate
			if(mItem.TimeEstimateUnitID > 0)
			{
				// Duration and unit are bound together, and only when the unit ID is positive, so
				// a zero or negative unit leaves both parameters off the call.
				AddParam(cmd, conn.GetDbResource("TimeEstimateDuration"), mItem.TimeEstimateValue);
				AddParam(cmd, conn.GetDbResource("TimeEstimateUnitID"), mItem.TimeEstimateUnitID);
			}
			// version
			AddParamIfNotEmpty(cmd, conn.GetDbResource("VersionParam"), 128, mItem.Version);
			// platform id
			AddParam(cmd, conn.GetDbResource("PlatformIDParam"), mItem.PlatformID);
			// custom field 1
			AddParamIfNotEmpty(cmd, conn.GetDbResource("Custom1Param"), 256, mItem.Custom1);
			// custom field 2
			AddParamIfNotEmpty(cmd, conn.GetDbResource("Custom2Param"), 256, mItem.Custom2);
			// due date
			if(mItem.DueDate != MantisDate.EmptyDate())
			{
				// The due date is bound only when it differs from MantisDate.EmptyDate() and is
				// sent in UTC. The readers in this class convert stored dates back with
				// ToLocalTime.
				AddParam(cmd, conn.GetDbResource("DueDateParam"), SqlDbType.DateTime, mItem.DueDate.ToUniversalTime());
			}
			// access type
			AddParam(cmd, conn.GetDbResource("AccessTypeParam"), (int)mItem.ItemAccessType);
			// keywords
			AddParamIfNotXMLEmpty(cmd, conn.GetDbResource("XmlKeywordsParam"), strXmlKeywords);
			// auth UID
			AddParam(cmd, conn.GetDbResource("AuthUIDParam"), nAuthUID);
			// tags
			AddParamIfNotXMLEmpty(cmd, conn.GetDbResource("XmlItemTagsParam"), strXmlTags);
			// raw tags
			AddParam(cmd, conn.GetDbResource("RawItemTagsParam"), 512, mItem.Tags);
			// return value
			SqlParameter pRetVal = AddReturnParam(cmd);
			// item id out
			SqlParameter pItemIDOut = AddOutputParam(cmd, conn.GetDbResource("ItemIDParam"));
			// msg id out
			SqlParameter pMsgIDOut = AddOutputParam(cmd, conn.GetDbResource("MsgIDParam"));

			// The catch only rethrows, so SQL or connection errors reach the caller unchanged and
			// the return-code mapping below is skipped.
			try
			{
				cmd.ExecuteNonQuery();
			}
			catch(Exception e)
			{
				throw;
			}

			// The procedure's return code is mapped onto application codes. For example, 51406
			// becomes 1406 and 51009 becomes 1009, and any code other than these and 0 becomes
			// 1102.
			switch((int) pRetVal.Value) 
			{
				case 0:
					// The casts assume the procedure filled both output parameters when it returns
					// 0. A DBNull value would make the cast throw InvalidCastException.
					mItem.ID = (int) pItemIDOut.Value;
					mItem.MsgID = (int) pMsgIDOut.Value;
					nError = 0;
					break;
				case 51406:
					nError = 1406;//csERROR_DB_UID_NOT_AUTHORIZED;
					break;
				case 51009:
					nError = 1009;//csERROR_DB_INVALID_CLIENTID;
					break;
				default:
					nError = 1102;//csERROR_DB_ADD_MANTIS_ITEM_FAILED;
					break;
			}

			return nError;
		}
	
		/// <summary>
		/// Asks the ValidateItemID procedure whether nItemID is valid for nAuthUID and writes the
		/// answer to bIsValid. bIsValid is reset to false first, so it stays false if execution
		/// throws. Parameters are built directly here rather than through the AddParam helpers.
		/// </summary>
		public static int ValidateItemID(
			MantisSqlConn conn,
			int nAuthUID,
			int nItemID,
			ref bool bIsValid)
		{
			int nError = 1101;

			bIsValid = false;

			SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ValidateItemID"));

			SqlParameter pItemID = new SqlParameter(conn.GetDbResource("ItemIDParam"), SqlDbType.Int);
			pItemID.Value = nItemID;
			cmd.Parameters.Add(pItemID);

			SqlParameter pAuthUID = new SqlParameter(conn.GetDbResource("UIDParam"), SqlDbType.Int);
			pAuthUID.Value = nAuthUID;
			cmd.Parameters.Add(pAuthUID);

			// This bit parameter is declared as output, and the procedure writes the validity flag
			// into it.
			SqlParameter pIsValidOut = new SqlParameter(conn.GetDbResource("ItemIsValidParam"), SqlDbType.Bit);
			pIsValidOut.Direction = ParameterDirection.Output;
			cmd.Parameters.Add(pIsValidOut);

			SqlParameter pRetVal = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
			pRetVal.Direction = ParameterDirection.ReturnValue;
			cmd.Parameters.Add(pRetVal);
		
			try
			{
				cmd.ExecuteNonQuery();
				// The output bit is read inside the try, right after execution. If the procedure
				// leaves it DBNull, the cast to bool throws.
				bIsValid = (bool) pIsValidOut.Value;
			}
			catch(Exception e)
			{
				throw;
			}

			// Here 51402 maps to 1401, while ListItem maps the same procedure code to 1701.
			switch((int) pRetVal.Value) 
			{
				case 0:
					nError = 0;
					// execute succeeded
					break;
				case 51402:
					nError = 1401;//csERROR_DB_INVALID_ITEM_DETAIL;
					break;
				case 51009:
					nError = 1009;//csERROR_DB_INVALID_CLIENTID;
					break;
				default:
					nError = 1105;//csERROR_DB_SQL;
					break;
			}
			return nError;
		}

	
		/// <summary>
		/// Loads one item through the ListItem procedure by reading its result sets in a fixed
		/// order: item detail, then comments (including the item's own message), attachments,
		/// change sets, and finally time-log entries when bGetItemDetail is true. mifd stays null
		/// unless the first result yields an item. The return code is mapped only after the reader
		/// is closed.
		/// </summary>
		public static int ListItem(
			MantisSqlConn conn,
			int nAuthUID,
			int nItemID,
			bool bGetItemDetail,
			out MantisItemFullDetail mifd)
		{
			int nError = 1101;
			mifd = null;

			SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ListItem"));
		
			// item id
			SqlParameter pItemID = new SqlParameter(conn.GetDbResource("ItemIDParam"), SqlDbType.Int);
			pItemID.Value = nItemID;
			cmd.Parameters.Add(pItemID);

			// auth UID
			SqlParameter pAuthUID = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
			pAuthUID.Value = nAuthUID;
			cmd.Parameters.Add(pAuthUID);

			// get details
			SqlParameter pGetDetail = new SqlParameter(conn.GetDbResource("GetDetailParam"), SqlDbType.Int);
			// The bool flag is converted to an int because the parameter is declared as
			// SqlDbType.Int.
			pGetDetail.Value = BitAndIntConverter.ConvertToInt(bGetItemDetail);
			cmd.Parameters.Add(pGetDetail);

			// return value
			SqlParameter pRetVal = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
			pRetVal.Direction = ParameterDirection.ReturnValue;
			cmd.Parameters.Add(pRetVal);

			SqlDataReader dr = null;

			// nCurMsgID is shared by the comments loop and the change-set loop, which each
			// overwrite it per row.
			int nCurMsgID = 0;
			// htComments maps a message ID to the comment built from that message. The attachment
			// and change-set result sets use it to find the comment that each row belongs to.
			Hashtable htComments = new Hashtable();
			MantisItemComment mcomment = null;

		
			try
			{
				dr = cmd.ExecuteReader(CommandBehavior.Default);

				if (dr != null)
				{
					MantisItemFullDetailColl mifdColl = null;
					// Only the first element of the collection filled from the first result is
					// kept. The code below reads mifdColl.Count without a null check.
					RetrieveMantisFullItemDetails(ref dr, out mifdColl);

					if (mifdColl.Count > 0)
					{
						mifd = mifdColl[0];
					}


					#region Comments

					// second result, comments
					if (mifd != null && dr.NextResult())
					{							
						// Each row is either a comment or the item's own message. When the row's
						// message ID equals mifd.MsgID, it is the item's own message and fills
						// mifd's description, HTML flag and details. For example, with mifd.MsgID
						// 10 and rows for messages 10, 11 and 12, row 10 updates mifd, while 11
						// and 12 become comments registered in htComments.
						while (dr.Read())
						{
							nCurMsgID = dr.GetInt32(0);
						
							if (nCurMsgID != mifd.MsgID)
							{
								mcomment = new MantisItemComment(
									nItemID,
									nCurMsgID,
									dr.GetInt32(1),
									dr.GetString(2),
									dr.GetDateTime(3).ToLocalTime(),
									(dr[4] == System.DBNull.Value) ? string.Empty : dr.GetString(4),
									BitAndIntConverter.ConvertToBool(dr.GetInt32(5)),
									dr.GetString(6));

								// register comment in hashtable
								htComments[nCurMsgID] = mcomment;

								// The collection is created lazily, so Comments stays null when
								// the item has no comments.
								if (mifd.Comments == null)
								{
									mifd.Comments = new MantisItemCommentColl();
								}
								mifd.Comments.Add(mcomment);
							}
							else
							{
								// fill in the issue details
								mifd.Description = (dr[4] == System.DBNull.Value) ? string.Empty : dr.GetString(4);
								mifd.Html = BitAndIntConverter.ConvertToBool(dr.GetInt32(5));
								mifd.Details = dr.GetString(6);
							}
						}
					}
					

					#endregion
					

					#region Attachments

					// third result, attachments
					if (dr.NextResult())
					{
						// Each attachment row carries the message ID it belongs to. Column 3 may
						// be null, in which case Description is left unset.
						MantisItemAttachment att = null;
						while (dr.Read())
						{
							att = new MantisItemAttachment();
							att.MsgID = dr.GetInt32(0);
							att.AttID = dr.GetInt32(1);
							att.FileName = dr.GetString(2);
							
							if (dr[3] != System.DBNull.Value)
							{
								att.Description =  dr.GetString(3);
							}

							att.ReporterUID = dr.GetInt32(4);
							att.AssigneeUID = dr.GetInt32(5);

							// An attachment on a message other than the item's own is routed to
							// the comment with that ID. If no comment was registered for that ID,
							// the attachment is not stored anywhere.
							if (mifd.MsgID != att.MsgID)
							{
								// support for attachments in comments
								mcomment = (MantisItemComment) htComments[att.MsgID];
								
								if (mcomment != null)
								{
									if (mcomment.Attachments == null)
									{
										mcomment.Attachments = new MantisItemAttachmentColl();
									}
									mcomment.Attachments.Add(att);
								}
							}
							else
							{
								if (mifd.Attachments == null)
								{
									mifd.Attachments = new MantisItemAttachmentColl();
								}
								mifd.Attachments.Add(att);
							}
						}
					}
					#endregion

					#region Vault ChangeSets and Items (if any)

					// fourth result, change set items
					if (dr.NextResult())
					{
						// Change-set rows are grouped by consecutive message ID, so rows for one
						// message must arrive together. For example, rows for messages 11, 11 and
						// 12 produce a set for 11 holding two items, stored when the row for 12
						// appears, and a set for 12 stored after the loop.
						ArrayList vcsItemColl = new ArrayList();
						VaultChangeSetItem vcsi = null;
						VaultChangeSet vcsCur = null;
						int nCurRepID = -1;
						int nCurChangeSetMsgID = -1;
						long nCurTxID = -1;

						while (dr.Read())
						{
							nCurMsgID = dr.GetInt32(0);
							nCurRepID = dr.GetInt32(1);
							nCurTxID = dr.GetInt64(2);
						
							// nCurChangeSetMsgID starts at -1, so the first row always opens a new
							// change set.
							if (nCurMsgID != nCurChangeSetMsgID)
							{
								if (vcsCur != null)
								{
									// store items in the change set
									vcsCur.VaultChangeSetItems = (VaultChangeSetItem[]) vcsItemColl.ToArray(typeof(VaultChangeSetItem));

									// add to comment
									((MantisItemComment) htComments[vcsCur.MsgID]).VaultChangeSet = vcsCur;
									
									// The list can be cleared for reuse because ToArray copied its
									// contents into a new array.
									vcsItemColl.Clear();
								}

								vcsCur = new VaultChangeSet();
								vcsCur.MsgID = nCurChangeSetMsgID = nCurMsgID;
								vcsCur.RepID = nCurRepID;
								vcsCur.TxID = nCurTxID;
							}

							vcsi = new VaultChangeSetItem();
							vcsi.ID = dr.GetInt64(3);
							vcsi.Version = dr.GetInt64(4);
							vcsi.ObjVerID = dr.GetInt64(5);
							vcsi.FullPath = dr.GetString(6);
						
							vcsItemColl.Add(vcsi);
						}

						// The loop stores a set only when the message ID changes, so the last open
						// set is stored here. The htComments lookup is dereferenced without a null
						// check, which requires a comment to exist for that message ID.
						if (vcsCur != null)
						{
							// store items in the change set
							vcsCur.VaultChangeSetItems = (VaultChangeSetItem[]) vcsItemColl.ToArray(typeof(VaultChangeSetItem));

							// add to comment
							((MantisItemComment) htComments[vcsCur.MsgID]).VaultChangeSet = vcsCur;

							vcsItemColl.Clear();
						}

					}

					#endregion

					#region Time Log Entries

					// Time-log entries are read only when details were requested. Each row is
					// converted by RetrieveMantisTimeLogEntry, and the collection is created
					// lazily on the first row.
					if (bGetItemDetail && dr.NextResult())
					{
						while (dr.Read())
						{
							if (mifd.TimeLogEntries == null)
							{
								mifd.TimeLogEntries = new MantisItemTimeLogEntryFullDetailColl();
							}
							mifd.TimeLogEntries.Add(RetrieveMantisTimeLogEntry(dr));
						}
					}

					#endregion
				}
			}
			catch
			{
				throw;
			}
			finally 
			{
				// Closing here runs whether reading succeeded or threw. The closed reader is also
				// what lets the return-value parameter be read below.
				if(dr != null && !dr.IsClosed)
				{
					dr.Close();
				}
			}

			// With a data reader, ADO.NET fills the return-value parameter only after the reader
			// is closed, so this mapping must come after the finally block.
			switch((int) pRetVal.Value) 
			{
				case 0:
					// execute succeeded
					nError = 0;
					break;
				case 51402:
					nError = 1701;//csERROR_DB_UID_NOT_AUTHORIZED_TO_VIEW_ITEM;
					break;
				case 51009:
					nError = 1009;//csERROR_DB_INVALID_CLIENTID;
					break;
				default:
					nError = 1105;//csERROR_DB_SQL;
					break;
			}
			return nError;
		}
	

		#region private methods

		/// <summary>
		/// Maps the current row of the time-log result to a detail object. Columns 7 and 8 may be
		/// null and are then left unset. The display text joins the duration value and the unit
		/// display, so 3 and "hours" give "3 hours". The date uses the day, abbreviated-month and
		/// four-digit-year pattern of the current culture.
		/// </summary>
		private static MantisItemTimeLogEntryFullDetail RetrieveMantisTimeLogEntry(SqlDataReader dr)
		{
			MantisItemTimeLogEntryFullDetail tleFullDetail = new MantisItemTimeLogEntryFullDetail();
			tleFullDetail.TimeLogEntryID = dr.GetInt32(0); 
			tleFullDetail.TimeLogUID = dr.GetInt32(1);
			tleFullDetail.TimeLogDate = dr.GetDateTime(2).ToLocalTime();
			tleFullDetail.TimeLogTypeID = dr.GetInt32(3);
			tleFullDetail.TimeLogDurationValue = dr.GetInt32(4);
			tleFullDetail.TimeLogDurationUnitID = dr.GetInt32(5);
			tleFullDetail.TimeLogDurationTotalMinutes = dr.GetInt32(6);
			if (! dr.IsDBNull(7))
			{
				tleFullDetail.TimeLogComment = dr.GetString(7);
			}
			if (! dr.IsDBNull(8))
			{
				tleFullDetail.TimeLogUserLogin = dr.GetString(8);
			}
			tleFullDetail.TimeLogTypeDisplay = dr.GetString(9);
			tleFullDetail.TimeLogDurationUnitDisplay = dr.GetString(10);
			tleFullDetail.TimeLogDurationDisplay = string.Format("{0} {1}", dr.GetInt32(4), dr.GetString(10));
			tleFullDetail.TimeLogDateDisplay = tleFullDetail.TimeLogDate.ToString("dd-MMM-yyyy");

			return tleFullDetail;
		}
		#endregion

		/// <summary>
		/// Returns a new array one element longer than orig, with newval at the end, and leaves
		/// orig unchanged. A null or empty orig yields a single-element array. For example,
		/// {"a","b"} plus "c" gives {"a","b","c"}. Each call copies the whole array.
		/// </summary>
		private static string[] AddToArray(string[] orig, string newval)
		{
			if (orig == null || orig.Length == 0) 
			{
				return new string[1]{newval};
			}

			string[] newall = new string[orig.Length + 1];
			orig.CopyTo(newall, 0);
			newall[newall.Length-1] = newval;
			
			return newall;
		}

		/// <summary>
		/// Reads every saved query for a user and project. The first result has one row per query
		/// with its filter columns. The second result has attribute rows keyed by query ID, which
		/// are added only as display strings. Queries are appended to the caller's collection,
		/// which must already exist. Exceptions are caught, and the procedure's return code is not
		/// read.
		/// </summary>
		public static int ListSavedQueriesWithDetails(
			MantisSqlConn conn,
			int nAuthUID,
			int nPid,
			ref SavedQueryColl queries)
		{
			int rv = 1101;
			SqlDataReader dr=null;
			// The hashtable is keyed by query ID, so a repeated ID keeps the last row. Its
			// enumeration order is unspecified, so the queries need not come back in result order.
			Hashtable sharedQueries = new Hashtable();
			// key = id, value = SavedQuery

			int tab = 0;
			string[] tags = null;

			SqlCommand sqlcmd = conn.CreateSqlStoredProc  ( "splistsavedqueriesdetails" );

			AddParam(sqlcmd, "@userid", nAuthUID);
			AddParam(sqlcmd, "@projectid", nPid);
			AddReturnParam(sqlcmd);

			try 
			{
				dr = sqlcmd.ExecuteReader(CommandBehavior.Default);
			}
			catch(Exception e)
			{
				rv = 1105;
			}

			try
			{
				if (dr != null)
				{
					while (dr.Read())
					{
						tags = null;

						SavedQuery query = new SavedQuery();
						query.QueryID = dr.GetInt32(0);
						query.Name = dr.GetString(1);
						
						MantisItemQueryFilter qf = new MantisItemQueryFilter();
						qf.Keywords = dr.IsDBNull(2) ? null : dr.GetString(2);
						qf.RowLimit = dr.GetInt32(4);
						qf.DateItemAreas = dr.GetByte(5);
						qf.DateTo = dr.GetDateTime(6);
						qf.DateFrom = dr.GetDateTime(7);
						qf.KeywordAreas = dr.GetByte(8);
						qf.ProjectLevelFilterID = dr.GetInt32(10);
						qf.Version = dr.IsDBNull(11) ? string.Empty : dr.GetString(11);
						qf.CustomLabel1 = dr.IsDBNull(12) ? null : dr.GetString(12);
						qf.CustomLabel2 = dr.IsDBNull(13) ? null : dr.GetString(13);
						// A value of 1 means Public and any other value means Private.
						// GetSavedQueryItem casts the column directly instead.
						qf.ItemAccessType = dr.GetInt32(14) == 1 ? AccessType.Public : AccessType.Private;

						// Up to two sorts are read, each from a name column and a direction byte
						// (columns 15 and 16, then 17 and 18). Sorts stays unset when both name
						// columns are null.
						ArrayList sorts = new ArrayList();
						if (!dr.IsDBNull(15))
						{
							MantisItemQuerySort sort = new MantisItemQuerySort(
								dr.GetString(15),
								BitAndIntConverter.ConvertToBool(dr.GetByte(16)));
							sorts.Add(sort);
						}
						if (!dr.IsDBNull(17))
						{
							MantisItemQuerySort sort = new MantisItemQuerySort(
								dr.GetString(17),
								BitAndIntConverter.ConvertToBool(dr.GetByte(18)));
							sorts.Add(sort);
						}
						if (sorts.Count > 0)
						{
							qf.Sorts = (MantisItemQuerySort[]) sorts.ToArray(typeof(MantisItemQuerySort));
						}

						// Column 19 selects the tag mode. A value of 2 searches for items without
						// tags and ignores the tag text. A value of 1 puts the parsed tags in
						// AllTags, and 0 puts them in AnyTags. Any other value, or a null tag
						// column, leaves the tag filters unset.
						tab = dr.GetByte(19);
						
						if(!dr.IsDBNull(20) && tab != 2)
						{
							tags = MantisTagParser.ParseAndNormalize(dr.GetString(20));
						}
						
						if(tab == 2)
						{
							qf.SearchItemsWithNoTags = true;
						}
						else if(tab == 1 && tags != null)
						{
							qf.AllTags = tags;
						}
						else if(tab == 0 && tags != null)
						{
							qf.AnyTags = tags;
						}

						query.QueryFilter = qf;
						
						sharedQueries[query.QueryID] = query;
					}

					if (dr.NextResult())
					{
						while (dr.Read())
						{
							// attributes
							int quid = dr.GetInt32(0);
							int val = dr.GetInt32(1);
							string sz = dr.GetString(2);

							// Attribute rows whose query ID did not appear in the first result are
							// skipped. Type values without a matching case are ignored.
							SavedQuery query = (SavedQuery) sharedQueries[quid];
							if (query != null)
							{
								switch ( (QueryItemType) val )
								{
									case QueryItemType.Assignee:
										query.QueryFilter.AssigneeStrings = AddToArray(query.QueryFilter.AssigneeStrings, sz);
										break;
									case QueryItemType.Category:
										query.QueryFilter.CategoryStrings = AddToArray(query.QueryFilter.CategoryStrings, sz);
										break;
									case QueryItemType.Milestone:
										query.QueryFilter.MilestoneStrings = AddToArray(query.QueryFilter.MilestoneStrings, sz);
										break;
									case QueryItemType.Platform:
										query.QueryFilter.PlatformStrings = AddToArray(query.QueryFilter.PlatformStrings, sz);
										break;
									case QueryItemType.Priority:
										query.QueryFilter.PriorityStrings = AddToArray(query.QueryFilter.PriorityStrings, sz);
										break;
									case QueryItemType.Reporter:
										query.QueryFilter.ReporterStrings = AddToArray(query.QueryFilter.ReporterStrings, sz);
										break;
									case QueryItemType.Resolver:
										query.QueryFilter.ResolverStrings = AddToArray(query.QueryFilter.ResolverStrings, sz);
										break;
									case QueryItemType.Status:
										query.QueryFilter.StatusStrings = AddToArray(query.QueryFilter.StatusStrings, sz);
										break;
									case QueryItemType.Type:
										query.QueryFilter.TypeStrings = AddToArray(query.QueryFilter.TypeStrings, sz);
										break;
									case QueryItemType.Project:
										query.QueryFilter.ProjectStrings = AddToArray(query.QueryFilter.ProjectStrings, sz);
										break;
								}
							}
						}
					}

					// add to collection
					foreach(SavedQuery query in sharedQueries.Values)
					{
						queries.Add(query);
					}
					dr.Close();
					// rv becomes 0 only after both result sets were read without an exception.
					rv = 0;
				}
				else
				{
					rv = 1105;
				}
			}
			catch(Exception err)
			{
				// The exception is caught without rethrowing, so rv keeps its earlier value: 1101
				// for a failure while reading, or 1105 if execution had failed.
				string s = err.Message;
			}
			return rv;
		}

		/// <summary>
		/// Loads one saved query by ID. query is replaced only when the first result has a row, and
		/// it is otherwise left as passed while the method still returns 0. In this procedure's
		/// second result, column 0 is the attribute type, column 1 the numeric ID and column 2 the
		/// display string.
		/// </summary>
		public static int GetSavedQueryItem(MantisSqlConn conn,
											int queryid,
											ref SavedQuery query)
		{
			int rv = 1101;
			SqlDataReader dr=null;

			int tab = 0;
			string[] tags = null;

			SqlCommand sqlcmd = conn.CreateSqlStoredProc  ( "splistsavedquerydetails" );
			AddParam(sqlcmd, "@queryid", queryid);
			AddReturnParam(sqlcmd);

			try 
			{
				dr = sqlcmd.ExecuteReader(CommandBehavior.Default);
			}
			catch(Exception e)
			{
				rv = 1105;
			}

			try
			{
				if (dr != null)
				{
					if(dr.Read())
					{
						query = new SavedQuery();
						query.QueryID = dr.GetInt32(0);
						query.Name = dr.GetString(1);
						
						MantisItemQueryFilter qf = new MantisItemQueryFilter();
						qf.Keywords = dr.IsDBNull(2) ? null : dr.GetString(2);
						qf.RowLimit = dr.GetInt32(4);
						qf.DateItemAreas = dr.GetByte(5);
						qf.DateTo = dr.GetDateTime(6);
						qf.DateFrom = dr.GetDateTime(7);
						qf.KeywordAreas = dr.GetByte(8);
						qf.ProjectLevelFilterID = dr.GetInt32(10);
						qf.Version = dr.IsDBNull(11) ? string.Empty : dr.GetString(11);
						qf.CustomLabel1 = dr.IsDBNull(12) ? null : dr.GetString(12);
						qf.CustomLabel2 = dr.IsDBNull(13) ? null : dr.GetString(13);
						// The access type column is cast directly to AccessType here, unlike the
						// 1-means-Public test in ListSavedQueriesWithDetails.
						qf.ItemAccessType = (AccessType)dr.GetInt32(14);

						ArrayList sorts = new ArrayList();
						if (!dr.IsDBNull(15))
						{
							MantisItemQuerySort sort = new MantisItemQuerySort(
								dr.GetString(15),
								BitAndIntConverter.ConvertToBool(dr.GetByte(16)));
							sorts.Add(sort);
						}
						if (!dr.IsDBNull(17))
						{
							MantisItemQuerySort sort = new MantisItemQuerySort(
								dr.GetString(17),
								BitAndIntConverter.ConvertToBool(dr.GetByte(18)));
							sorts.Add(sort);
						}
						if (sorts.Count > 0)
						{
							qf.Sorts = (MantisItemQuerySort[]) sorts.ToArray(typeof(MantisItemQuerySort));
						}

						tab = dr.GetByte(19);
						
						if(!dr.IsDBNull(20) && tab != 2)
						{
							tags = MantisTagParser.ParseAndNormalize(dr.GetString(20));
						}
						
						if(tab == 2)
						{
							qf.SearchItemsWithNoTags = true;
						}
						else if(tab == 1 && tags != null)
						{
							qf.AllTags = tags;
						}
						else if(tab == 0 && tags != null)
						{
							qf.AnyTags = tags;
						}

						// Each attribute type has an ID list and a parallel display-string list
						// filled in the same step. Index i of Assignees therefore matches index i
						// of AssigneeStrings.
						ArrayList assignee = new ArrayList();
						ArrayList osassignee = new ArrayList();
						ArrayList category = new ArrayList();
						ArrayList oscategory = new ArrayList();
						ArrayList milestone = new ArrayList();
						ArrayList osmilestone = new ArrayList();
						ArrayList platform = new ArrayList();
						ArrayList osplatform = new ArrayList();
						ArrayList priority = new ArrayList();
						ArrayList ospriority = new ArrayList();
						ArrayList reporter = new ArrayList();
						ArrayList osreporter = new ArrayList();
						ArrayList resolver = new ArrayList();
						ArrayList osresolver = new ArrayList();
						ArrayList status = new ArrayList();
						ArrayList osstatus = new ArrayList();
						ArrayList type = new ArrayList();
						ArrayList ostype = new ArrayList();
						ArrayList project = new ArrayList();
						ArrayList osproject = new ArrayList();

						if (dr.NextResult())
						{
							while (dr.Read())
							{
								// attributes
								int val = dr.GetInt32(1);
								string sz = dr.GetString(2);
								switch ((QueryItemType) dr.GetInt32(0))
								{
									case QueryItemType.Assignee:
										assignee.Add(val);
										osassignee.Add(sz);
										break;
									case QueryItemType.Category:
										category.Add(val);
										oscategory.Add(sz);
										break;
									case QueryItemType.Milestone:
										milestone.Add(val);
										osmilestone.Add(sz);
										break;
									case QueryItemType.Platform:
										platform.Add(val);
										osplatform.Add(sz);
										break;
									case QueryItemType.Priority:
										priority.Add(val);
										ospriority.Add(sz);
										break;
									case QueryItemType.Reporter:
										reporter.Add(val);
										osreporter.Add(sz);
										break;
									case QueryItemType.Resolver:
										resolver.Add(val);
										osresolver.Add(sz);
										break;
									case QueryItemType.Status:
										status.Add(val);
										osstatus.Add(sz);
										break;
									case QueryItemType.Type:
										type.Add(val);
										ostype.Add(sz);
										break;
									case QueryItemType.Project:
										project.Add(val);
										osproject.Add(sz);
										break;
								}
							}
						}

						// These arrays are always assigned and are empty when no rows of that type
						// exist. ToArray unboxes the stored ints into int arrays.
						qf.Assignees = (int[]) assignee.ToArray(typeof(int));
						qf.Categories = (int[]) category.ToArray(typeof(int));
						qf.Milestones = (int[]) milestone.ToArray(typeof(int));
						qf.Platforms = (int[]) platform.ToArray(typeof(int));
						qf.Priorities = (int[]) priority.ToArray(typeof(int));
						qf.Reporters = (int[]) reporter.ToArray(typeof(int));
						qf.Resolvers = (int[]) resolver.ToArray(typeof(int));
						qf.Statuses = (int[]) status.ToArray(typeof(int));
						qf.Types = (int[]) type.ToArray(typeof(int));
						qf.Projects = (int[]) project.ToArray(typeof(int));

						qf.AssigneeStrings = (string[]) osassignee.ToArray(typeof(string));
						qf.CategoryStrings = (string[]) oscategory.ToArray(typeof(string));
						qf.MilestoneStrings = (string[]) osmilestone.ToArray(typeof(string));
						qf.PlatformStrings = (string[]) osplatform.ToArray(typeof(string));
						qf.PriorityStrings = (string[]) ospriority.ToArray(typeof(string));
						qf.ReporterStrings = (string[]) osreporter.ToArray(typeof(string));
						qf.ResolverStrings = (string[]) osresolver.ToArray(typeof(string));
						qf.StatusStrings = (string[]) osstatus.ToArray(typeof(string));
						qf.TypeStrings = (string[]) ostype.ToArray(typeof(string));
						qf.ProjectStrings = (string[]) osproject.ToArray(typeof(string));

						query.QueryFilter = qf;
					}

					dr.Close();
					rv = 0;
				}
				else
				{
					rv = 1105;
				}
			}
			catch(Exception err)
			{
				string s = err.Message;
			}
			return rv;
		}
		
		/// <summary>
		/// Replaces queries with a new collection of ID and name pairs from splistsavedqueries,
		/// reading a single result. Exceptions propagate, and the return code is mapped after the
		/// finally block has closed the reader.
		/// </summary>
		public static int ListSavedQueries(
			MantisSqlConn conn,
			int nAuthUID,
			int nPid,
			ref SavedQueryColl queries)
		{
			int nError = 1101;
			SqlDataReader dr = null;

			queries = new SavedQueryColl();

			SqlCommand cmd = conn.CreateSqlStoredProc("splistsavedqueries");

			AddParam(cmd, "@userid", nAuthUID);
			AddParam(cmd, "@projectid", nPid);

			SqlParameter pRetVal = AddReturnParam(cmd);

			try
			{
				dr = cmd.ExecuteReader(CommandBehavior.SingleResult);

				while (dr.Read())
				{
					SavedQuery query = new SavedQuery(dr.GetInt32(0), dr.GetString(1));
					queries.Add(query);
				}
			}
			catch
			{
				throw;
			}
			finally 
			{
				if(dr != null && !dr.IsClosed)
				{
					dr.Close();
				}
			}
			switch((int) pRetVal.Value) 
			{
				case 0:
					nError = 0;
					break;
				case 51009:
					nError = 1009;//csERROR_DB_INVALID_CLIENTID;
					break;
				default:
					nError = 1105;//csERROR_DB_SQL;
					break;
			}
			return nError;
		}

		/// <summary>
		/// Renames the saved query qid for user nauthid through sprenamequery. The name is bound as
		/// a 128-length parameter. Any nonzero procedure return becomes 1106, and execution
		/// exceptions propagate.
		/// </summary>
		public static int RenameQuery(MantisSqlConn conn,
									  int nauthid,
									  int qid,
									  string newname)
		{
			int rv = 1101; // internal db error
        
			SqlCommand cmd = conn.CreateSqlStoredProc ( "sprenamequery" );
			AddParam(cmd, "@favid", qid);
			AddParam(cmd, "@favname", 128, newname);
			AddParam(cmd, "@userid", nauthid);
			SqlParameter pRetVal = AddReturnParam(cmd);

			try 
			{
				cmd.ExecuteNonQuery();
			}
			catch(Exception e)
			{
				throw;
			}

			int val = (int)pRetVal.Value;
			if (val == 0)
			{
				rv = 0;
			}
			else
			{
				rv = 1106; // can't rename
			}

			return rv;
		}

		/// <summary>
		/// Deletes the saved query qid through spdeletequery. Only the query ID is passed, with no
		/// user ID. Any nonzero return becomes 1106, and execution exceptions propagate.
		/// </summary>
		public static int DeleteQuery(MantisSqlConn conn,
									  int qid)
		{
			int rv = 1101; // internal db error
        
			SqlCommand cmd = conn.CreateSqlStoredProc ( "spdeletequery" );
			AddParam(cmd, "@favid", qid);
			SqlParameter pRetVal = AddReturnParam(cmd);

			try 
			{
				cmd.ExecuteNonQuery();
			}
			catch(Exception e)
			{
				throw;
			}

			int val = (int)pRetVal.Value;
			if (val == 0)
			{
				rv = 0;
			}
			else
			{
				rv = 1106; // can't delete
			}

			return rv;
		}
		#endregion
	}
}
