/*
 * Saves item queries, item edits, item content diffs and time log entries through stored
 * procedures, and reads diffs and audited field values back. The methods build a SqlCommand from
 * conn, with procedure and parameter names either written as literals or looked up through
 * conn.GetDbResource, bind their inputs, execute, and map the procedure's return value to an int
 * result where 0 means success. Results that carry data go back to the caller through ref or out
 * arguments. Where a data reader is used, it is closed before the return parameter is read,
 * because SqlClient fills return and output parameters only after the reader is closed.
 */
using System;
using System.Security.Permissions;
using System.Data;
using System.Data.SqlClient;
using System.Web;


namespace MantisSQLService
{
	public sealed partial class MantisSQLService
	{
		public static int ModifyQuery(MantisSqlConn conn, int nAuthUID,
										string strXML, MantisLib.SavedQuery sq)
		{
			// Every path that reaches the return overwrites this preset, since execution either
			// throws or sets 0 or UnknownError below.
			int nResultCode = (int)MantisLib.MantisErrorTable.ServiceInternalError;
			int tagFilterType = 0;
			// tags stays null unless AnyTags or AllTags supplies a list below, and in that case
			// @tags is bound with a null value.
			string tags = null;

			string strXmlEmpty = conn.GetDbResource("XmlEmpty");

			SqlCommand cmd = conn.CreateSqlStoredProc("spmodifyquery");

			AddParam(cmd, "@favid",				sq.QueryID);
			AddParam(cmd, "@userid",			nAuthUID);
			AddParam(cmd, "@favname",			128,
				sq.Name
			);
			// This parameter name comes from the connection's resource lookup, while the
			// neighbouring names are literal @-prefixed strings.
			AddParam(cmd, conn.GetDbResource("ProjectIDParam"),
				sq.QueryFilter.ProjectLevelFilterID);
			AddParam(cmd, "@keywords",			3072,	
				sq.QueryFilter.Keywords
			);
			// @retrievecontents is bound as 0 on every call.
			AddParam(cmd, "@retrievecontents",	0);

			AddParamIfNotXMLEmpty(cmd, conn.GetDbResource("XmlParam"),
				strXML
			);

			AddParam(cmd, conn.GetDbResource("VersionParam"), 128,			
				sq.QueryFilter.Version
			);
			AddParam(cmd, conn.GetDbResource("Custom1Param"), 256,			
				sq.QueryFilter.CustomLabel1
			);
			AddParam(cmd, conn.GetDbResource("Custom2Param"), 256,			
				sq.QueryFilter.CustomLabel2
			);
			AddParam(
				cmd, 
				conn.GetDbResource("AccessTypeParam"),
				(int)sq.QueryFilter.ItemAccessType
			);
			AddParam(cmd, "@dateareas",			(int)sq.QueryFilter.DateItemAreas);
			// An empty DateFrom is replaced with MantisDate.EmptyDate(), so any value IsEmptyDate
			// accepts reaches the procedure as that one value. Non-empty filter dates are sent as
			// they are, without the ToUniversalTime conversion that ModifyItem applies.
			AddParam(
				cmd,
				"@datefrom", 
				System.Data.SqlDbType.DateTime,
				(MantisLib.MantisDate.IsEmptyDate(sq.QueryFilter.DateFrom) != true)?
					sq.QueryFilter.DateFrom :
					MantisLib.MantisDate.EmptyDate()
			);
			AddParam(
				cmd,
				"@dateto", 
				System.Data.SqlDbType.DateTime,
				(MantisLib.MantisDate.IsEmptyDate(sq.QueryFilter.DateTo) != true)?
					sq.QueryFilter.DateTo :
					MantisLib.MantisDate.EmptyDate()
			);
			AddParam(cmd, "@keywordareas",		(int)sq.QueryFilter.KeywordAreas);
			AddParam(cmd, "@rowlimit",			sq.QueryFilter.RowLimit);
			// Only the first two entries of Sorts are bound, as @sort1/@s1ascending and
			// @sort2/@s2ascending. A null entry skips its own pair, and any third or later entry
			// is ignored; for example Sorts = {null, s} binds only @sort2 and @s2ascending.
			if (((sq.QueryFilter.Sorts != null) && (sq.QueryFilter.Sorts.Length > 0)) &&
				((sq.QueryFilter.Sorts != null) && (sq.QueryFilter.Sorts.Length > 0)))
			{
				if(sq.QueryFilter.Sorts[0] != null)
				{
					AddParam(cmd, "@sort1", System.Data.SqlDbType.NVarChar,
						sq.QueryFilter.Sorts[0].Column);
					AddParam(cmd, "@s1ascending", System.Data.SqlDbType.TinyInt,
						BitAndIntConverter.ConvertToInt(sq.QueryFilter.Sorts[0].SortAscending));
				}
				if((sq.QueryFilter.Sorts.Length > 1) && (sq.QueryFilter.Sorts[1] != null))
				{
					AddParam(cmd, "@sort2", System.Data.SqlDbType.NVarChar,
						sq.QueryFilter.Sorts[1].Column);
					AddParam(cmd, "@s2ascending", System.Data.SqlDbType.TinyInt,
						BitAndIntConverter.ConvertToInt(sq.QueryFilter.Sorts[1].SortAscending));
				}
			}

			/* tags */
			if(sq.QueryFilter.SearchItemsWithNoTags == true)
			{
				// The tag branches are tested in order, so SearchItemsWithNoTags wins over any tag
				// list and AnyTags wins over AllTags. With AnyTags = [a] and AllTags = [b], only a
				// is sent, as an any-tag filter; in this no-tags branch tags stays null.
				tagFilterType = (int)MantisLib.MantisItemQueryTagFilterType.SearchItemsWitNoTags;
			}
			else if ((sq.QueryFilter.AnyTags != null) && (sq.QueryFilter.AnyTags.Length > 0 ))
			{
				tagFilterType = (int)MantisLib.MantisItemQueryTagFilterType.SearchItemsHavingAnyTag;
				tags = MantisLib.MantisTagParser.ConvertToString(sq.QueryFilter.AnyTags);
			}
			else if ((sq.QueryFilter.AllTags != null) && (sq.QueryFilter.AllTags.Length > 0 ))
			{
				tagFilterType = (int)MantisLib.MantisItemQueryTagFilterType.SearchItemsHavingAllTags;
				tags = MantisLib.MantisTagParser.ConvertToString(sq.QueryFilter.AllTags);
			}
			else
			{
				// With no tag criteria the type still becomes SearchItemsHavingAnyTag, but tags
				// stays null, so no tag list is sent.
				tagFilterType = (int)MantisLib.MantisItemQueryTagFilterType.SearchItemsHavingAnyTag;
			}
			AddParam(cmd, "@tagfiltertype", System.Data.SqlDbType.TinyInt, tagFilterType);
			AddParam(cmd, "@tags", System.Data.SqlDbType.NVarChar, tags);


			// After execution this parameter holds the procedure's return value, and 0 is the only
			// value treated as success.
			SqlParameter pOutErrVal = AddReturnParam(cmd);


			// Exceptions from the command are rethrown unchanged, so SqlException and connection
			// failures reach the caller instead of becoming a result code.
			try
			{
				cmd.ExecuteNonQuery();
			}
			catch(Exception)
			{
				throw;
			}

			int nStoredProcErrSevVal = (int)pOutErrVal.Value;

			if (nStoredProcErrSevVal == 0)
			{
				nResultCode = 0;
			}
			else
			{
				nResultCode = (int)MantisLib.MantisErrorTable.UnknownError;			
			}

			return nResultCode;
		}

		public static int AddQuery(MantisSqlConn conn, int nAuthUID,
									 string name,
									 MantisLib.MantisItemQueryFilter filter, string strXML, 
									 ref MantisLib.SavedQuery sq)
		{
			int nResultCode = (int)MantisLib.MantisErrorTable.ServiceInternalError;
			int tagFilterType = 0;
			string tags = null;

			string strXmlEmpty = conn.GetDbResource("XmlEmpty");

			SqlCommand cmd = conn.CreateSqlStoredProc("spaddquery");

			AddParam(cmd, "@userid",			nAuthUID);
			AddParam(cmd, "@favname",			128,
				name
			);
			AddParam(cmd, conn.GetDbResource("ProjectIDParam"),
				filter.ProjectLevelFilterID);
			AddParam(cmd, "@keywords",			3072,	
				filter.Keywords
			);
			AddParam(cmd, "@retrievecontents",	0);

			AddParamIfNotXMLEmpty(cmd, conn.GetDbResource("XmlParam"),
				strXML
			);

			AddParam(cmd, conn.GetDbResource("VersionParam"), 128,			
				filter.Version
			);
			AddParam(cmd, conn.GetDbResource("Custom1Param"), 256,			
				filter.CustomLabel1
			);
			AddParam(cmd, conn.GetDbResource("Custom2Param"), 256,			
				filter.CustomLabel2
			);
			AddParam(
				cmd, 
				conn.GetDbResource("AccessTypeParam"),
				(int)filter.ItemAccessType
			);
			AddParam(cmd, "@dateareas",			(int)filter.DateItemAreas);
			AddParam(
				cmd,
				"@datefrom", 
				System.Data.SqlDbType.DateTime,
				(MantisLib.MantisDate.IsEmptyDate(filter.DateFrom) != true)?
					filter.DateFrom :
					MantisLib.MantisDate.EmptyDate()
			);
			AddParam(
				cmd,
				"@dateto", 
				System.Data.SqlDbType.DateTime,
				(MantisLib.MantisDate.IsEmptyDate(filter.DateTo) != true)?
					filter.DateTo :
					MantisLib.MantisDate.EmptyDate()
			);
			AddParam(cmd, "@keywordareas",		(int)filter.KeywordAreas);
			AddParam(cmd, "@rowlimit",			filter.RowLimit);
			// Same two-slot rule as ModifyQuery: only Sorts[0] and Sorts[1] are bound, each one
			// only when it is non-null.
			if ((filter.Sorts != null) && (filter.Sorts.Length > 0))
			{
				if(filter.Sorts[0] != null)
				{
					AddParam(cmd, "@sort1", System.Data.SqlDbType.NVarChar,
						filter.Sorts[0].Column);
					AddParam(cmd, "@s1ascending", System.Data.SqlDbType.TinyInt,
						BitAndIntConverter.ConvertToInt(filter.Sorts[0].SortAscending));
				}
				if((filter.Sorts.Length > 1) && (filter.Sorts[1] != null))
				{
					AddParam(cmd, "@sort2", System.Data.SqlDbType.NVarChar,
						filter.Sorts[1].Column);
					AddParam(cmd, "@s2ascending", System.Data.SqlDbType.TinyInt,
						BitAndIntConverter.ConvertToInt(filter.Sorts[1].SortAscending));
				}
			}

			/* tags */
			if(filter.SearchItemsWithNoTags == true)
			{
				// Same precedence as ModifyQuery: the no-tags flag beats AnyTags, and AnyTags
				// beats AllTags.
				tagFilterType = (int)MantisLib.MantisItemQueryTagFilterType.SearchItemsWitNoTags;
			}
			else if ((filter.AnyTags != null) && (filter.AnyTags.Length > 0 ))
			{
				tags = MantisLib.MantisTagParser.ConvertToString(filter.AnyTags);
				tagFilterType = (int)MantisLib.MantisItemQueryTagFilterType.SearchItemsHavingAnyTag;
			}
			else if ((filter.AllTags != null) && (filter.AllTags.Length > 0 ))
			{
				tags = MantisLib.MantisTagParser.ConvertToString(filter.AllTags);
				tagFilterType = (int)MantisLib.MantisItemQueryTagFilterType.SearchItemsHavingAllTags;
			}
			else
			{
				// With no tag criteria the any-tag type is sent with a null tag list.
				tagFilterType = (int)MantisLib.MantisItemQueryTagFilterType.SearchItemsHavingAnyTag;
			}
			AddParam(cmd, "@tagfiltertype", System.Data.SqlDbType.TinyInt, tagFilterType);
			AddParam(cmd, "@tags", System.Data.SqlDbType.NVarChar, tags);

			SqlParameter pOutErrVal = AddReturnParam(cmd);
			// The @qid value is read only inside the success branch, after the procedure has run
			// and returned 0.
			SqlParameter pOutNewQueryID = AddOutputParam(cmd, "@qid");

			try
			{
				cmd.ExecuteNonQuery();
			}
			catch(Exception)
			{
				throw;
			}

			int nStoredProcErrSevVal = (int)pOutErrVal.Value;

			if (nStoredProcErrSevVal == 0)
			{
				nResultCode = 0;

				// sq is replaced, not updated, so the new object holds only QueryID and Name and
				// carries no filter, and the caller's previous object is not modified.
				sq = new MantisLib.SavedQuery();
				sq.QueryID  = (int)pOutNewQueryID.Value;
				sq.Name     = name;
			}
			else
			{
				nResultCode = (int)MantisLib.MantisErrorTable.UnknownError;			
			}

			return nResultCode;
		}

		/// <summary>
		/// Saves changes to item mItem.ID for nAuthUID and reads the item's full detail row back
		/// into mi. Required fields are always bound. Optional ones, such as subject, details,
		/// keyword XML, assignee, resolver, category, milestone, time estimate, version, custom
		/// labels, due date, change comment and tag XML, are bound only when flagged or set. The
		/// return value is mapped to a result code, and on success the message ID, last-modified
		/// time and comment message ID are written back into mItem.
		/// </summary>
		public static int ModifyItem(MantisSqlConn conn, int nAuthUID,
			ref MantisLib.MantisItem mItem,
			bool bDescriptionChange, bool bDetailsChange, string strXmlKeywords, string strCommentXmlKeywords,
			bool bTagsChange, string strXmlTags,
			int nAttDBBufSize, out MantisLib.MantisItemFullDetail mi)
		{
			int nResultCode = (int)MantisLib.MantisErrorTable.ServiceInternalError;

			string strXmlEmpty = conn.GetDbResource("XmlEmpty");
			// mi stays null unless the reader returns at least one row. It is filled before the
			// return value is checked, so it can be set even when the result code reports an
			// error.
			mi = null;

			// The procedure name comes from the resource lookup, as does every parameter name in
			// this method.
			SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ModifyItem"));

			SqlParameter pUID	= new SqlParameter(conn.GetDbResource("AuthUIDParam"),
				System.Data.SqlDbType.Int);
			pUID.Value			= nAuthUID;
			cmd.Parameters.Add(pUID);

			SqlParameter pItemID = new SqlParameter(conn.GetDbResource("ItemIDParam"),
				System.Data.SqlDbType.Int);
			pItemID.Value        = mItem.ID;
			cmd.Parameters.Add(pItemID);

			SqlParameter pProjID = new SqlParameter(conn.GetDbResource("ProjectIDParam"),
				System.Data.SqlDbType.Int);
			pProjID.Value        = mItem.ProjectID;
			cmd.Parameters.Add(pProjID);

			SqlParameter pTypeID = new SqlParameter(conn.GetDbResource("ItemTypeIDParam"),
				System.Data.SqlDbType.Int);
			pTypeID.Value		= mItem.TypeID;
			cmd.Parameters.Add(pTypeID);

			SqlParameter pHtml	= new SqlParameter(conn.GetDbResource("HtmlParam"),
				System.Data.SqlDbType.Int);
			// Html is a bool sent as an Int through BitAndIntConverter; the comment's Html flag
			// and bTagsChange are converted the same way.
			pHtml.Value			= BitAndIntConverter.ConvertToInt(mItem.Html);
			cmd.Parameters.Add(pHtml);

			// Subject and details are bound only when their change flags are set, so an unchanged
			// description or details is not sent even if mItem holds a value.
			if (bDescriptionChange == true)
			{
				SqlParameter pSubject	= new SqlParameter(conn.GetDbResource("SubjectParam"),
					System.Data.SqlDbType.NVarChar, 256);
				pSubject.Value			= mItem.Description;
				cmd.Parameters.Add(pSubject);
			}
			if (bDetailsChange == true)
			{
				SqlParameter pContent	= new SqlParameter(conn.GetDbResource("ContentParam"),
					System.Data.SqlDbType.NText);
				pContent.Value			= mItem.Details;
				cmd.Parameters.Add(pContent);
			}

			// Keyword XML is tied to text changes. It is sent only when the description or details
			// changed, and only if it is non-empty and differs, ignoring case, from the XmlEmpty
			// resource; with both change flags false, strXmlKeywords is dropped whatever it holds.
			if ((bDescriptionChange == true) || (bDetailsChange == true))
			{
				if ((strXmlKeywords != null) && (strXmlKeywords.Length > 0) &&
					(string.Compare(strXmlKeywords, strXmlEmpty, true) != 0))
				{
				SqlParameter pXmlKeywords	= new SqlParameter(conn.GetDbResource("XmlKeywordsParam"),
					System.Data.SqlDbType.NText);
				pXmlKeywords.Value			= strXmlKeywords;
				cmd.Parameters.Add(pXmlKeywords);
				}
			}
	
			// Status, priority, platform, access type and raw tags are always bound, whatever
			// their values.
			SqlParameter pStatusID = new SqlParameter(conn.GetDbResource("StatusIDParam"),
				System.Data.SqlDbType.Int);
			pStatusID.Value		= mItem.StatusID;
			cmd.Parameters.Add(pStatusID);

			// For assignee, resolver, category and milestone, a value of 0 counts as not set, and
			// the parameter is left off the command.
			if (mItem.AssigneeID != 0)
			{
			SqlParameter pAssigneeUID = new SqlParameter(conn.GetDbResource("AssigneeUIDParam"),
				System.Data.SqlDbType.Int);
			pAssigneeUID.Value		= mItem.AssigneeID;
			cmd.Parameters.Add(pAssigneeUID);
			}

			if (mItem.ResolverID != 0)
			{
			SqlParameter pResolverUID = new SqlParameter(conn.GetDbResource("ResolverUIDParam"),
				System.Data.SqlDbType.Int);
			pResolverUID.Value			= mItem.ResolverID;
			cmd.Parameters.Add(pResolverUID);
			}

			if (mItem.CategoryID != 0)
			{
			SqlParameter pCategoryID = new SqlParameter(conn.GetDbResource("CategoryIDParam"),
				System.Data.SqlDbType.Int);
			pCategoryID.Value		= mItem.CategoryID;
			cmd.Parameters.Add(pCategoryID);
			}

			if (mItem.MilestoneID != 0)
			{
			SqlParameter pMilestoneID = new SqlParameter(conn.GetDbResource("MilestoneIDParam"),
				System.Data.SqlDbType.Int);
			pMilestoneID.Value			= mItem.MilestoneID;
			cmd.Parameters.Add(pMilestoneID);
			}

			SqlParameter pPriorityID = new SqlParameter(conn.GetDbResource("PriorityIDParam"),
				System.Data.SqlDbType.Int);
			pPriorityID.Value			= mItem.PriorityID;
			cmd.Parameters.Add(pPriorityID);

			// Duration and unit are bound together, and only when the unit ID is positive; with
			// TimeEstimateUnitID = 0, TimeEstimateValue is not sent at all, even if it is nonzero.
			if (mItem.TimeEstimateUnitID > 0)
			{
				SqlParameter pTimeEstimateDuration	= new SqlParameter(conn.GetDbResource("TimeEstimateDuration"),
					System.Data.SqlDbType.Int);
				pTimeEstimateDuration.Value			= mItem.TimeEstimateValue;
				cmd.Parameters.Add(pTimeEstimateDuration);

				SqlParameter pTimeEstimateUnitID	= new SqlParameter(conn.GetDbResource("TimeEstimateUnitID"),
					System.Data.SqlDbType.Int);
				pTimeEstimateUnitID.Value			= mItem.TimeEstimateUnitID;
				cmd.Parameters.Add(pTimeEstimateUnitID);
			}

			// Version, and below it Custom1 and Custom2, are bound only when non-null and
			// non-empty, so this method cannot send an empty string for them.
			if ((mItem.Version != null) && (mItem.Version.Length > 0))
			{
				SqlParameter pVersion = new SqlParameter(conn.GetDbResource("VersionParam"),
					System.Data.SqlDbType.NVarChar, 128);
				pVersion.Value = mItem.Version;
				cmd.Parameters.Add(pVersion);
			}

			SqlParameter pPlatformID = new SqlParameter(conn.GetDbResource("PlatformIDParam"),
				System.Data.SqlDbType.Int);
			pPlatformID.Value			= mItem.PlatformID;
			cmd.Parameters.Add(pPlatformID);

			if ((mItem.Custom1 != null) && (mItem.Custom1.Length > 0))
			{
				// This parameter carries mItem.Custom1 under the Custom1Param name as a
				// 256-character NVarChar.
				SqlParameter pCommentXmlKeywords = new SqlParameter(conn.GetDbResource("Custom1Param"),
					System.Data.SqlDbType.NVarChar, 256);
				pCommentXmlKeywords.Value = mItem.Custom1;
				cmd.Parameters.Add(pCommentXmlKeywords);
			}

			if ((mItem.Custom2 != null) && (mItem.Custom2.Length > 0))
			{
				SqlParameter pCommentXmlKeywords = new SqlParameter(conn.GetDbResource("Custom2Param"),
					System.Data.SqlDbType.NVarChar, 256);
				pCommentXmlKeywords.Value = mItem.Custom2;
				cmd.Parameters.Add(pCommentXmlKeywords);
			}

			// DueDate is sent only when it differs from EmptyDate(), and it is converted to UTC
			// first; for example, a local 09:00 due date in a UTC+2 zone is sent as 07:00.
			if (mItem.DueDate != MantisLib.MantisDate.EmptyDate())
			{
			AddParam(cmd, conn.GetDbResource("DueDateParam"),
				System.Data.SqlDbType.DateTime,
				mItem.DueDate.ToUniversalTime());
			}

			// The change comment's subject, Html flag and content are bound together whenever
			// ChangeComment is non-null. Its keyword XML must pass the same non-empty and
			// not-XmlEmpty test as the item keywords.
			if (mItem.ChangeComment != null)
			{
			SqlParameter pCommentSubject		= new SqlParameter(conn.GetDbResource("CommentSubjectParam"),
				System.Data.SqlDbType.NVarChar, 256);
			pCommentSubject.Value				= mItem.ChangeComment.Subject;
			cmd.Parameters.Add(pCommentSubject);

			SqlParameter pCommentHtml			= new SqlParameter(conn.GetDbResource("CommentHtmlParam"),
				System.Data.SqlDbType.Int);
			pCommentHtml.Value					= BitAndIntConverter.ConvertToInt(mItem.ChangeComment.Html);
			cmd.Parameters.Add(pCommentHtml);

			SqlParameter pCommentContent		= new SqlParameter(conn.GetDbResource("CommentContentParam"),
				System.Data.SqlDbType.NText);
			pCommentContent.Value				= mItem.ChangeComment.Content;
			cmd.Parameters.Add(pCommentContent);

			if ((strCommentXmlKeywords != null) && (strCommentXmlKeywords.Length > 0) &&
				(string.Compare(strCommentXmlKeywords, strXmlEmpty, true) != 0))
			{
			SqlParameter pCommentXmlKeywords	= new SqlParameter(conn.GetDbResource("CommentXmlKeywordsParam"),
				System.Data.SqlDbType.NText);
			pCommentXmlKeywords.Value			= strCommentXmlKeywords;
			cmd.Parameters.Add(pCommentXmlKeywords);
			}
			}

			SqlParameter pAccessType = new SqlParameter(conn.GetDbResource("AccessTypeParam"),
				System.Data.SqlDbType.Int);
			pAccessType.Value			= (int)mItem.ItemAccessType;
			cmd.Parameters.Add(pAccessType);

			SqlParameter pRawItemTags = new SqlParameter(conn.GetDbResource("RawItemTagsParam"),
				System.Data.SqlDbType.NVarChar, 512);
			// Raw tags and the TagsChange flag, as 0 or 1, are always bound, while the tag XML
			// below is bound only when bTagsChange is set and the XML is non-empty and not
			// XmlEmpty.
			pRawItemTags.Value			= mItem.Tags;
			cmd.Parameters.Add(pRawItemTags);

			SqlParameter pTagsChange			= new SqlParameter(conn.GetDbResource("TagsChangeParam"),
				System.Data.SqlDbType.Int);
			pTagsChange.Value					= BitAndIntConverter.ConvertToInt(bTagsChange);
			cmd.Parameters.Add(pTagsChange);

			if ((bTagsChange == true) && (strXmlTags != null) && (strXmlTags.Length > 0) &&
				(string.Compare(strXmlTags, strXmlEmpty, true) != 0))
			{
			SqlParameter pXmlItemTags			= new SqlParameter(conn.GetDbResource("XmlItemTagsParam"),
				System.Data.SqlDbType.NText);
			pXmlItemTags.Value					= strXmlTags;
			cmd.Parameters.Add(pXmlItemTags);
			}

			// These are the return value plus three output parameters (the item message ID, the
			// last-modified time and the comment message ID), all read after the reader is closed.
			SqlParameter pOutErrVal = new SqlParameter(conn.GetDbResource("ErrvalParam"),
				System.Data.SqlDbType.Int);
			pOutErrVal.Direction = ParameterDirection.ReturnValue;
			cmd.Parameters.Add(pOutErrVal);

			SqlParameter pMsgID = new SqlParameter(conn.GetDbResource("MsgIDParam"),
				System.Data.SqlDbType.Int);
			pMsgID.Direction = ParameterDirection.Output;
			cmd.Parameters.Add(pMsgID);

			SqlParameter pLastModified = new SqlParameter(conn.GetDbResource("LastModifiedParam"),
				System.Data.SqlDbType.DateTime);
			pLastModified.Direction = ParameterDirection.Output;
			cmd.Parameters.Add(pLastModified);

			SqlParameter pCommentMsgID = new SqlParameter(conn.GetDbResource("CommentMsgIDParam"),
				System.Data.SqlDbType.Int);
			pCommentMsgID.Direction = ParameterDirection.Output;
			cmd.Parameters.Add(pCommentMsgID);
	
			SqlDataReader reader = null;

			try
			{
				// SingleResult | SingleRow limits the read to the first row of the first result
				// set, so only that row can become mi.
				reader = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);

				MantisLib.MantisItemFullDetailColl coll = null;
				RetrieveMantisFullItemDetails(ref reader, out coll);
				if(coll.Count > 0)
				{
					mi = coll[0];
				}
			}
			catch(Exception)
			{
				throw;
			}
			finally
			{
				// SqlClient fills the return and output parameters only once the reader is closed,
				// so the switch below depends on this block having run.
				if((reader != null) && (reader.IsClosed == false))
				{
					reader.Close();
				}
			}						
			
			// mItem is updated only when the return value is 0. On any error code it keeps the
			// values the caller passed in.
			switch ((int)(pOutErrVal.Value))
			{
				case 0:
					nResultCode  = 0;
					mItem.MsgID = (int)(pMsgID.Value);

					// LastModified is converted with ToLocalTime, the reverse of the
					// ToUniversalTime used on outgoing dates; a DBNull leaves the caller's value
					// in place.
					if (pLastModified.Value != System.DBNull.Value)
					{
						mItem.LastModified = ((DateTime)pLastModified.Value).ToLocalTime();
					}
					// The comment message ID is read only when a change comment was sent with this
					// call.
					if (mItem.ChangeComment != null)
					{
						mItem.ChangeComment.MsgID = (int)(pCommentMsgID.Value);
					}
					break;

				case 51009:
					nResultCode = (int)MantisLib.MantisErrorTable.UserDoesNotExist;
					break;

				case 51402:
					nResultCode = (int)MantisLib.MantisErrorTable.ReportNotFound;
					break;

				case 51406:
					nResultCode = (int)MantisLib.MantisErrorTable.AccessDenied;
					break;

				case 51702:
					nResultCode = (int)MantisLib.MantisErrorTable.ProjectNotFound;
					break;

				default:
					nResultCode = (int)MantisLib.MantisErrorTable.UnknownError;
					break;
			}

			return nResultCode;
		}

		/// <summary>
		/// Stores a list of line diffs for item nItemID as one XML document, passed to a single
		/// procedure call. A null conn returns ServiceInternalError with no other work, and a null
		/// or empty listDiff returns 0 without touching the database.
		/// </summary>
		public static int AddItemContentDiff(MantisSqlConn conn,
			int nAuthUID, int nItemID, DateTime dtLastModified, MantisLib.ItemDetailsDiffList listDiff)
		{
			int result = (int)MantisLib.MantisErrorTable.ServiceInternalError;

			if(conn != null)
			{
				if((listDiff != null) && (listDiff.Count > 0))
				{
					SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("AddItemContentDiffs"));
					AddParam(cmd, conn.GetDbResource("AuthUIDParam"), nAuthUID);
					AddParam(cmd, conn.GetDbResource("ItemIDParam"), nItemID);
					AddParam(cmd, conn.GetDbResource("LastModifiedParam"),
						System.Data.SqlDbType.DateTime,
						(MantisLib.MantisDate.IsEmptyDate(dtLastModified) == true)?MantisLib.MantisDate.EmptyDate():dtLastModified.ToUniversalTime());
					SqlParameter pOutErrval = AddReturnParam(cmd, conn.GetDbResource("ErrVal_1"));
					
					/* generate changes in xml form */
					System.Text.StringBuilder builder = new System.Text.StringBuilder();

					// The document is the XmlRootOpen resource, then one
					// XmlFmtAddDiffItems-formatted entry per diff, then XmlRootClose. The format
					// receives six arguments in order: original line number, original line count,
					// original lines, modified line number, modified line count and modified
					// lines.
					builder.Append(conn.GetDbResource("XmlRootOpen"));
					string fmt = conn.GetDbResource("XmlFmtAddDiffItems");

					MantisLib.ItemDetailsDiffItem diff;
					for(int i = 0; i < listDiff.Count; i++)
					{
						// Each list element is cast to ItemDetailsDiffItem, so an element of any
						// other type throws InvalidCastException here.
						diff = (MantisLib.ItemDetailsDiffItem)(listDiff[i]);

						// Line text is HtmlEncoded so that characters such as <, > and & in the
						// content cannot break the surrounding markup, and null text becomes an
						// empty string; an original line "a < b" is embedded as "a &lt; b".
						builder.AppendFormat(fmt,
							diff.OrigLineNumber,
							diff.OrigNumberOfLines,
							(diff.OrigLines != null) ? HttpUtility.HtmlEncode(diff.OrigLines) : string.Empty,
							diff.ModLineNumber,
							diff.ModNumberOfLines,
							(diff.ModLines != null) ? HttpUtility.HtmlEncode(diff.ModLines) : string.Empty
						);
					}

					builder.Append(conn.GetDbResource("XmlRootClose"));

					AddParam(cmd, conn.GetDbResource("XmlParam"), -1, builder.ToString());
					
					try
					{
						cmd.ExecuteNonQuery();
					}
					catch(Exception)
					{
						throw;
					}
					// Any nonzero return value becomes ServiceInternalError2; no specific codes
					// are told apart.
					switch ((int)(pOutErrval.Value))
					{
						case 0:
							result = 0;
							break;
						default:
							result = (int)MantisLib.MantisErrorTable.ServiceInternalError2;
							break;
					}
				}
				else
				{
					result = 0;
				}
			}

			return result;
		}

		/// <summary>
		/// Reads the diff entries stored under nDiffID for item nItemID into list, and can reformat
		/// the line text for HTML display. list is always a new non-null collection, which is empty
		/// if no rows are read. The result is 0 only when the procedure's return value is 0;
		/// otherwise it is the preset below, or ServiceInternalError when conn is null.
		/// </summary>
		public static int ListItemContentDiff(MantisSqlConn conn, int nAuthUID,
			int nItemID, long nDiffID, bool bFormatForHtml, out MantisLib.ItemDetailsDiffList list)
		{
			list = new MantisLib.ItemDetailsDiffList();

			int result = (int)MantisLib.MantisErrorTable.ServiceInternalError;

			if (conn != null)
			{
				SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ListItemContentDiff"));
				AddParam(cmd, conn.GetDbResource("AuthUIDParam"), nAuthUID);
				AddParam(cmd, conn.GetDbResource("ItemIDParam"), nItemID);
				AddParam(cmd, conn.GetDbResource("DiffIDParam"), nDiffID);
				SqlParameter pOutErrVal = AddReturnParam(cmd, conn.GetDbResource("ErrVal_1"));

				// This value is set before execution, so any nonzero return value leaves it as the
				// result.
				result = 1105;

				SqlDataReader reader = null;

				try
				{
					reader = cmd.ExecuteReader(CommandBehavior.SingleResult);
				}
				catch(Exception)
				{
					if((reader != null) && (reader.IsClosed == false))
					{
						reader.Close();
					}
					throw;
				}
						
				if(reader != null)
				{
					try
					{
						MantisLib.ItemDetailsDiffItem item;

						// Columns are read by position: 0 and 1 are the original line number and
						// count, 2 the original text, 3 and 4 the modified line number and count,
						// and 5 the modified text. Reordering the procedure's result columns would
						// break this mapping.
						while(reader.Read() == true)
						{
							item = new MantisLib.ItemDetailsDiffItem();

							item.OrigLineNumber = reader.GetInt64(0);
							item.OrigNumberOfLines = reader.GetInt64(1);
							// A DBNull text column leaves the item's line text unset rather than
							// empty.
							if(reader.IsDBNull(2) == false)
							{
								if(bFormatForHtml == true)
								{
									// Encoding happens before the newline replacement so the
									// inserted <br/> tags are not escaped themselves. \r\n is
									// replaced before \n so that a Windows line break becomes a
									// single <br/> with no stray \r; for example "x<y\r\nz"
									// becomes "x&lt;y<br/>z".
									item.OrigLines = System.Web.HttpUtility.HtmlEncode(reader.GetString(2)).
										Replace("\r\n", "<br/>").Replace("\n", "<br/>");
								}
								else
								{
									item.OrigLines = reader.GetString(2);
								}
							}
							item.ModLineNumber = reader.GetInt64(3);
							item.ModNumberOfLines = reader.GetInt64(4);
							if(reader.IsDBNull(5) == false)
							{
								if(bFormatForHtml == true)
								{
									item.ModLines = System.Web.HttpUtility.HtmlEncode(reader.GetString(5)).
										Replace("\r\n", "<br/>").Replace("\n", "<br/>");
								}
								else
								{
									item.ModLines = reader.GetString(5);
								}
							}

							list.Add(item);
						}
					}
					finally
					{
						// The reader must be closed before pOutErrVal is read, because the return
						// value is filled only after closing.
						if(reader != null)
						{
							if(reader.IsClosed == false)
							{
								reader.Close();
							}
						}
					}				
					
					// Only a return value of 0 changes the result; every other value keeps the
					// preset.
					switch ((int)(pOutErrVal.Value))
					{
						case 0:
							result = 0;
							break;
						default:
							break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Looks up one audited change to field strFieldName on item nItemID, made by nUserID at
		/// dtWhenChanged, and returns two values from it in arOldNewValues. The change time is sent
		/// in UTC unless it is empty, and only the first row of the result is used.
		/// </summary>
		public static int ListItemAuditField(MantisSqlConn conn, int nAuthUID,
			int nItemID, int nUserID, DateTime dtWhenChanged, string strFieldName, out string[] arOldNewValues)
		{
			arOldNewValues = null;

			int result = (int)MantisLib.MantisErrorTable.ServiceInternalError;

			if(conn != null)
			{
				SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ListItemAuditField"));
				AddParam(cmd, conn.GetDbResource("AuthUIDParam"), nAuthUID);
				AddParam(cmd, conn.GetDbResource("ItemIDParam"), nItemID);
				AddParam(cmd, conn.GetDbResource("UIDParam"), nUserID);
				AddParam(cmd, conn.GetDbResource("WhenChangedParam"),
					System.Data.SqlDbType.DateTime,
					(MantisLib.MantisDate.IsEmptyDate(dtWhenChanged) == true)?MantisLib.MantisDate.EmptyDate():dtWhenChanged.ToUniversalTime());
				AddParam(cmd, conn.GetDbResource("FieldNameParam"), 256, strFieldName);
				SqlParameter pOutErrVal = AddReturnParam(cmd, conn.GetDbResource("ErrVal_1"));

				// This preset stays the result unless a row is read and the return value is 0.
				result = 1105;

				SqlDataReader reader = null;

				try
				{
					reader = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
				}
				catch(Exception)
				{
					if((reader != null) && (reader.IsClosed == false))
					{
						reader.Close();
					}
					throw;
				}
						
				if(reader != null)
				{
					// When no row comes back, the reader is closed without checking the return
					// value, and arOldNewValues stays null.
					if(reader.Read() == true)
					{
						try
						{
							arOldNewValues = new string[2];
							// Columns 5 and 6 fill the first and second array slots, and a DBNull
							// becomes an empty string, so a row that is read always yields two
							// non-null strings.
							arOldNewValues[0] = (reader.IsDBNull(5) == false) ? reader.GetString(5) : string.Empty;
							arOldNewValues[1] = (reader.IsDBNull(6) == false) ? reader.GetString(6) : string.Empty;
							
						}
						finally
						{
							// Closing here comes before the return value is read in the switch
							// below, since that value is filled only after the reader closes.
							if(reader != null)
							{
								if(reader.IsClosed == false)
								{
									reader.Close();
								}
							}
						}

						switch ((int)(pOutErrVal.Value))
						{
							case 0:
								result = 0;
								break;
							default:
								break;
						}
					}
					else
					{
						reader.Close();
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Records time log entry tle against item nItemID for nAuthUID. On success it writes the
		/// new entry ID and the total duration in minutes, both returned by the procedure, back
		/// into tle. A null tle returns 1 with no database call, and a null conn returns
		/// ServiceInternalError.
		/// </summary>
		public static int AddTimeLogEntry(MantisSqlConn conn,  int nAuthUID,
				int nItemID, ref MantisLib.MantisItemTimeLogEntry tle)
		{
			// This value is returned only when tle is null; every other path overwrites it.
			int result = 1;

			if(tle != null)
			{
				if(conn != null)
				{
					SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("AddTimeLogEntry"));
					AddParam(cmd, conn.GetDbResource("AuthUIDParam"), nAuthUID);
					AddParam(cmd, conn.GetDbResource("ItemIDParam"), nItemID);
					// The logged user comes from tle.TimeLogUID, which is sent separately from
					// nAuthUID and may differ from it.
					AddParam(cmd, conn.GetDbResource("UIDParam"), tle.TimeLogUID);
					// TimeLogDate is sent in UTC unless it is empty, the same as the dates in
					// ModifyItem.
					AddParam(cmd, conn.GetDbResource("OriginatedParam"),
						System.Data.SqlDbType.DateTime,
						(MantisLib.MantisDate.IsEmptyDate(tle.TimeLogDate) == true)?MantisLib.MantisDate.EmptyDate():tle.TimeLogDate.ToUniversalTime());
					AddParam(cmd, conn.GetDbResource("TimeLogTypeIDParam"), tle.TimeLogTypeID);
					AddParam(cmd, conn.GetDbResource("TimeUnitDurationParam"), tle.TimeLogDurationValue);
					AddParam(cmd, conn.GetDbResource("TimeUnitIDParam"), tle.TimeLogDurationUnitID);
					AddParamStringOrDbNull(cmd, conn.GetDbResource("CommentParam"),
							512, tle.TimeLogComment);
					// The entry ID and total minutes are output parameters, and they are copied
					// into tle only when the return value is 0.
					SqlParameter pTimeLogEntryID = AddOutputParam(cmd,
						conn.GetDbResource("TimeLogEntryIDParam"));
					SqlParameter pTimeLogEntryTotalMinutes = AddOutputParam(cmd,
						conn.GetDbResource("TimeLogEntryTotalMinutesParam"));
					SqlParameter pOutErrVal = AddReturnParam(cmd, conn.GetDbResource("ErrVal_1"));
					try
					{
						cmd.ExecuteNonQuery();
					}
					catch(Exception)
					{
						throw;
					}
					// 51009 maps to UserDoesNotExist, 51401 to ReportNotFound, and any other
					// nonzero value to ServiceInternalError2. ModifyItem maps 51402 to
					// ReportNotFound, so the codes differ from procedure to procedure.
					switch ((int)(pOutErrVal.Value))
					{
						case 0:
							tle.TimeLogEntryID = (int)(pTimeLogEntryID.Value);
							tle.TimeLogDurationTotalMinutes = (int)(pTimeLogEntryTotalMinutes.Value);
							result = 0;
							break;
						case 51009:
							result = (int)MantisLib.MantisErrorTable.UserDoesNotExist;
							break;
						case 51401:
							result = (int)MantisLib.MantisErrorTable.ReportNotFound;
							break;
						default:
							result = (int)MantisLib.MantisErrorTable.ServiceInternalError2;
							break;
					}
				}
				else
				{
					result = (int)MantisLib.MantisErrorTable.ServiceInternalError;
				}
			}
			
			return result;
		}
	} // end class MantisSQLService

} // end namespace MantisSQLService
