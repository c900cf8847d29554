/*
 * Wraps stored-procedure calls for item time log entries, batch item changes, item deletion,
 * custom labels, platforms, item types and priorities. Each method asks conn for a procedure by a
 * resource key, adds parameters whose names also come from resources, and runs the command. Where
 * a return-value parameter is examined, the procedure's integer code from DataBaseErrorClass is
 * mapped to a MantisErrorClass code that the method returns. Execution exceptions are rethrown
 * unchanged, so a failed call yields an exception rather than an error code. IDs and totals
 * produced by the database are written back into the caller's objects only on success.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using MantisLib;
using System.Text;
using System.Globalization;
using System.Web;
using System.Collections.Generic;

namespace MantisSQLService
{
	public sealed partial class MantisSQLService
	{	

		/// <summary>
		/// Deletes one time log entry of an item for user nAuthUID. A null conn returns
		/// ERROR_DB_CONN_NULL without any database call. Otherwise the procedure's code decides the
		/// result, and any code other than the three listed becomes ERROR_DB_NOT_DELETED.
		/// </summary>
		public static int DeleteTimeLogEntry(MantisSqlConn conn,int nAuthUID,int nItemID,int nTimeLogEntryID)
		{
			int err = (int)MantisErrorClass.ERROR_MAIN_OTHER;

			if(conn != null)
			{
				SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteTimeLogEntry"));

				// add the parameters
				AddParam(cmd,conn.GetDbResource("AuthUIDParam"),nAuthUID);
				AddParam(cmd,conn.GetDbResource("ItemIDParam"),nItemID);
				AddParam(cmd,conn.GetDbResource("TimeLogEntryIDParam"),nTimeLogEntryID);

				// The procedure's integer return code lands in this parameter; it is read only
				// after ExecuteNonQuery has finished.
				SqlParameter retvalParam = AddReturnParam(cmd, conn.GetDbResource("ErrVal_1"));

				// execute the query
				try
				{
		            cmd.ExecuteNonQuery();
				}
				catch (Exception)
				{
					// The bare throw keeps the original stack trace; the switch below is skipped,
					// so no error code is returned for a database exception.
					throw;
				}

				// examine the result and return okay/error
				switch((int)retvalParam.Value)
				{
					case (int)DataBaseErrorClass.SUCCESS:
                        err = (int)MantisErrorClass.GENERAL_SUCCESS_CODE;
						break;
					case (int)DataBaseErrorClass.ERR_DB_USER_PERMISSIONS:
						err = (int)MantisErrorClass.ERROR_ACCESS_DENIED;
						break;
					case (int)DataBaseErrorClass.ERR_DB_ITEM_ACCESS:
						err = (int)MantisErrorClass.ERROR_ITEM_ACCESS;
						break;
					// Unrecognised codes, including any new ones the procedure may add, are all
					// reported as "not deleted".
					default:
						err = (int)MantisErrorClass.ERROR_DB_NOT_DELETED;
						break;
				}
			}
			else
			{
				err = (int)MantisErrorClass.ERROR_DB_CONN_NULL;
			}

			return err;
		}

		/// <summary>
		/// Saves changes to an existing time log entry. A null tle returns ERROR_MAIN_OTHER before
		/// conn is even checked. tle is passed by ref but is not reassigned; on success only its
		/// TimeLogDurationTotalMinutes is overwritten with the value the procedure computed, so
		/// callers see the stored total rather than the one they sent.
		/// </summary>
		public static int EditTimeLogEntry(MantisSqlConn conn,int nAuthUID,int nItemID,ref MantisItemTimeLogEntry tle)
		{
			int err = (int)MantisErrorClass.ERROR_MAIN_OTHER;

			if(tle != null)
			{
				if(conn != null)
				{
					SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("EditTimeLogEntry"));

					// add the parameters
					AddParam(cmd,conn.GetDbResource("AuthUIDParam"),nAuthUID);
					AddParam(cmd,conn.GetDbResource("ItemIDParam"),nItemID);
					// The entry ID comes from tle, while the item ID is passed separately; both go
					// to the procedure.
					AddParam(cmd,conn.GetDbResource("TimeLogEntryIDParam"),tle.TimeLogEntryID);
					AddParam(cmd,conn.GetDbResource("UIDParam"),tle.TimeLogUID);
					// An empty date is sent as MantisDate.EmptyDate() unchanged; any other date is
					// converted to UTC first, so 10:00 local time at UTC+2 is sent as 08:00.
					AddParam(cmd,conn.GetDbResource("OriginatedParam"),SqlDbType.DateTime,(MantisDate.IsEmptyDate(tle.TimeLogDate)?MantisDate.EmptyDate() : tle.TimeLogDate.ToUniversalTime()));
					AddParam(cmd,conn.GetDbResource("TimeLogTypeIDParam"),tle.TimeLogTypeID);
					AddParam(cmd,conn.GetDbResource("TimeUnitDurationParam"),tle.TimeLogDurationValue);
					AddParam(cmd,conn.GetDbResource("TimeUnitIDParam"),tle.TimeLogDurationUnitID);
					// The comment goes through AddParamStringOrDbNull with a size of 512.
					AddParamStringOrDbNull(cmd,conn.GetDbResource("CommentParam"),512,tle.TimeLogComment);
                    // Output parameter filled by the procedure with the entry's total minutes; it
                    // is read only in the SUCCESS case below.
                    SqlParameter tletmParam = AddOutputParam(cmd, conn.GetDbResource("TimeLogEntryTotalMinutesParam"));

					SqlParameter retvalParam = AddReturnParam(cmd, conn.GetDbResource("ErrVal_1"));

					// execute the query
					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (Exception)
					{
						throw;
					}

					// examine the result and return okay/error
					switch((int)retvalParam.Value)
					{
						case (int)DataBaseErrorClass.SUCCESS:
							// we need the total minutes
							tle.TimeLogDurationTotalMinutes = (int)tletmParam.Value;
							err = (int)MantisErrorClass.GENERAL_SUCCESS_CODE;
							break;
						case (int)DataBaseErrorClass.ERR_DB_USER_PERMISSIONS:
							err = (int)MantisErrorClass.ERROR_ACCESS_DENIED;
							break;
						case (int)DataBaseErrorClass.ERR_DB_ITEM_ACCESS:
							err = (int)MantisErrorClass.ERROR_ITEM_ACCESS;
							break;
						default:
							// Any code not listed maps to "not saved", and
							// TimeLogDurationTotalMinutes is then left as the caller passed it.
							err = (int)MantisErrorClass.ERROR_DB_NOT_SAVED;
							break;
					}
				}
				else
				{
					err = (int)MantisErrorClass.ERROR_DB_CONN_NULL;
				}
			}

			return err;
		}
		
		/// <summary>
		/// Loads full details for the listed time log entry IDs of one item, returned keyed by
		/// entry ID. The dictionary is created before any check, so even the null-conn path hands
		/// back an empty dictionary rather than null.
		/// </summary>
		public static int ListTimeLogEntries (MantisSqlConn conn
			, int nAuthUID, int nItemID, List<Int32> listTimeLogEntries
			, out Dictionary<int, MantisItemTimeLogEntryFullDetail> hashTimeLogEntries)
		{
			hashTimeLogEntries = new Dictionary<int,MantisItemTimeLogEntryFullDetail>();
			int err = (int)MantisErrorClass.GENERAL_SUCCESS_CODE;

			// if the item list is empty or null, return success as an empty list should not throw an error
			if(listTimeLogEntries != null && listTimeLogEntries.Count > 0)
			{
				// From here on the result stays ERROR_MAIN_OTHER unless every row is read without
				// an exception.
				err = (int)MantisErrorClass.ERROR_MAIN_OTHER;

				if(conn != null)
				{
					SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ListTimeLogEntries"));

					// add the parameters
					AddParam(cmd,conn.GetDbResource("AuthUIDParam"),nAuthUID);
					AddParam(cmd,conn.GetDbResource("ItemIDParam"),nItemID);

					// format the XML string
					StringBuilder sbXML = new StringBuilder();
					// The per-entry XML fragment comes from a resource and is filled with the
					// entry ID; for IDs 5 and 9 the document is the root-open resource, the
					// fragment for 5, the fragment for 9, then the root-close resource.
					string fmtXML = conn.GetDbResource("XmlFmtListTimeLogEntries");
					sbXML.Append(conn.GetDbResource("XmlRootOpen"));
					foreach(int tleId in listTimeLogEntries)
					{
						sbXML.AppendFormat(fmtXML,tleId);
					}
					sbXML.Append(conn.GetDbResource("XmlRootClose"));

					// add the parameters
					AddParam(cmd,conn.GetDbResource("XmlParam"),-1,sbXML.ToString());

					SqlParameter retvalParam = AddReturnParam(cmd, conn.GetDbResource("ErrVal_1"));

					// execute the query
					SqlDataReader dataReader = null;

					try
					{
						// SingleResult limits the reader to the first result set returned by the
						// procedure.
						dataReader = cmd.ExecuteReader(CommandBehavior.SingleResult);
					}
					catch (Exception)
					{
						throw;
					}

					// retrieve the items
					if (dataReader != null)
					{
						try
						{
							while (dataReader.Read())
							{
								MantisItemTimeLogEntryFullDetail tleFull = RetrieveMantisTimeLogEntry(dataReader);
								// Dictionary.Add throws ArgumentException if two rows carry the
								// same entry ID; the finally block still closes the reader and the
								// exception propagates.
								hashTimeLogEntries.Add(tleFull.TimeLogEntryID,tleFull);
							}
							// Success is recorded only after the loop has consumed every row.
							err = (int)MantisErrorClass.GENERAL_SUCCESS_CODE;
						}
						finally
						{
							//Always call Close when done reading.
							if(!dataReader.IsClosed)
							{
								// Closing here also releases the connection for further commands
								// on it.
								dataReader.Close();
							}
						}
					}
				}
				else
				{
					err = (int)MantisErrorClass.ERROR_DB_CONN_NULL;
				}
			}

			return err;
		}
		
		/// <summary>
		/// Sends every item in mItems as one XML document, plus an optional change comment and a
		/// per-item tag document, to a single procedure, and reads the updated items back into
		/// mifdColl. A null or empty mItems returns success with mifdColl left null and no database
		/// call. conn must be non-null here, because it is used without a check.
		/// </summary>
		public static int BatchModifyItems(MantisSqlConn conn,int nAuthUID,MantisItemColl mItems,MantisItemComment micChgComment,string strCommentXmlKeywords,out MantisItemFullDetailColl mifdColl)
		{
			// Every path below overwrites this initial value.
			int err = (int)MantisErrorClass.ERROR_DB_CONN_NULL;
			mifdColl = null;

			if(mItems != null && mItems.Count > 0)
			{
				SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("BatchModifyItems"));
				// "You cannot set the time-out value property of a Command object to 0."
				cmd.CommandTimeout = Int32.MaxValue - 100;

				SqlParameter authParam = new SqlParameter(conn.GetDbResource("AuthUIDParam"),SqlDbType.Int);
				authParam.Value = nAuthUID;
				cmd.Parameters.Add(authParam);

				// format the XML string
				StringBuilder sbXML = new StringBuilder();
				// The item format receives fifteen arguments in a fixed order, so the resource's
				// placeholders must match that order: ID, project, type, access type as int,
				// status, assignee, resolver, category, milestone, priority, time estimate value
				// and unit, platform, encoded tags, then the due-date attribute.
				string fmtXML = conn.GetDbResource("XmlFmtBatchModifyItems");
				sbXML.Append(conn.GetDbResource("XmlRootOpen"));
				for(int i = 0; i < mItems.Count; i++)
				{
					MantisItem tmp = mItems[i];
					// Tags are HTML-encoded so quotes and angle brackets cannot break the XML. The
					// due date becomes an attribute of the form dd="yyyy-MM-ddTHH:mm:ss" in UTC
					// via the invariant sortable pattern, and is an empty string when the item has
					// no due date.
					sbXML.AppendFormat(fmtXML
						,tmp.ID
						,tmp.ProjectID
						,tmp.TypeID
						,(int)tmp.ItemAccessType
						,tmp.StatusID
						,tmp.AssigneeID
						,tmp.ResolverID
						,tmp.CategoryID
						,tmp.MilestoneID
						,tmp.PriorityID
						,tmp.TimeEstimateValue
						,tmp.TimeEstimateUnitID
						,tmp.PlatformID
						,HttpUtility.HtmlEncode(tmp.Tags)
						,((tmp.DueDate != MantisDate.EmptyDate()) ? String.Format("dd=\"{0}\"",tmp.DueDate.ToUniversalTime().ToString("s", CultureInfo.InvariantCulture)):String.Empty)
						);
				}
				sbXML.Append(conn.GetDbResource("XmlRootClose"));
				// add the parameters
				SqlParameter xmlFullParam = new SqlParameter(conn.GetDbResource("XmlParam"),SqlDbType.NText);
				// NText carries the whole item document regardless of how many items are in the
				// batch.
				xmlFullParam.Value = sbXML.ToString();
				cmd.Parameters.Add(xmlFullParam);

				// Without a change comment, the command carries none of the comment parameters at
				// all, including keywords.
				if(micChgComment != null)
				{
					// comment params
					SqlParameter commentSubjectParam = new SqlParameter(conn.GetDbResource("CommentSubjectParam"),SqlDbType.NVarChar,256);
					commentSubjectParam.Value = micChgComment.Subject;
					cmd.Parameters.Add(commentSubjectParam);
					SqlParameter commentHtmlParam = new SqlParameter(conn.GetDbResource("CommentHtmlParam"),SqlDbType.Int);
					// The Html flag is sent as an int through BitAndIntConverter, matching the Int
					// parameter type.
					commentHtmlParam.Value = BitAndIntConverter.ConvertToInt(micChgComment.Html);
					cmd.Parameters.Add(commentHtmlParam);
					SqlParameter commentContentParam = new SqlParameter(conn.GetDbResource("CommentContentParam"),SqlDbType.NText);
					commentContentParam.Value = micChgComment.Content;
					cmd.Parameters.Add(commentContentParam);
					// Keywords are added only when non-null, non-empty and not equal, ignoring
					// case, to the XmlEmpty resource.
					if(strCommentXmlKeywords != null && strCommentXmlKeywords.Length>0 
						&& String.Compare(strCommentXmlKeywords,conn.GetDbResource("XmlEmpty"),true)!=0)
					{
						SqlParameter commentXmlKeywordsParam = new SqlParameter(conn.GetDbResource("CommentXmlKeywordsParam"),SqlDbType.NText);
						commentXmlKeywordsParam.Value = strCommentXmlKeywords;
						cmd.Parameters.Add(commentXmlKeywordsParam);
					}
				}

				// format the XML string - TAGS
				StringBuilder sbXMLTags = new StringBuilder();
				sbXMLTags.Append(conn.GetDbResource("XmlRootOpen"));
				// Each tag entry carries the item ID, the encoded tag and its zero-based position
				// as a string. For item 7 with parsed tags ui and bug, the entries are (7, ui,
				// "0") and (7, bug, "1").
				string fmtXMLTags = conn.GetDbResource("XmlFmtBatchItemTags");
				for(int i = 0; i < mItems.Count; i++)
				{
					MantisItem tmp = mItems[i];
					// Items whose Tags is null add nothing to the tag document.
					if (tmp.Tags != null)
					{
						string[] strArrFinalTags = MantisTagParser.ParseAndNormalize(tmp.Tags);
						// The position restarts at 0 for each item, so offsets are per item and
						// not across the batch.
						int nTagListOffset = 0;
						foreach(string nextTag in strArrFinalTags)
						{
							sbXMLTags.AppendFormat(fmtXMLTags,tmp.ID,HttpUtility.HtmlEncode(nextTag),nTagListOffset.ToString());
							nTagListOffset++;
						}
					}
				}
				sbXMLTags.Append(conn.GetDbResource("XmlRootClose"));
				// add the parameters
				{
					string emptyXml = conn.GetDbResource("XmlEmpty");
					// The tag parameter is left off when the built document equals the XmlEmpty
					// resource, ignoring case.
					if(sbXMLTags != null && sbXMLTags.Length > 0 && String.Compare(sbXMLTags.ToString(),emptyXml,true)!=0)
					{
						SqlParameter xmlItemTagsParam = new SqlParameter(conn.GetDbResource("XmlItemTagsParam"),SqlDbType.NText);
						xmlItemTagsParam.Value = sbXMLTags.ToString();
						cmd.Parameters.Add(xmlItemTagsParam);
					}
				}
				// This return parameter is built by hand under the ErrvalParam resource name,
				// unlike the AddReturnParam calls above that use ErrVal_1.
				SqlParameter retvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"),SqlDbType.Int);
				retvalParam.Direction = ParameterDirection.ReturnValue;
				cmd.Parameters.Add(retvalParam);

				SqlDataReader dataReader = null;
				try
				{
					// RetrieveMantisFullItemDetails fills mifdColl from the reader. The switch
					// below comes after the finally because SqlClient fills return and output
					// parameters only once the reader is closed.
					dataReader = cmd.ExecuteReader(CommandBehavior.SingleResult);
					RetrieveMantisFullItemDetails(ref dataReader,out mifdColl);
				}
				catch (Exception)
				{
					throw;
				}
				finally
				{
					if(dataReader != null && !dataReader.IsClosed)
					{
						dataReader.Close();
					}
				}

				// examine the result and return okay/error
				switch((int)retvalParam.Value)
				{
					// SUCCESS
					case (int)DataBaseErrorClass.SUCCESS:
						err = (int)MantisErrorClass.GENERAL_SUCCESS_CODE;
						break;
					// A missing project is the only failure reported separately; every other code
					// becomes ERROR_DB_NOT_MODIFIED.
					case (int)DataBaseErrorClass.ERR_DB_PROJECT_MISSING:
						err = (int)MantisErrorClass.ERROR_ITEM_PROJECT;
						break;
					default:
						err = (int)MantisErrorClass.ERROR_DB_NOT_MODIFIED;
						break;
				}
			}
			else
			{
				// An empty batch counts as success.
				err = (int)MantisErrorClass.GENERAL_SUCCESS_CODE;
			}

			return err;
		}
		
		/// <summary>
		/// Deletes one item for user nAuthUID. conn must be non-null, because it is used without a
		/// check. A missing item maps to ERROR_ITEM_NOT_FOUND, a permission failure maps to
		/// ERROR_ACCESS_DENIED, and any other code maps to ERROR_DB_NOT_DELETED.
		/// </summary>
		public static int DeleteItem (MantisSqlConn conn, int nAuthUID, int nItemID)
		{
			int result = (int)MantisErrorClass.ERROR_DB_CONN_NULL;

			// add the parameters
			SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteItem"));
			// add the parameters
			SqlParameter authParam = new SqlParameter(conn.GetDbResource("AuthUIDParam"),SqlDbType.Int);
			authParam.Value = nAuthUID;
			cmd.Parameters.Add(authParam);

			SqlParameter itemParam = new SqlParameter(conn.GetDbResource("ItemIDParam"),SqlDbType.Int);
			itemParam.Value = nItemID;
			cmd.Parameters.Add(itemParam);
			
			SqlParameter retvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"),SqlDbType.Int);
			retvalParam.Direction = ParameterDirection.ReturnValue;
			cmd.Parameters.Add(retvalParam);

			try
			{
				cmd.ExecuteNonQuery();
			}
			catch (Exception)
			{
				throw;
			}

			// examine the result and return okay/error
			switch((int)retvalParam.Value)
			{
				case (int)DataBaseErrorClass.SUCCESS:
					result = (int)MantisErrorClass.GENERAL_SUCCESS_CODE;
					break;
				case (int)DataBaseErrorClass.ERR_DB_ITEM_NOT_EXIST:
					result = (int)MantisErrorClass.ERROR_ITEM_NOT_FOUND;
					break;
				case (int)DataBaseErrorClass.ERR_DB_USER_PERMISSIONS:
					result = (int)MantisErrorClass.ERROR_ACCESS_DENIED;
					break;
				default:
					result = (int)MantisErrorClass.ERROR_DB_NOT_DELETED;
					break;
			}

			return result;
		}


		/// <summary>
		/// Updates a custom label's text and its two flags. mLabel must be non-null. Both flags are
		/// sent as ints through BitAndIntConverter, and every code other than success or permission
		/// failure becomes ERROR_DB_NOT_MODIFIED.
		/// </summary>
		public static int ModifyCustomLabels (MantisSqlConn conn, int nAuthUID, MantisCustomLabel mLabel)
		{
			int result = (int)MantisErrorClass.ERROR_DB_CONN_NULL;

			// add the parameters
			SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ModifyCustomLabel"));
			// add the parameters
			SqlParameter customIdParam = new SqlParameter(conn.GetDbResource("CustomIDParam"),SqlDbType.Int);
			customIdParam.Value = mLabel.ID;
			cmd.Parameters.Add(customIdParam);

			SqlParameter labelParam = new SqlParameter(conn.GetDbResource("LabelParam"),SqlDbType.NVarChar,128);
			labelParam.Value = mLabel.Label;
			cmd.Parameters.Add(labelParam);

			SqlParameter authParam = new SqlParameter(conn.GetDbResource("AuthUIDParam"),SqlDbType.Int);
			authParam.Value = nAuthUID;
			cmd.Parameters.Add(authParam);

			SqlParameter useIfSubmitParam = new SqlParameter(conn.GetDbResource("UseWithExternalSubmissionParam"),SqlDbType.Int);
			useIfSubmitParam.Value = BitAndIntConverter.ConvertToInt(mLabel.UseWithExternalSubmission);
			cmd.Parameters.Add(useIfSubmitParam);
	
			SqlParameter requiredFieldParam = new SqlParameter(conn.GetDbResource("RequiredFieldParam"),SqlDbType.Int);
			requiredFieldParam.Value = BitAndIntConverter.ConvertToInt(mLabel.RequiredField);
			cmd.Parameters.Add(requiredFieldParam);
		
			SqlParameter retvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"),SqlDbType.Int);
			retvalParam.Direction = ParameterDirection.ReturnValue;
			cmd.Parameters.Add(retvalParam);

			try
			{
				cmd.ExecuteNonQuery();
			}
			catch (Exception)
			{
				throw;
			}
		
			switch((int)retvalParam.Value)
			{
				case (int)DataBaseErrorClass.SUCCESS:
					result = (int)MantisErrorClass.GENERAL_SUCCESS_CODE;
					break;
				case (int)DataBaseErrorClass.ERR_DB_USER_PERMISSIONS:
					result = (int)MantisErrorClass.ERROR_ACCESS_DENIED;
					break;
				default:
					result = (int)MantisErrorClass.ERROR_DB_NOT_MODIFIED;
					break;
			}

			return result;
		}
		

		/// <summary>
		/// Appends every custom label row to mclColl. A null collection returns at once with no
		/// database call. There is no error code, so failures surface only as exceptions.
		/// </summary>
		public static void ListCustomLabels (MantisSqlConn conn, MantisCustomLabelColl mclColl)
		{
			if(mclColl == null)
			{
				return;
			}

			SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ListCustomLabels"));

			SqlDataReader dataReader = null;
			try
			{
				dataReader = cmd.ExecuteReader(CommandBehavior.SingleResult);
				while (dataReader.Read())
				{
					// Column order matters: 0 is the ID, 1 is the label, and 2 and 3 are int flags
					// turned into bools in the constructor's order.
					mclColl.Add(new MantisCustomLabel(
						dataReader.GetInt32(0)
						,dataReader.GetString(1)
						,BitAndIntConverter.ConvertToBool(dataReader.GetInt32(2))
						,BitAndIntConverter.ConvertToBool(dataReader.GetInt32(3))
						)
						);
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				if(dataReader != null && !dataReader.IsClosed)
				{
					dataReader.Close();
				}
			}
		}
	
		/// <summary>
		/// Adds a platform. On success the ID that the procedure produced is written into mPlat.ID;
		/// on any failure mPlat.ID is left untouched.
		/// </summary>
		public static int AddPlatform (MantisSqlConn conn, int nAuthUID, MantisPlatform mPlat)
		{
			int result = (int)MantisErrorClass.ERROR_DB_CONN_NULL;

			// add the parameters
			SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("AddPlatform"));
			// add the parameters
			SqlParameter authParam = new SqlParameter(conn.GetDbResource("AuthUIDParam"),SqlDbType.Int);
			authParam.Value = nAuthUID;
			cmd.Parameters.Add(authParam);

			SqlParameter retvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"),SqlDbType.Int);
			retvalParam.Direction = ParameterDirection.ReturnValue;
			cmd.Parameters.Add(retvalParam);

			SqlParameter labelParam = new SqlParameter(conn.GetDbResource("LabelParam"),SqlDbType.NVarChar,128);
			labelParam.Value = mPlat.Label;
			cmd.Parameters.Add(labelParam);

			SqlParameter platIDOut = new SqlParameter(conn.GetDbResource("PlatformIDParam"),SqlDbType.Int);
			platIDOut.Direction = ParameterDirection.Output;
			cmd.Parameters.Add(platIDOut);

			try
			{
                cmd.ExecuteNonQuery();
			}
			catch (Exception)
			{
				throw;
			}

			switch((int)retvalParam.Value)
			{
				case (int)DataBaseErrorClass.SUCCESS:
					// The output parameter is trusted only when the procedure reports success.
					mPlat.ID = (int)platIDOut.Value;
					result = (int)MantisErrorClass.GENERAL_SUCCESS_CODE;
					break;
				case (int)DataBaseErrorClass.ERR_DB_USER_PERMISSIONS:
					result = (int)MantisErrorClass.ERROR_ACCESS_DENIED;
					break;
				case (int)DataBaseErrorClass.ERR_DB_STRING_RESERVED:
					result = (int)MantisErrorClass.ERROR_LABEL_IS_RESERVED;
					break;
				// A label already in use falls through to the default branch, so it is reported
				// the same way as any other save failure.
				case (int)DataBaseErrorClass.ERR_DB_STRING_IN_USE:
				default:
					result = (int)MantisErrorClass.ERROR_DB_NOT_SAVED;
					break;
			}

			return result;
		}

		/// <summary>
		/// Appends platforms to mPlats, which must be non-null. bGetAll is sent as an int flag.
		/// Success is returned only after all rows are read; other outcomes throw.
		/// </summary>
		public static int ListPlatforms(MantisSqlConn conn, MantisPlatformColl mPlats,bool bGetAll)
		{
			int result = (int)MantisErrorClass.ERROR_DB_CONN_NULL;

			SqlDataReader dataReader = null;
			SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ListPlatforms"));
			// add the parameters
			SqlParameter showAllParam = new SqlParameter(conn.GetDbResource("ShowAllParam"),SqlDbType.Int);
			showAllParam.Value = BitAndIntConverter.ConvertToInt(bGetAll);
			cmd.Parameters.Add(showAllParam);
		
			try
			{
				dataReader = cmd.ExecuteReader(CommandBehavior.SingleResult);
				while (dataReader.Read())
				{
					// Column 2 is cast straight to DbStatus, so its stored values must match that
					// enum's values.
					MantisPlatform mPlat = new MantisPlatform(
						dataReader.GetInt32(0)
						,dataReader.GetString(1)
						, (DbStatus)dataReader.GetInt32(2)
						);

					mPlats.Add(mPlat);
				}
				result = (int)MantisErrorClass.GENERAL_SUCCESS_CODE;
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if(dataReader != null && !dataReader.IsClosed)
				{
					dataReader.Close();
				}
			}

			return result;
		}

		/// <summary>
		/// Renames platform mPlat.ID to mPlat.Label. A reserved label gets its own code; a label in
		/// use and any unknown code both become ERROR_DB_NOT_MODIFIED.
		/// </summary>
		public static int ModifyPlatform (MantisSqlConn conn, int nAuthUID, MantisPlatform mPlat)
		{
			int result = (int)MantisErrorClass.ERROR_DB_CONN_NULL;

			// add the parameters
			SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ModifyPlatform"));
			// add the parameters
			SqlParameter authParam = new SqlParameter(conn.GetDbResource("AuthUIDParam"),SqlDbType.Int);
			authParam.Value = nAuthUID;
			cmd.Parameters.Add(authParam);

			SqlParameter retvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"),SqlDbType.Int);
			retvalParam.Direction = ParameterDirection.ReturnValue;
			cmd.Parameters.Add(retvalParam);

			SqlParameter idParam = new SqlParameter(conn.GetDbResource("PlatformIDParam"),SqlDbType.Int);
			idParam.Value = mPlat.ID;
			cmd.Parameters.Add(idParam);

			SqlParameter labelParam = new SqlParameter(conn.GetDbResource("LabelParam"),SqlDbType.NVarChar,128);
			labelParam.Value = mPlat.Label;
			cmd.Parameters.Add(labelParam);

			try
			{
                cmd.ExecuteNonQuery();
			}
			catch (Exception)
			{
				throw;
			}

			switch((int)retvalParam.Value)
			{
				case (int)DataBaseErrorClass.SUCCESS:
					result = (int)MantisErrorClass.GENERAL_SUCCESS_CODE;
					break;
				case (int)DataBaseErrorClass.ERR_DB_USER_PERMISSIONS:
					result = (int)MantisErrorClass.ERROR_ACCESS_DENIED;
					break;
				case (int)DataBaseErrorClass.ERR_DB_STRING_RESERVED:
					result = (int)MantisErrorClass.ERROR_LABEL_IS_RESERVED;
					break;
				case (int)DataBaseErrorClass.ERR_DB_STRING_IN_USE:
				default:
					result = (int)MantisErrorClass.ERROR_DB_NOT_MODIFIED;
					break;
			}
			return result;
		}

		/// <summary>
		/// Deletes a platform. Unlike add and modify, an in-use result is reported separately as
		/// ERROR_LABEL_IN_USE, so callers can tell that the platform is still referenced.
		/// </summary>
		public static int DeletePlatform (MantisSqlConn conn, int nAuthUID,int nPlatID)
		{
			int result = (int)MantisErrorClass.ERROR_DB_CONN_NULL;

			// add the parameters
			SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("DeletePlatform"));
			// add the parameters
			SqlParameter idParam = new SqlParameter(conn.GetDbResource("PlatformIDParam"),SqlDbType.Int);
			idParam.Value = nPlatID;
			cmd.Parameters.Add(idParam);

			SqlParameter authParam = new SqlParameter(conn.GetDbResource("AuthUIDParam"),SqlDbType.Int);
			authParam.Value = nAuthUID;
			cmd.Parameters.Add(authParam);
	
			SqlParameter retvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"),SqlDbType.Int);
			retvalParam.Direction = ParameterDirection.ReturnValue;
			cmd.Parameters.Add(retvalParam);


			try
			{
	            cmd.ExecuteNonQuery();
			}
			catch (Exception)
			{
				throw;
			}

			switch((int)retvalParam.Value)
			{
				case (int)DataBaseErrorClass.SUCCESS:
					result = (int)MantisErrorClass.GENERAL_SUCCESS_CODE;
					break;
				case (int)DataBaseErrorClass.ERR_DB_USER_PERMISSIONS:
					result = (int)MantisErrorClass.ERROR_ACCESS_DENIED;
					break;
				case (int)DataBaseErrorClass.ERR_DB_STRING_IN_USE:
					result = (int)MantisErrorClass.ERROR_LABEL_IN_USE;
					break;
				default:
					result = (int)MantisErrorClass.ERROR_DB_NOT_DELETED;
					break;
			}

			return result;
		}
	
		/// <summary>
		/// Renames an item type by ID. It uses the same code mapping as ModifyPlatform: reserved
		/// labels are reported separately, while in-use and unknown codes become
		/// ERROR_DB_NOT_MODIFIED.
		/// </summary>
		public static int ModifyItemType (MantisSqlConn conn, int nAuthUID, MantisItemType mItem)
		{
			int result = (int)MantisErrorClass.ERROR_DB_CONN_NULL;

			// add the parameters
			SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ModifyItemType"));
			// add the parameters
			SqlParameter typeIdParam = new SqlParameter(conn.GetDbResource("ItemTypeIDParam"),SqlDbType.Int);
			typeIdParam.Value = mItem.ID;
			cmd.Parameters.Add(typeIdParam);

			SqlParameter labelParam = new SqlParameter(conn.GetDbResource("LabelParam"),SqlDbType.NVarChar,128);
			labelParam.Value = mItem.Label;
			cmd.Parameters.Add(labelParam);

			SqlParameter authParam = new SqlParameter(conn.GetDbResource("AuthUIDParam"),SqlDbType.Int);
			authParam.Value = nAuthUID;
			cmd.Parameters.Add(authParam);

			SqlParameter retvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"),SqlDbType.Int);
			retvalParam.Direction = ParameterDirection.ReturnValue;
			cmd.Parameters.Add(retvalParam);
	
			try
			{
	            cmd.ExecuteNonQuery();
			}
			catch (Exception)
			{
				throw;
			}
		
			switch((int)retvalParam.Value)
			{
				case (int)DataBaseErrorClass.SUCCESS:
					result = (int)MantisErrorClass.GENERAL_SUCCESS_CODE;
					break;
				case (int)DataBaseErrorClass.ERR_DB_USER_PERMISSIONS:
					result = (int)MantisErrorClass.ERROR_ACCESS_DENIED;
					break;
				case (int)DataBaseErrorClass.ERR_DB_STRING_RESERVED:
					result = (int)MantisErrorClass.ERROR_LABEL_IS_RESERVED;
					break;
				case (int)DataBaseErrorClass.ERR_DB_STRING_IN_USE:
				default:
					result = (int)MantisErrorClass.ERROR_DB_NOT_MODIFIED;
					break;
			}

			return result;
			
		}

		/// <summary>
		/// Deletes an item type. An in-use result maps to ERROR_LABEL_IN_USE, a permission failure
		/// to ERROR_ACCESS_DENIED, and anything else to ERROR_DB_NOT_DELETED.
		/// </summary>
		public static int DeleteItemType (MantisSqlConn conn, int nAuthUID,int nTypeID)
		{
			int result = (int)MantisErrorClass.ERROR_DB_CONN_NULL;
			// add the parameters
			SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteItemType"));
			// add the parameters
			SqlParameter idParam = new SqlParameter(conn.GetDbResource("ItemTypeIDParam"),SqlDbType.Int);
			idParam.Value = nTypeID;
			cmd.Parameters.Add(idParam);

			SqlParameter authParam = new SqlParameter(conn.GetDbResource("AuthUIDParam"),SqlDbType.Int);
			authParam.Value = nAuthUID;
			cmd.Parameters.Add(authParam);
	
			SqlParameter retvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"),SqlDbType.Int);
			retvalParam.Direction = ParameterDirection.ReturnValue;
			cmd.Parameters.Add(retvalParam);

			try
			{
	            cmd.ExecuteNonQuery();
			}
			catch (Exception)
			{
				throw;
			}

			switch((int)retvalParam.Value)
			{
				case (int)DataBaseErrorClass.SUCCESS:
					result = (int)MantisErrorClass.GENERAL_SUCCESS_CODE;
					break;
				case (int)DataBaseErrorClass.ERR_DB_USER_PERMISSIONS:
					result = (int)MantisErrorClass.ERROR_ACCESS_DENIED;
					break;
				case (int)DataBaseErrorClass.ERR_DB_STRING_IN_USE:
					result = (int)MantisErrorClass.ERROR_LABEL_IN_USE;
					break;
				default:
					result = (int)MantisErrorClass.ERROR_DB_NOT_DELETED;
					break;
			}

			return result;
		}


		/// <summary>
		/// Appends item types to mTypes, which must be non-null. It reads the same three-column
		/// layout as ListPlatforms: ID, label and DbStatus as an int.
		/// </summary>
		public static int ListItemTypes(MantisSqlConn conn, MantisItemTypeColl mTypes,bool bGetAll)
		{
			int result = (int)MantisErrorClass.ERROR_DB_CONN_NULL;

			SqlDataReader dataReader = null;
			SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ListItemTypes"));
			// add the parameters
			SqlParameter showAllParam = new SqlParameter(conn.GetDbResource("ShowAllParam"),SqlDbType.Int);
			showAllParam.Value = BitAndIntConverter.ConvertToInt(bGetAll);
			cmd.Parameters.Add(showAllParam);

			try
			{
				dataReader = cmd.ExecuteReader(CommandBehavior.SingleResult);
				while (dataReader.Read())
				{
					MantisItemType mType = new MantisItemType(
						dataReader.GetInt32(0)
						,dataReader.GetString(1)
						, (DbStatus)dataReader.GetInt32(2)
						);

					mTypes.Add(mType);
				}
				result = (int)MantisErrorClass.GENERAL_SUCCESS_CODE;
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if(dataReader != null && !dataReader.IsClosed)
				{
					dataReader.Close();
				}
			}

			return result;
		}

		/// <summary>
		/// Adds an item type. On success the new ID from the output parameter is stored in
		/// mType.ID; otherwise mType is unchanged.
		/// </summary>
		public static int AddItemType (MantisSqlConn conn, int nAuthUID, MantisItemType mType)
		{
			int result = (int)MantisErrorClass.ERROR_DB_CONN_NULL;

			// add the parameters
			SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("AddItemType"));
			// add the parameters
			SqlParameter labelParam = new SqlParameter(conn.GetDbResource("LabelParam"),SqlDbType.NVarChar,128);
			labelParam.Value = mType.Label;
			cmd.Parameters.Add(labelParam);

			SqlParameter typeIDOut = new SqlParameter(conn.GetDbResource("ItemTypeIDParam"),SqlDbType.Int);
			typeIDOut.Direction = ParameterDirection.Output;
			cmd.Parameters.Add(typeIDOut);

			SqlParameter authParam = new SqlParameter(conn.GetDbResource("AuthUIDParam"),SqlDbType.Int);
			authParam.Value = nAuthUID;
			cmd.Parameters.Add(authParam);

			SqlParameter retvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"),SqlDbType.Int);
			retvalParam.Direction = ParameterDirection.ReturnValue;
			cmd.Parameters.Add(retvalParam);

			try
			{
	            cmd.ExecuteNonQuery();
			}
			catch (Exception)
			{
				throw;
			}

			switch((int)retvalParam.Value)
			{
				case (int)DataBaseErrorClass.SUCCESS:
					result = (int)MantisErrorClass.GENERAL_SUCCESS_CODE;
					// The output parameter is read only on success, so a failed add never puts a
					// database null into the ID.
					mType.ID = (int)typeIDOut.Value;
					break;
				case (int)DataBaseErrorClass.ERR_DB_USER_PERMISSIONS:
					result = (int)MantisErrorClass.ERROR_ACCESS_DENIED;
					break;
				case (int)DataBaseErrorClass.ERR_DB_STRING_RESERVED:
					result = (int)MantisErrorClass.ERROR_LABEL_IS_RESERVED;
					break;
				// As in AddPlatform, an in-use label is not told apart from other save failures.
				case (int)DataBaseErrorClass.ERR_DB_STRING_IN_USE:
				default:
					result = (int)MantisErrorClass.ERROR_DB_NOT_SAVED;
					break;
			}

			return result;
		}

		/// <summary>
		/// Deletes a priority. It uses the same mapping as the other deletes: permission failure
		/// gives ERROR_ACCESS_DENIED, in-use gives ERROR_LABEL_IN_USE, and anything else gives
		/// ERROR_DB_NOT_DELETED.
		/// </summary>
		public static int DeleteItemPriority (MantisSqlConn conn, int nAuthUID,int nPriorityID)
		{
			int result = (int)MantisErrorClass.ERROR_DB_CONN_NULL;

			// add the parameters
			SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteItemPriority"));
			// add the parameters
			SqlParameter idParam = new SqlParameter(conn.GetDbResource("PriorityIDParam"),SqlDbType.Int);
			idParam.Value = nPriorityID;
			cmd.Parameters.Add(idParam);

			SqlParameter authParam = new SqlParameter(conn.GetDbResource("AuthUIDParam"),SqlDbType.Int);
			authParam.Value = nAuthUID;
			cmd.Parameters.Add(authParam);

			SqlParameter retvalParam = new SqlParameter(conn.GetDbResource("ErrvalParam"),SqlDbType.Int);
			retvalParam.Direction = ParameterDirection.ReturnValue;
			cmd.Parameters.Add(retvalParam);

			try
			{
	            cmd.ExecuteNonQuery();
			}
			catch (Exception)
			{
				throw;
			}

			switch((int)retvalParam.Value)
			{
				case (int)DataBaseErrorClass.SUCCESS:
					result = (int)MantisErrorClass.GENERAL_SUCCESS_CODE;
					break;
				case (int)DataBaseErrorClass.ERR_DB_USER_PERMISSIONS:
					result = (int)MantisErrorClass.ERROR_ACCESS_DENIED;
					break;
				case (int)DataBaseErrorClass.ERR_DB_STRING_IN_USE:
					result = (int)MantisErrorClass.ERROR_LABEL_IN_USE;
					break;
				default:
					result = (int)MantisErrorClass.ERROR_DB_NOT_DELETED;
					break;
			}

			return result;
		}

	}
}
