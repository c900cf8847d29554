using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

using MantisLib;

namespace MantisSQLService
{
	public sealed partial class MantisSQLService
	{
		/// <summary>
		/// SQL item query.
		/// </summary>
        /// <param name="conn">Connection to the Mantis SQL database.</param>
		/// <param name="nAuthUID">An authenticated Mantis user to select the Mantis items on behalf of.</param>
		/// <param name="miqf">Query filter.</param>
		/// <param name="strXmlKeywords">Xml containing search keyword contents.  If empty, no
		/// keyword processing will occur.</param>
		/// <param name="strXmlAllTags">Xml containing the AllTags filter.  If empty, tags processing
		/// will occur but no AllTags filtering will occur.</param>
		/// <param name="strXmlAnyTags">Xml containing the AnyTags filter.  If empty, tags processing
		/// will occur... no AnyTags filtering will occur.</param>
		/// <param name="strAuthToken">A token to authenticate a direct-anonymous wap-phone user,
		/// when nAuthUID is not a valid authenticated user.  This parameter is ignored
		/// if it is blank or if there is no entry for nAuthUID and the token in the database.</param>
		/// <param name="bPageResults">True if a query paging ticket should be stored along with
		/// the query.  This causes the reader to return query meta info.  False if no query
		/// paging work is to be performed, in whihc case the reader will return a fully-materialized
		/// resultset row information.</param>
        /// <param name="bNotPagedRetrieveItemContents">True to retrieve the Mantis items' note
        /// contents in the query.  Only applicable when bPageResults is false.</param>
		/// <param name="strQueryToken">Output string.  If we are paging, this is
		/// the query token saved for paging.  It is NULL if bPageResults is false.</param>
		/// <param name="nRowsRetrieved">Output.  If we are paging, this is the count
		/// of rows inserted when producing this query, which will be used by the calling
		/// code to drive UI progress indicator user interfaces.  When we aren't paging, this is
		/// always 0.</param>
        /// <param name="meiColl"> If bPageResults is false,
		/// this contains the result of the query after execution.
		/// Result will be set to NULL for any number of reasons, such as the query
		/// returns no rows, kick-off of the query fails, etc.</param>
        /// <param name="clouds">Contains the facet breakdown overview for the query result,
        /// for each queryable attribute.  Even if 0 rows or an error is returned from the
        /// stored proc, an empty cloud collection is returned.</param>
		/// <returns>0 on success, or an error code as defined in MantisLib.  If
		/// this is an error code, the client must use Mantisdb.ErrorIDToResource to
		/// query for a display message.</returns>
        private static int QueryItems(MantisSqlConn conn, int nAuthUID, MantisLib.MantisItemQueryFilter miqf, string strXmlKeywords, string strXmlAnyTags, string strXmlAllTags, string strAuthToken, bool bPageResults, bool bNotPagedRetrieveItemContents, out string strQueryToken, out int nRowsRetrieved, out MantisLib.MantisItemExpandedColl meiColl, out MantisLib.CloudColl clouds)
		{
            // clouds is always created first, so callers get a non-null collection even when there
            // is no connection or the call fails.
            clouds = new CloudColl();

            // Init the retval on the assumption that the database isn't accessible.
            int nRetval = 1101;

            strQueryToken = null;
			nRowsRetrieved = 0;
			meiColl = null;

			if (conn != null)
			{
                // Create the sql command object for the stored proc.
                SqlCommand sqlc = conn.CreateSqlStoredProc(conn.GetDbResource("QueryItems"));

                SqlParameter parm = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
                parm.Value = nAuthUID;
                sqlc.Parameters.Add(parm);

                parm = new SqlParameter(conn.GetDbResource("AuthTokenParam"), SqlDbType.NVarChar, 256);
                parm.Value = strAuthToken;
                sqlc.Parameters.Add(parm);

				parm = new SqlParameter(conn.GetDbResource("PageResultsParam"), SqlDbType.Int);
				parm.Value = BitAndIntConverter.ConvertToInt(bPageResults);
                sqlc.Parameters.Add(parm);

                parm = new SqlParameter(conn.GetDbResource("RetrieveContentsParam"), SqlDbType.Int);
                // Contents can be asked for only when not paging. A paged call always sends 0
                // here, whatever bNotPagedRetrieveItemContents says.
                parm.Value = BitAndIntConverter.ConvertToInt(!bPageResults && bNotPagedRetrieveItemContents);
                sqlc.Parameters.Add(parm);

                // A row limit of zero or less is not sent, so the procedure's own default applies.
                if (miqf.RowLimit > 0)
                {
                    parm = new SqlParameter(conn.GetDbResource("RowLimitParam"), SqlDbType.Int);
                    parm.Value = miqf.RowLimit;
                    sqlc.Parameters.Add(parm);
                }

				parm = new SqlParameter(conn.GetDbResource("DateAreasParam"), SqlDbType.TinyInt);
				parm.Value = ((MantisItemQueryFilter)miqf).DateItemAreas;
                sqlc.Parameters.Add(parm);

                // Negative values are left out, so no lower bound is applied, except -10000, which
                // is passed through as it stands.
                if (miqf.TimeEstimateMinFrom >= 0 || miqf.TimeEstimateMinFrom == -10000)
                {
                    parm = new SqlParameter(conn.GetDbResource("TimeEstimatedMinFrom"), SqlDbType.Int);
                    parm.Value = miqf.TimeEstimateMinFrom;
                    sqlc.Parameters.Add(parm);
                }

                // The same rule as the lower bound: -10000 is sent, and other negatives are left
                // out.
                if (miqf.TimeEstimateMinTo >= 0 || miqf.TimeEstimateMinTo == -10000)
                {
                    parm = new SqlParameter(conn.GetDbResource("TimeEstimatedMinTo"), SqlDbType.Int);
                    parm.Value = miqf.TimeEstimateMinTo;
                    sqlc.Parameters.Add(parm);
                }

                // A date bound is sent only when at least one date area is chosen and the date is
                // not empty. It is converted to UTC before it is sent.
                if (miqf.DateItemAreas > 0 && !MantisDate.IsEmptyDate(miqf.DateFrom))
				{
					parm = new SqlParameter(conn.GetDbResource("DateFromParam"), SqlDbType.DateTime);
					parm.Value = miqf.DateFrom.ToUniversalTime();
                    sqlc.Parameters.Add(parm);
				}

                if (miqf.DateItemAreas > 0 && !MantisDate.IsEmptyDate(miqf.DateTo))
				{
					parm = new SqlParameter(conn.GetDbResource("DateToParam"), SqlDbType.DateTime);
					parm.Value = miqf.DateTo.ToUniversalTime();
                    sqlc.Parameters.Add(parm);
				}

				// Keyword parameters go as a group, and only when keyword areas are set and the
				// XML is not null, not zero length, and not equal to the empty-XML resource. That
				// last comparison ignores case. Otherwise none of the four keyword parameters is
				// sent.
				if (miqf.KeywordAreas > 0 && strXmlKeywords != null && strXmlKeywords.Length > 0 && string.Compare(strXmlKeywords, conn.GetDbResource("XmlEmpty"), true, CultureInfo.CurrentCulture) != 0)
				{
					parm = new SqlParameter(conn.GetDbResource("KeywordsCaseSensitiveParam"), SqlDbType.Int);
					parm.Value = BitAndIntConverter.ConvertToInt(miqf.CaseSensitiveKeywords);
                    sqlc.Parameters.Add(parm);

					parm = new SqlParameter(conn.GetDbResource("KeywordsAllInclusiveParam"), SqlDbType.Int);
					parm.Value = BitAndIntConverter.ConvertToInt(miqf.AllInclusiveKeywords);
                    sqlc.Parameters.Add(parm);

					parm = new SqlParameter(conn.GetDbResource("KeywordAreasParam"), SqlDbType.TinyInt);
					parm.Value = miqf.KeywordAreas;
                    sqlc.Parameters.Add(parm);

					parm = new SqlParameter(conn.GetDbResource("XmlKeywordsParam"), SqlDbType.NText);
					parm.Value = strXmlKeywords;
                    sqlc.Parameters.Add(parm);
				}

				// The project ID list is used only when there is no project-level filter (ID below
				// 1). With a project-level filter, categories and milestones are sent instead,
				// because those lists only have meaning inside one project.
				if (miqf.ProjectLevelFilterID < 1 && miqf.Projects != null && miqf.Projects.Length > 0)
				{
					parm = new SqlParameter(conn.GetDbResource("ProjectIDListParam"), SqlDbType.VarChar, 8000);
					parm.Value = ToCSV(miqf.Projects);
                    sqlc.Parameters.Add(parm);
				}

				// Always sent, even when it is 0 or negative, so the procedure can tell
				// project-level mode from list mode.
				parm = new SqlParameter(conn.GetDbResource("ProjectIDParam"), SqlDbType.Int);
				parm.Value = miqf.ProjectLevelFilterID;
                sqlc.Parameters.Add(parm);

                if (miqf.ProjectLevelFilterID > 0 && miqf.Categories != null && miqf.Categories.Length > 0)
                {
                    parm = new SqlParameter(conn.GetDbResource("CategoryIDListParam"), SqlDbType.VarChar, 8000);
                    parm.Value = ToCSV(miqf.Categories);
                    sqlc.Parameters.Add(parm);
                }

                if (miqf.ProjectLevelFilterID > 0 && miqf.Milestones != null && miqf.Milestones.Length > 0)
				{
					parm = new SqlParameter(conn.GetDbResource("MilestoneIDListParam"), SqlDbType.VarChar, 8000);
					parm.Value = ToCSV(miqf.Milestones);
                    sqlc.Parameters.Add(parm);
				}

				if (miqf.Types != null && miqf.Types.Length > 0)
				{
					parm = new SqlParameter(conn.GetDbResource("ItemTypeIDListParam"), SqlDbType.VarChar, 8000);
					parm.Value = ToCSV(miqf.Types);
                    sqlc.Parameters.Add(parm);
				}

				if (miqf.Statuses != null && miqf.Statuses.Length > 0)
				{
					parm = new SqlParameter(conn.GetDbResource("ItemStatusIDListParam"), SqlDbType.VarChar, 8000);
					parm.Value = ToCSV(miqf.Statuses);
                    sqlc.Parameters.Add(parm);
				}

				if (miqf.Priorities != null && miqf.Priorities.Length > 0)
				{
					parm = new SqlParameter(conn.GetDbResource("ItemPriorityIDListParam"), SqlDbType.VarChar, 8000);
					parm.Value = ToCSV(miqf.Priorities);
                    sqlc.Parameters.Add(parm);
				}

				if (miqf.Assignees != null && miqf.Assignees.Length > 0)
				{
					parm = new SqlParameter(conn.GetDbResource("AssigneeUIDListParam"), SqlDbType.VarChar, 8000);
					parm.Value = ToCSV(miqf.Assignees);
                    sqlc.Parameters.Add(parm);
				}

                if (miqf.Resolvers != null && miqf.Resolvers.Length > 0)
                {
                    parm = new SqlParameter(conn.GetDbResource("ResolverUIDListParam"), SqlDbType.VarChar, 8000);
                    parm.Value = ToCSV(miqf.Resolvers);
                    sqlc.Parameters.Add(parm);
                }

                if (miqf.Reporters != null && miqf.Reporters.Length > 0)
                {
                    parm = new SqlParameter(conn.GetDbResource("ReporterUIDListParam"), SqlDbType.VarChar, 8000);
                    parm.Value = ToCSV(miqf.Reporters);
                    sqlc.Parameters.Add(parm);
                }

				if (miqf.Platforms != null && miqf.Platforms.Length > 0)
				{
					parm = new SqlParameter(conn.GetDbResource("PlatformIDListParam"), SqlDbType.VarChar, 8000);
					parm.Value = ToCSV(miqf.Platforms);
                    sqlc.Parameters.Add(parm);
				}

				if (miqf.Version != null && miqf.Version.Length > 0)
				{
					parm = new SqlParameter(conn.GetDbResource("ItemVersionParam"), SqlDbType.NVarChar, 128);
					parm.Value = miqf.Version;
                    sqlc.Parameters.Add(parm);
				}

				if (miqf.CustomLabel1 != null && miqf.CustomLabel1.Length > 0)
				{
					parm = new SqlParameter(conn.GetDbResource("CustomLabel1Param"), SqlDbType.NVarChar, 256);
					parm.Value = miqf.CustomLabel1;
                    sqlc.Parameters.Add(parm);
				}

				if (miqf.CustomLabel2 != null && miqf.CustomLabel2.Length > 0)
				{
					parm = new SqlParameter(conn.GetDbResource("CustomLabel2Param"), SqlDbType.NVarChar, 256);
					parm.Value = miqf.CustomLabel2;
                    sqlc.Parameters.Add(parm);
				}

				// -1 means any access type, so no parameter is sent.
				if (((int)miqf.ItemAccessType) != -1)
				{
					parm = new SqlParameter(conn.GetDbResource("AccessTypeParam"), SqlDbType.Int);
					parm.Value = (int)miqf.ItemAccessType;
                    sqlc.Parameters.Add(parm);
				}

				if (miqf.Sorts != null && miqf.Sorts.Length > 0)
				{
					StringBuilder sortBuilder = new StringBuilder();

					sortBuilder.Append(" ORDER BY ");

					// Stack table stops some duplicate column sorts.
					Hashtable addedColumns = new Hashtable();

					foreach (MantisItemQuerySort mantisItemQuerySort in miqf.Sorts)
					{
						// The clients name a sort by its column's title: the query sorts by that column of the items' view.
						mantisItemQuerySort.Column = ViewSortColumn(mantisItemQuerySort.Column);
						// Only plain column names may be pasted into the ORDER BY clause.
						if (IsSafeSortColumn(mantisItemQuerySort.Column) && !addedColumns.ContainsKey(mantisItemQuerySort.Column))
						{
							// Mark this column as added so that we don't add it twice.
							addedColumns.Add(mantisItemQuerySort.Column, 1);

							if (mantisItemQuerySort.SortAscending)
							{
								sortBuilder.Append(mantisItemQuerySort.Column + " ASC,");
							}
							else
							{
								sortBuilder.Append(mantisItemQuerySort.Column + " DESC,");
							}

							// Somewhat of a hack, but it's done.  Order-by milestone due dates are a problem
							// because dates are null when the milestone is "none", and also
							// multiple milestones can share the same due date.  Tack on
							// an additional sort for milestone name when the milestone goal 
							// date is the sort column.
							if (string.Compare(mantisItemQuerySort.Column, "imilestonegoaldate", true, CultureInfo.CurrentCulture) == 0)
							{
								// Records "imilestonename" as used, so a later sort entry on that
								// exact column is skipped, because the goal-date sort has already
								// brought the milestone name in as a tiebreaker.
								addedColumns["imilestonename"] = 1;

								if (mantisItemQuerySort.SortAscending)
								{
									sortBuilder.Append("imilestonename ASC,");
								}
								else
								{
									sortBuilder.Append("imilestonename DESC,");
								}
							}
						}
					}

					// addedColumns is only needed to remove duplicates while the clause is built.
					addedColumns.Clear();

					// The builder ends in a comma only when at least one column was added. If
					// every column was rejected, it still reads " ORDER BY " and no sort parameter
					// is sent. For example, sorts (ititle asc, ipriority desc) build " ORDER BY
					// ititle ASC,ipriority DESC,", and the last comma is cut off before the text
					// is sent.
					if (sortBuilder[sortBuilder.Length - 1] == ',')
					{
						parm = new SqlParameter(conn.GetDbResource("SqlSortParam"), SqlDbType.NVarChar, 2048);
						parm.Value = sortBuilder.ToString(0, sortBuilder.Length - 1);
						sqlc.Parameters.Add(parm);
					}
				}

                // Searching for items with no tags overrides both tag filters. The tag XML is not
                // sent, and both counts are forced to 0.
                if (miqf.SearchItemsWithNoTags)
                {
                    parm = new SqlParameter(conn.GetDbResource("SearchItemsWithNoTagsParam"), SqlDbType.Bit);
                    parm.Value = miqf.SearchItemsWithNoTags;
                    sqlc.Parameters.Add(parm);

                    parm = new SqlParameter(conn.GetDbResource("CountAnyTagsParam"), SqlDbType.TinyInt);
                    parm.Value = 0;
                    sqlc.Parameters.Add(parm);

                    parm = new SqlParameter(conn.GetDbResource("CountAllTagsParam"), SqlDbType.TinyInt);
                    parm.Value = 0;
                    sqlc.Parameters.Add(parm);
                }
                else
                {
                    // The XML is sent only when the filter array has entries. The string passed in
                    // is what the procedure gets, so it is expected to match the array.
                    if (miqf.AnyTags != null && miqf.AnyTags.Length > 0)
                    {
                        parm = new SqlParameter(conn.GetDbResource("XmlAnyTagsParam"), SqlDbType.NText);
                        parm.Value = strXmlAnyTags;
                        sqlc.Parameters.Add(parm);
                    }

                    // The count is the number of tags in the filter, or 0 when the array is null.
                    // For example, three AnyTags send 3 together with their XML.
                    parm = new SqlParameter(conn.GetDbResource("CountAnyTagsParam"), SqlDbType.TinyInt);
                    if (miqf.AnyTags == null)
                    {
                        parm.Value = 0;
                    }
                    else
                    {
                        parm.Value = miqf.AnyTags.Length;
                    }
                    sqlc.Parameters.Add(parm);

                    if (miqf.AllTags != null && miqf.AllTags.Length > 0)
                    {
                        parm = new SqlParameter(conn.GetDbResource("XmlAllTagsParam"), SqlDbType.NText);
                        parm.Value = strXmlAllTags;
                        sqlc.Parameters.Add(parm);
                    }

                    parm = new SqlParameter(conn.GetDbResource("CountAllTagsParam"), SqlDbType.TinyInt);
                    if (miqf.AllTags == null)
                    {
                        parm.Value = 0;
                    }
                    else
                    {
                        parm.Value = miqf.AllTags.Length;
                    }
                    sqlc.Parameters.Add(parm);
                }

				// Add output parameter for the row count.
				SqlParameter rowParm = new SqlParameter(conn.GetDbResource("RowsRetrievedParam"), SqlDbType.Int);
				rowParm.Direction = ParameterDirection.Output;
                sqlc.Parameters.Add(rowParm);

                // Add output parameter for the query token.
                SqlParameter queryTokenParam = new SqlParameter(conn.GetDbResource("QueryTokenParam"), SqlDbType.NVarChar, 256);
                queryTokenParam.Direction = ParameterDirection.Output;
                sqlc.Parameters.Add(queryTokenParam);

				// Add the return value parameter (needed because we are using a stored procedure).
				SqlParameter parmReturnValue = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
				parmReturnValue.Direction = ParameterDirection.ReturnValue;
				sqlc.Parameters.Add(parmReturnValue);

                // Execute the query.
				if (!bPageResults)
				{
					SqlDataReader sqldReader = null;

					try
					{
						sqldReader = sqlc.ExecuteReader();

                        string strNoneString = conn.GetDbResource("NoneString");
                        // Items are read from the first result set before any facet sets, since a
                        // reader can only move forward.
                        meiColl = new MantisItemExpandedColl();
						RetrieveQueriedItems(strNoneString, ref sqldReader, ref meiColl);

						// Retrieve any cloud record sets.

                        // Assigned to...
                        if (sqldReader.NextResult())
                        {
                            Cloud cloud = new Cloud();

                            while (sqldReader.Read())
                            {
                                // Facet columns are a name, two integers and a double weight, read
                                // by position. Assignee, category, resolver and milestone also
                                // pass 0 and the none string, unlike the other facets.
                                cloud.Add(new CloudItem(
                                    (String)sqldReader.GetSqlString(0),
                                    (int)sqldReader.GetInt32(1),
                                    (int)sqldReader.GetInt32(2),
                                    (float)sqldReader.GetDouble(3),
                                    0,
                                    strNoneString));
                            }

                            clouds["assignee"] = cloud;
                        }

                        // Projects...
                        if (sqldReader.NextResult())
                        {
                            Cloud cloud = new Cloud();

                            while (sqldReader.Read())
                            {
                                cloud.Add(new CloudItem(
                                    (String)sqldReader.GetSqlString(0),
                                    (int)sqldReader.GetInt32(1),
                                    (int)sqldReader.GetInt32(2),
                                    (float)sqldReader.GetDouble(3)));
                            }

                            clouds["project"] = cloud;
                        }

                        // Categories...
                        if (sqldReader.NextResult())
                        {
                            Cloud cloud = new Cloud();

                            while (sqldReader.Read())
                            {
                                cloud.Add(new CloudItem(
                                    (String)sqldReader.GetSqlString(0),
                                    (int)sqldReader.GetInt32(1),
                                    (int)sqldReader.GetInt32(2),
                                    (float)sqldReader.GetDouble(3),
                                    0,
                                    strNoneString));
                            }

                            clouds["category"] = cloud;
                        }

                        // Resolver...
                        if (sqldReader.NextResult())
                        {
                            Cloud cloud = new Cloud();

                            while (sqldReader.Read())
                            {
                                cloud.Add(new CloudItem(
                                    (String)sqldReader.GetSqlString(0),
                                    (int)sqldReader.GetInt32(1),
                                    (int)sqldReader.GetInt32(2),
                                    (float)sqldReader.GetDouble(3),
                                    0,
                                    strNoneString));
                            }

                            clouds["resolver"] = cloud;
                        }

                        // Priority...
                        if (sqldReader.NextResult())
                        {
                            Cloud cloud = new Cloud();

                            while (sqldReader.Read())
                            {
                                cloud.Add(new CloudItem(
                                    (String)sqldReader.GetSqlString(0),
                                    (int)sqldReader.GetInt32(1),
                                    (int)sqldReader.GetInt32(2),
                                    (float)sqldReader.GetDouble(3)));
                            }

                            clouds["priority"] = cloud;
                        }

                        // Platform...
                        if (sqldReader.NextResult())
                        {
                            Cloud cloud = new Cloud();

                            while (sqldReader.Read())
                            {
                                cloud.Add(new CloudItem(
                                    (String)sqldReader.GetSqlString(0),
                                    (int)sqldReader.GetInt32(1),
                                    (int)sqldReader.GetInt32(2),
                                    (float)sqldReader.GetDouble(3)));
                            }

                            clouds["platform"] = cloud;
                        }

                        // Reporter...
                        if (sqldReader.NextResult())
                        {
                            Cloud cloud = new Cloud();

                            while (sqldReader.Read())
                            {
                                cloud.Add(new CloudItem(
                                    (String)sqldReader.GetSqlString(0),
                                    (int)sqldReader.GetInt32(1),
                                    (int)sqldReader.GetInt32(2),
                                    (float)sqldReader.GetDouble(3)));
                            }

                            clouds["reporter"] = cloud;
                        }

                        // Milestone...
                        if (sqldReader.NextResult())
                        {
                            Cloud cloud = new Cloud();

                            while (sqldReader.Read())
                            {
                                cloud.Add(new CloudItem(
                                    (String)sqldReader.GetSqlString(0),
                                    (int)sqldReader.GetInt32(1),
                                    (int)sqldReader.GetInt32(2),
                                    (float)sqldReader.GetDouble(3),
                                    0,
                                    strNoneString));
                            }

                            clouds["milestone"] = cloud;
                        }

                        // Type...
                        if (sqldReader.NextResult())
                        {
                            Cloud cloud = new Cloud();

                            while (sqldReader.Read())
                            {
                                cloud.Add(new CloudItem(
                                    (String)sqldReader.GetSqlString(0),
                                    (int)sqldReader.GetInt32(1),
                                    (int)sqldReader.GetInt32(2),
                                    (float)sqldReader.GetDouble(3)));
                            }

                            clouds["type"] = cloud;
                        }

                        // Status...
                        if (sqldReader.NextResult())
                        {
                            Cloud cloud = new Cloud();

                            while (sqldReader.Read())
                            {
                                cloud.Add(new CloudItem(
                                    (String)sqldReader.GetSqlString(0),
                                    (int)sqldReader.GetInt32(1),
                                    (int)sqldReader.GetInt32(2),
                                    (float)sqldReader.GetDouble(3)));
                            }

                            clouds["status"] = cloud;
                        }

                        // Tag...
                        if (sqldReader.NextResult())
                        {
                            Cloud cloud = new Cloud();

                            while (sqldReader.Read())
                            {
                                // Tag facet rows have only three columns (name, one integer,
                                // weight), unlike the other facets.
                                cloud.Add(new CloudItem(
                                    (String)sqldReader.GetSqlString(0),
                                    (int)sqldReader.GetInt32(1),
                                    (float)sqldReader.GetDouble(2)));
                            }

                            clouds["tag"] = cloud;
                        }
					}
					catch (Exception)
					{
						throw;
					}
					finally
					{
						if (sqldReader != null && !sqldReader.IsClosed)
						{
							sqldReader.Close();
						}
					}
				}
				else
				{
					// Execute the non-query.
					try
					{
						// The paged path returns no rows. The procedure stores the result under
						// the token, and only the output parameters are read back.
						sqlc.ExecuteNonQuery();
					}
					catch (Exception)
					{
						throw;
					}
				}

				// Retrieve the total rows output param.
				nRowsRetrieved = (int)rowParm.Value;

                // Retrieve the query token parameter value.
                strQueryToken = (String)queryTokenParam.Value;

				// Retrieve the return value.
				int nErrval = (int)parmReturnValue.Value;

				// Return the appropriate user error.
				if (nErrval == (int)MantisLib.MantisErrors.ERR_NO_ERROR)
				{
					nRetval = (int)MantisLib.MantisErrors.ERR_NO_ERROR;
				}
				else if (nErrval == 51006)
				{
					// The query has no project filter.
					nRetval = 1006;
				}
			}

			return nRetval;
		}

		/// <summary>
		/// The column of the items' view (vwitems) for a sort column's title (MantisItemBase's sort
		/// columns, "Date Commented" too); any other name as it is.
		/// </summary>
		private static string ViewSortColumn(string strColumn)
		{
			string strViewColumn = (strColumn == null) ? null : (string)_htViewSortColumns[strColumn];
			return (strViewColumn != null) ? strViewColumn : strColumn;
		}

		private static readonly Hashtable _htViewSortColumns = new Hashtable {
			{ "Item ID", "iid" }, { "Project", "iproject" }, { "Description", "idescription" }, { "Type", "itype" },
			{ "Status", "istatus" }, { "Priority", "ipriorityrank" }, { "Platform", "iplatform" }, { "Category", "icategory" },
			{ "Milestone", "imilestonegoaldate" }, { "Assignee", "iassignee" }, { "Resolver", "iresolver" }, { "Reporter", "ireporter" },
			{ "Version", "iversion" }, { "Custom1", "icustom1" }, { "Custom2", "icustom2" }, { "Due Date", "iduedate" },
			{ "Date Created", "icreated" }, { "Date Modified", "ilastmodified" }, { "Modified By", "ilastmodifieduser" },
			{ "Last Commented", "ilastcommented" }, { "Date Commented", "ilastcommented" }, { "Time Estimate", "itimeestimateminutes" },
			{ "Tags", "itags" } };

		/// <summary>
		/// True if the sort column is a plain column name that may be pasted into
		/// the ORDER BY clause.
		/// </summary>
		/// <param name="strColumn">The sort column name.</param>
		/// <returns>True if the name holds only letters, digits, underscores and dots.</returns>
		private static bool IsSafeSortColumn(string strColumn)
		{
			if (string.IsNullOrEmpty(strColumn))
			{
				return false;
			}

			foreach (char ch in strColumn)
			{
				if (!char.IsLetterOrDigit(ch) && ch != '_' && ch != '.')
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Gets all tags from open+visible items for the specified project.  This function does
        /// NOT filter on any item property other than open/closed and visible.
		/// </summary>
        /// <param name="conn">Connection to the Mantis SQL database.</param>
        /// <param name="nAuthUID">An authenticated Mantis user to select the Mantis items on
        /// behalf of.</param>
		/// <param name="nProjID">Project to query on behalf of.</param>
		/// <param name="bOrderFlatAlpha">True to obtain the data in a flat, alphabetical listing,
        /// false to have it flat and ordered by weight.</param>
		/// <param name="nRowsRetrieved">Receives the total rows fetched on success,
        /// undefined otherwise.</param>
        /// <param name="tagCloud">Set to the unique tags on success and a non-NULL
        /// cloud on failure.</param>
		/// <returns>0 on success, or an error code as defined in MantisLib.  If
		/// this is an error code, the client must use Mantisdb.ErrorIDToResource to
		/// query for a display message.</returns>
		private static int GetOpenItemTags(MantisSqlConn conn, int nAuthUID, int nProjID, bool bOrderFlatAlpha, out int nRowsRetrieved, out Cloud tagCloud)
		{
            // The cloud is created first, so it is non-null even when conn is null or the call
            // returns an error.
            tagCloud = new Cloud();

            // Init the return value on the assumption that we cannot communicate
            // to the database.
            int retval = 1101;

            nRowsRetrieved = 0;

			if (conn != null)
			{
                // Create the sql command object for the stored proc.
                SqlCommand sqlc = conn.CreateSqlStoredProc(conn.GetDbResource("GetOpenItemTags"));

				// Add authenticated UID parameter.
				SqlParameter parm = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
				parm.Value = nAuthUID;
                sqlc.Parameters.Add(parm);

                // Add project filter parameter.
				parm = new SqlParameter(conn.GetDbResource("ProjectIDParam"), SqlDbType.Int);
				parm.Value = nProjID;
                sqlc.Parameters.Add(parm);

				// Add ordered flat alphabetical parameter.
				parm = new SqlParameter(conn.GetDbResource("OrderFlatAlphaParam"), SqlDbType.Bit);
				// A bool is passed straight as a Bit value.
				parm.Value = bOrderFlatAlpha;
                sqlc.Parameters.Add(parm);

				// Add output parameter for the row count.
				SqlParameter rowParm = new SqlParameter(conn.GetDbResource("RowsRetrievedParam"), SqlDbType.Int);
				rowParm.Direction = ParameterDirection.Output;
                sqlc.Parameters.Add(rowParm);

				// Add the return value parameter (needed because we are using a stored procedure).
				SqlParameter parmReturnValue = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
				parmReturnValue.Direction = ParameterDirection.ReturnValue;
				sqlc.Parameters.Add(parmReturnValue);

				SqlDataReader sqldReader = null;

                try
                {
					/* Kick off the query, letting the results contents stream into the reader. */
                    sqldReader = sqlc.ExecuteReader(CommandBehavior.SingleResult);

                    // Retrieve the materialized row set.
                    while (sqldReader.Read())
                    {
                        tagCloud.Add(new CloudItem(
                            (String)sqldReader.GetSqlString(0),
                            (int)sqldReader.GetInt32(1),
                            (float)sqldReader.GetDouble(2)));
                    }
                }
                catch (Exception)
                {
					throw;
                }
                finally
                {
                    if (sqldReader != null && !sqldReader.IsClosed)
                    {
                        sqldReader.Close();
                    }
                }

				// Retrieve the total rows output param.
				nRowsRetrieved = (int)rowParm.Value;

				// Retrieve the return value.
				int nErrval = (int)parmReturnValue.Value;

				// Return the appropriate user error.
				if (nErrval == (int)MantisLib.MantisErrors.ERR_NO_ERROR)
				{
					retval = (int)MantisLib.MantisErrors.ERR_NO_ERROR;
				}
			}

			return retval;
		}

		/// <summary>
		/// Gets all tags from open+visible items for the specified project.  This function does
        /// NOT filter on any item property other than open/closed and visible.  This overload
        /// doesn't return the row count.
		/// </summary>
        /// <param name="conn">Connection to the Mantis SQL database.</param>
        /// <param name="nAuthUID">An authenticated Mantis user to select the Mantis items on
        /// behalf of.</param>
		/// <param name="nProjID">Project to query on behalf of.</param>
		/// <param name="bOrderFlatAlpha">True to obtain the data in a flat, alphabetical listing,
        /// false to have it flat and ordered by weight.</param>
        /// <param name="tagCloud">Set to the unique tags on success and a non-NULL
        /// cloud on failure.</param>
		/// <returns>0 on success, or an error code as defined in MantisLib.  If
		/// this is an error code, the client must use Mantisdb.ErrorIDToResource to
		/// query for a display message.</returns>
		public static int GetOpenItemTags(MantisSqlConn conn, int nAuthUID, int nProjID, bool bOrderFlatAlpha, out Cloud tagCloud)
		{
			int nRowsRetrieved = 0;

			// This overload discards the row count and returns only the status and the cloud.
			return GetOpenItemTags(conn, nAuthUID, nProjID, bOrderFlatAlpha, out nRowsRetrieved, out tagCloud);
		}

		/// <summary>
		/// SQL item query with the paging/caching/tickets off.
		/// </summary>
        /// <param name="conn">Connection to the Mantis SQL database.</param>
		/// <param name="nAuthUID">An authenticated Mantis user to select the Mantis items on behalf of.</param>
		/// <param name="miqf">Query filter.</param>
		/// <param name="strXmlKeywords">Xml containing search keyword contents.  If empty, no keyword processing
		/// will occur.</param>
		/// <param name="strXmlAnyTags">Xml containing the AnyTags filter.  If empty, tags processing will occur
		/// but no AnyTags filtering will occur.</param>
        /// <param name="strXmlAllTags">Xml containing the AllTags filter.  If empty, tags processing will occur
		/// but no AllTags filtering will occur.</param>
		/// <param name="bRetrieveItemContents">True to retrieve item content.  Content is both expensive
		/// and not always needed.</param>
  		/// <param name="meiColl">Output collection which will contain the query
		/// results on success.</param>
         /// <param name="clouds">Contains the facet breakdown overview for the query result,
        /// for each queryable attribute.  Even if 0 rows or an error is returned from the
        /// stored proc, an empty cloud collection is returned.</param>
 		/// <returns>0 on success, or an error code as defined in MantisLib.  If
		/// this is an error code, the client must use Mantisdb.ErrorIDToResource to
		/// query for a display message.</returns>
        public static int QueryItems(MantisSqlConn conn, int nAuthUID, MantisLib.MantisItemQueryFilter miqf, string strXmlKeywords, string strXmlAnyTags, string strXmlAllTags, bool bRetrieveItemContents, out MantisLib.MantisItemExpandedColl meiColl, out MantisLib.CloudColl clouds)
		{
            int nRowsRetrieved = 0;
            string strQueryToken = null;

            // This overload never pages and sends an empty auth token, so the token and row count
            // it gets back are thrown away.
            return QueryItems(conn, nAuthUID, miqf, strXmlKeywords, strXmlAnyTags, strXmlAllTags, string.Empty, false, bRetrieveItemContents, out strQueryToken, out nRowsRetrieved, out meiColl, out clouds);
		}

		/// <summary>
		/// SQL item query with the paging/caching/tickets on.
		/// </summary>
        /// <param name="conn">Connection to the Mantis SQL database.</param>
		/// <param name="nAuthUID">An authenticated Mantis user to select the Mantis items on behalf of.</param>
		/// <param name="miqf">Query filter.</param>
		/// <param name="strXmlKeywords">Xml containing search keyword contents.  If empty, no keyword processing
		/// will occur.</param>
		/// <param name="strXmlAllTags">Xml containing the AllTags filter.  If empty, tags processing will occur
		/// but no AllTags filtering will occur.</param>
		/// <param name="strXmlAnyTags">Xml containing the AnyTags filter.  If empty, tags processing will occur
		/// but no AnyTags filtering will occur.</param>
		/// <param name="strAuthToken">A token to authenticate a direct-anonymous wap-phone user,
		/// when nAuthUID is not a valid authenticated user.  This parameter is ignored
		/// if it is blank or if there is no entry for nAuthUID and the token in the database.</param>
		/// <param name="strQueryToken">Output string containing the query token which is necessary for
		/// accessing the id set and query info in later queries.</param>
		/// <param name="nRowsRetrieved">Output count of rows retrieved by the query.</param>
		/// <returns>0 on success, or an error code as defined in MantisLib.  If
		/// this is an error code, the client must use Mantisdb.ErrorIDToResource to
		/// query for a display message.</returns>
		public static int QueryItems(MantisSqlConn conn, int nAuthUID, MantisLib.MantisItemQueryFilter miqf, string strXmlKeywords, string strXmlAnyTags, string strXmlAllTags, string strAuthToken, out string strQueryToken, out int nRowsRetrieved)
		{
			MantisLib.MantisItemExpandedColl meiColl = null;
            MantisLib.CloudColl clouds;

            // This overload always pages and never asks for contents. The caller pages through
            // results later using strQueryToken.
            return QueryItems(conn, nAuthUID, miqf, strXmlKeywords, strXmlAnyTags, strXmlAllTags, strAuthToken, true, false, out strQueryToken, out nRowsRetrieved, out meiColl, out clouds);
		}

		/// <summary>
		/// Runs the query needed to populate the Mantis user's My Recent View.
		/// </summary>
        /// <param name="conn">Connection to the Mantis SQL database.</param>
        /// <param name="nAuthUID">An authenticated Mantis user to select the Mantis items on behalf of.</param>
		/// <param name="nRowLimit">The limit of recent items to request.</param>
		/// <param name="cbDateArea">The date areas to query on which makes "recent" for this query.</param>
		/// <param name="arProjectIDs">The project IDs to filter by.</param>
		/// <param name="meiColl">The recent item collection on success, NULL otherwise.</param>
		/// <returns>0 on success, or an error code as defined in MantisLib.  If
		/// this is an error code, the client must use Mantisdb.ErrorIDToResource to
		/// query for a display message.</returns>
		public static int QueryMyRecentItems(MantisSqlConn conn, int nAuthUID, int nRowLimit, byte cbDateArea, int[] arProjectIDs, out MantisLib.MantisItemExpandedColl meiColl)
		{
            // Init the retval on the assumption that the database isn't accessible.
            int nRetval = 1101;

			meiColl = null;

			if (conn != null)
			{
                // Create the sql command object for the stored proc.
                SqlCommand sqlc = conn.CreateSqlStoredProc(conn.GetDbResource("QueryMyRecentItems"));

                SqlParameter parm = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
                parm.Value = nAuthUID;
                sqlc.Parameters.Add(parm);

				if (nRowLimit > 0)
				{
					parm = new SqlParameter(conn.GetDbResource("RowLimitParam"), SqlDbType.Int);
					parm.Value = nRowLimit;
					sqlc.Parameters.Add(parm);
				}

				parm = new SqlParameter(conn.GetDbResource("DateAreasParam"), SqlDbType.TinyInt);
				parm.Value = cbDateArea;
                sqlc.Parameters.Add(parm);

				if (arProjectIDs != null && arProjectIDs.Length > 0)
				{
					parm = new SqlParameter(conn.GetDbResource("ProjectIDListParam"), SqlDbType.VarChar, 8000);
					// Project IDs are sent as one comma-separated string of up to 8000 characters.
					parm.Value = ToCSV(arProjectIDs);
                    sqlc.Parameters.Add(parm);
				}

				// Add the return value parameter (needed because we are using a stored procedure).
				SqlParameter parmReturnValue = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
				parmReturnValue.Direction = ParameterDirection.ReturnValue;
                sqlc.Parameters.Add(parmReturnValue);

				SqlDataReader sqldReader = null;

                try
                {
                    // Kick off the query, letting the results contents stream into the reader.
                    sqldReader = sqlc.ExecuteReader(CommandBehavior.SingleResult);

                    // The collection is created only after the reader opens, so meiColl stays null
                    // if ExecuteReader throws.
                    meiColl = new MantisItemExpandedColl();
					RetrieveQueriedItems(conn.GetDbResource("NoneString"), ref sqldReader, ref meiColl);
                }
                catch (Exception)
                {
					throw;
                }
                finally
                {
                    if (sqldReader != null && !sqldReader.IsClosed)
                    {
                        sqldReader.Close();
                    }
                }

				// Retrieve the return value.
				int nErrval = (int)parmReturnValue.Value;

				// Return the appropriate user error.
				if (nErrval == (int)MantisLib.MantisErrors.ERR_NO_ERROR)
				{
					// Any nonzero return value leaves 1101, even though items may already have
					// been read into meiColl.
					nRetval = (int)MantisLib.MantisErrors.ERR_NO_ERROR;
				}
			}

			return nRetval;
		}

		/// <summary>
		/// Retrieve a key vs. frequency dictionary of all frequent significant and
		/// insignificant delimiters, along with insignificant wildcards and query string
		/// literal delimiters.
		/// </summary>
		/// <param name="conn">The database connection to query against,
		/// which should be connected.</param>
		/// <param name="hdKeywordDelimiters">Receives the delimiters and their frequencies.</param>
		/// <returns>0 on success, or an error code as defined in MantisLib.  If
		/// this is an error code, the client must use Mantisdb.ErrorIDToResource to
		/// query for a display message.</returns>
		public static int ListKeywordDelimiters(MantisSqlConn conn, ref HybridDictionary hdKeywordDelimiters)
		{
			int nRetval = 1101;

			// conn is used without a null check here, unlike the query methods.
			SqlCommand sqlc = conn.CreateSqlStoredProc(conn.GetDbResource("ListKeywordDelimiters"));
			SqlDataReader sqldReader = null;

			try
			{
				sqldReader = sqlc.ExecuteReader(CommandBehavior.SingleResult);

				while (sqldReader.Read())
				{
					// The key is only the first character of the returned string. When two rows
					// start with the same character, the later row's frequency replaces the
					// earlier one.
					hdKeywordDelimiters[sqldReader.GetString(0)[0]] = sqldReader.GetInt32(1);
				}

				// All delimiters returned.
				nRetval = (int)MantisLib.MantisErrors.ERR_NO_ERROR;
			}
			catch (Exception)
			{
			}
			finally
			{
				if (sqldReader != null && !sqldReader.IsClosed)
				{
					sqldReader.Close();
				}
			}

			// Delimiters are client-built in below.
			hdKeywordDelimiters[(object)'*'] = 1;
			hdKeywordDelimiters[(object)'?'] = 1;
			hdKeywordDelimiters[(object)'\\'] = 1;
			hdKeywordDelimiters[(object)'\''] = 1;
			hdKeywordDelimiters[(object)'"'] = 1;

			return nRetval;
		}
	}
}
