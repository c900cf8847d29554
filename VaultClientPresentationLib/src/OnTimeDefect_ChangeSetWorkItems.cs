/*
 * Builds an empty, typed table of defect work-item fields and then fills it from a raw data set by
 * copying only the columns whose names match. The constructor fixes the schema once; AddRows
 * appends to that same table on each call and never clears it, so rows from repeated calls
 * accumulate. GetDataTable returns that single table instance, so a caller holding it sees rows
 * added later. The table is named "Defects".
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
    public class OnTimeDefect_ChangeSetWorkItems : IChangeSetWorkItems
	{
		private DataTable _dTable = new DataTable("Defects");

		public OnTimeDefect_ChangeSetWorkItems()
		{
			// One DataColumn variable is reused, and each new instance is added before the next is
			// created.
			DataColumn col;

            #region Create Build View Columns

            // Column names must match the source column names exactly as AddRows looks them up,
            // because a name that differs is treated as absent and its data is dropped.
            col = new DataColumn("defectIdField", typeof(System.Int32));
            col.Caption = "Defect ID";
            _dTable.Columns.Add(col);

            col = new DataColumn("buildNumberField", typeof(System.String));
            col.Caption = "Build Number";
            _dTable.Columns.Add(col);

            col = new DataColumn("dateFoundField", typeof(System.DateTime));
            col.Caption = "Date Found";
            _dTable.Columns.Add(col);

            col = new DataColumn("dateFixedField", typeof(System.DateTime));
            col.Caption = "Date Fixed";
            _dTable.Columns.Add(col);

            col = new DataColumn("buildNumberOfFixField", typeof(System.String));
            col.Caption = "Build Number Of Fix Field";
            _dTable.Columns.Add(col);

            col = new DataColumn("severityTypeIdField", typeof(System.Int32));
            col.Caption = "Serverity Type Id";
            _dTable.Columns.Add(col);

            col = new DataColumn("replicationProceduresField", typeof(System.String));
            col.Caption = "Replication Procedures";
            _dTable.Columns.Add(col);

            col = new DataColumn("resolutionField", typeof(System.String));
            col.Caption = "Resolution";
            _dTable.Columns.Add(col);

            col = new DataColumn("creatorIdField", typeof(System.Int32));
            col.Caption = "Creator Id";
            _dTable.Columns.Add(col);

            // Columns given no Caption show their ColumnName as the caption, as DataColumn does by
            // default.
            col = new DataColumn("hasAttachmentsField", typeof(System.Boolean));
            _dTable.Columns.Add(col);

            col = new DataColumn("hasNotificationsField", typeof(System.Boolean));
            col.Caption = "Notifications";
            _dTable.Columns.Add(col);

            col = new DataColumn("hasRelatedItemsField", typeof(System.Boolean));
            _dTable.Columns.Add(col);

            col = new DataColumn("hasSCMFilesField", typeof(System.Boolean));
            _dTable.Columns.Add(col);

            col = new DataColumn("hasEmailsField", typeof(System.Boolean));
            _dTable.Columns.Add(col);

            col = new DataColumn("hasWorkLogField", typeof(System.Boolean));
            _dTable.Columns.Add(col);

            col = new DataColumn("hasAlertsField", typeof(System.Boolean));
            _dTable.Columns.Add(col);

            col = new DataColumn("nameField", typeof(System.String));
            col.Caption = "Name";
            _dTable.Columns.Add(col);

            col = new DataColumn("projectIdField", typeof(System.Int32));
            col.Caption = "Project Id";
            _dTable.Columns.Add(col);

            col = new DataColumn("lastUpdatedByIdField", typeof(System.Int32));
            col.Caption = "Last Updated By Id";
            _dTable.Columns.Add(col);

            col = new DataColumn("archivedField", typeof(System.Boolean));
            _dTable.Columns.Add(col);

            col = new DataColumn("workflowStepIdField", typeof(System.Int32));
            col.Caption = "Workflow Step Id";
            _dTable.Columns.Add(col);

            col = new DataColumn("reportedByIdField", typeof(System.Int32));
            col.Caption = "Reported By Id";
            _dTable.Columns.Add(col);

            col = new DataColumn("assignedToIdField", typeof(System.Int32));
            col.Caption = "Assigned To Id";
            _dTable.Columns.Add(col);

            col = new DataColumn("createdByIdField", typeof(System.Int32));
            col.Caption = "Created By Id";
            _dTable.Columns.Add(col);

            col = new DataColumn("reportedByCustomerContactIdField", typeof(System.Int32));
            col.Caption = "Reported By Customer Contact Id";
            _dTable.Columns.Add(col);

            // Durations are stored as Single, so a source value must convert to float when copied
            // in AddRows.
            col = new DataColumn("estimatedDurationField", typeof(System.Single));
            col.Caption = "Estimated Duration";
            _dTable.Columns.Add(col);

            col = new DataColumn("durationUnitTypeIdField", typeof(System.Int32));
            col.Caption = "Duration Unit Type Id";
            _dTable.Columns.Add(col);

            col = new DataColumn("remainingDurationField", typeof(System.Single));
            col.Caption = "Remaining Duration";
            _dTable.Columns.Add(col);

            col = new DataColumn("remainingUnitTypeIdField", typeof(System.Int32));
            col.Caption = "Remaining Unit Type Id";
            _dTable.Columns.Add(col);

            col = new DataColumn("actualDurationField", typeof(System.Single));
            _dTable.Columns.Add(col);

            col = new DataColumn("actualUnitTypeIdField", typeof(System.Int32));
            col.Caption = "Actual Unit Type Id";
            _dTable.Columns.Add(col);

            col = new DataColumn("publiclyViewableField", typeof(System.Boolean));
            col.Caption = "Publicly Viewable";
            _dTable.Columns.Add(col);
            
            col = new DataColumn("dueDateField", typeof(System.DateTime));
            col.Caption = "Due Date";
            _dTable.Columns.Add(col);

            col = new DataColumn("priorityTypeIdField", typeof(System.Int32));
            col.Caption = "Priority Type Id";
            _dTable.Columns.Add(col);

            col = new DataColumn("releaseIdField", typeof(System.Int32));
            col.Caption = "Release Id";
            _dTable.Columns.Add(col);

            col = new DataColumn("statusTypeIdField", typeof(System.Int32));
            col.Caption = "Status Type Id";
            _dTable.Columns.Add(col);

            // Percent complete is a Byte, so it holds 0 to 255; a copied value outside that range
            // cannot be stored in this column.
            col = new DataColumn("percentCompleteField", typeof(System.Byte));
            col.Caption = "Percent Complete";
            _dTable.Columns.Add(col);
            
            col = new DataColumn("createdDateTimeField", typeof(System.DateTime));
            col.Caption = "Created Date Time";
            _dTable.Columns.Add(col);

            col = new DataColumn("lastUpdatedDateTimeField", typeof(System.DateTime));
            col.Caption = "Last Updated Date Time";
            _dTable.Columns.Add(col);

            col = new DataColumn("descriptionField", typeof(System.String));
            col.Caption = "Description";
            _dTable.Columns.Add(col);

            col = new DataColumn("notesField", typeof(System.String));
            col.Caption = "Notes";
            _dTable.Columns.Add(col);

            col = new DataColumn("voteCountField", typeof(System.Int32));
            col.Caption = "Vote Count";
            _dTable.Columns.Add(col);

            // Vote average uses Decimal, while vote counts and the user's vote use Int32.
            col = new DataColumn("voteAverageField", typeof(System.Decimal));
            col.Caption = "Vote Average";
            _dTable.Columns.Add(col);

            col = new DataColumn("userVoteField", typeof(System.Int32));
            col.Caption = "User Vote";
            _dTable.Columns.Add(col);

            col = new DataColumn("itemIdField", typeof(System.Int32));
            col.Caption = "Item Id";
            _dTable.Columns.Add(col);
            #endregion
		}
		
		/// <summary>
		/// Returns the live table rather than a copy, so changes by the caller and later AddRows
		/// calls affect the same object.
		/// </summary>
		public DataTable GetDataTable()
		{
			return _dTable;
		}

        /// <summary>
        /// This function takes in the raw Vault Defect List and creates a view of it...
        /// </summary>
        public void AddRows(DataSet ds)
        {
            // A data set with no tables adds nothing, and only the first table is read even when
            // there are more.
            if (ds.Tables.Count > 0)
            {
                // Holds the names present in both the source table and this schema, worked out
                // once so the per-row loop does no schema lookups.
                ArrayList myarray = new ArrayList();

                foreach (DataColumn Col in ds.Tables[0].Columns)
                {
                    try
                    {
                        // The DataColumnCollection string indexer returns null for an unknown
                        // name, so this check filters out source columns the schema lacks. Any
                        // exception during the lookup is swallowed, and the column is just left
                        // out.
                        if (_dTable.Columns[Col.ColumnName] != null)
                        {
                            myarray.Add(Col.ColumnName);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Loop through all of the DataRows and add them...
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // A schema column with no match in the source keeps its default value, which
                    // is DBNull unless a default was set. For example, if the source has only
                    // defectIdField and nameField, every other field in the new row stays DBNull.
                    DataRow NewDataRow = _dTable.NewRow();

                    foreach (string ColVal in myarray)
                    {
                        // The value is written by name into the column that has the same name. The
                        // column's type governs the conversion, and a value that cannot be
                        // converted throws here without being caught.
                        NewDataRow[ColVal] = row[ColVal];
                    }

                    // Appends to any rows already present; nothing checks for duplicates, so
                    // passing the same data set twice adds each row twice.
                    _dTable.Rows.Add(NewDataRow);
                }
            }
        }
	}
}
