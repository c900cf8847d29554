/*
 * Static helpers that run Mantis stored procedures through a MantisSqlConn, map result rows onto
 * MantisLib item and attachment objects, and build SqlParameters. The attachment methods follow
 * one pattern: resolve the procedure and parameter names with conn.GetDbResource, add an Int
 * ReturnValue parameter, read a single row, close the reader in a finally block, and only then
 * turn the procedure's return code into a ResultCode int. The reader must be closed before that
 * step, because ADO.NET fills output and return-value parameters only once the reader is closed.
 * The two Retrieve methods depend on fixed column ordinals, so they must be kept in step with the
 * queries that feed them.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Web;
using System.Xml.XPath;
using System.Text;
using System.IO;

using MantisLib;
using VaultLib;
using VaultPluginLib;

namespace MantisSQLService {
    public sealed partial class MantisSQLService {
        /// <summary>
        /// The private constructor blocks instances; every member shown here is static.
        /// </summary>
        private MantisSQLService() { }

        /// <summary>
        /// Appends each value followed by a comma, then removes the last comma. For {3, 7, 12} the
        /// builder holds "3,7,12," and the method returns "3,7,12". An empty array returns an empty
        /// string, and a null array throws on Length.
        /// </summary>
        public static string ToCSV(int[] nAr) {
            StringBuilder sb = new StringBuilder();
            
            for(int i=0;i<nAr.Length;i++) {
                sb.Append(nAr[i].ToString() + ",");
            }
            // Without this guard an empty array would call Remove(-1, 1), which throws.
            if(sb.Length > 0) {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Works like the int overload, with no quoting or escaping. A null element still adds its
        /// comma, so {"a", null, "b"} gives "a,,b", and an element that contains a comma cannot be
        /// told apart from two elements when the text is split later.
        /// </summary>
        public static string ToCSV(string[] strAr) {
            StringBuilder sb = new StringBuilder();

            for(int i=0;i<strAr.Length;i++) {
                sb.Append(strAr[i] + ",");
            }
            if(sb.Length > 0) {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }

        #region Mantis Item

        /// <summary>
        /// Reads every remaining row of the caller's open reader into a new MantisItemExpanded and
        /// appends it to meiColl. The caller creates the collection and closes the reader. Columns
        /// are read by ordinal 0 to 41, so the query's select list must keep exactly this order.
        /// strNone is the text used for a name when its id column is 0.
        /// </summary>
        private static void RetrieveQueriedItems(string strNone, ref SqlDataReader dr, ref MantisItemExpandedColl meiColl) {
            MantisItemExpanded meItem = null;
            while (dr.Read()) {
                meItem = new MantisItemExpanded();
                meItem.ID = dr.GetInt32(0);
                meItem.TypeID = dr.GetInt32(1);
                meItem.Type = dr.GetString(2);
                meItem.Description = dr.GetString(3);
                meItem.ItemAccessType = (AccessType)dr.GetInt32(4);
                meItem.StatusID = dr.GetInt32(5);
                meItem.Status = dr.GetString(6);
                meItem.AssigneeID = dr.GetInt32(7);
                // When the id is 0 the name column is not read and strNone is used instead, so a
                // NULL name that goes with id 0 never reaches GetString, which throws on DBNull.
                // Category and milestone follow the same rule.
                meItem.Assignee = (meItem.AssigneeID != 0) ? dr.GetString(8) : strNone;
                meItem.ResolverID = dr.GetInt32(9);
                meItem.Resolver = (meItem.ResolverID != 0) ? dr.GetString(10) : strNone;
                meItem.ProjectID = dr.GetInt32(11);
                meItem.Project = dr.GetString(12);
                meItem.CategoryID = dr.GetInt32(13);
                meItem.Category = (meItem.CategoryID != 0) ? dr.GetString(14) : strNone;
                meItem.MilestoneID = dr.GetInt32(15);
                meItem.Milestone = (meItem.MilestoneID != 0) ? dr.GetString(16) : strNone;
                meItem.PriorityID = dr.GetInt32(17);
                meItem.Priority = dr.GetString(18);
                meItem.PlatformID = dr.GetInt32(19);
                meItem.Platform = dr.GetString(20);
                meItem.TimeEstimateValue = dr.GetInt32(21);
                meItem.TimeEstimateUnitID = dr.GetInt32(22);
                meItem.TimeEstimateUnitLabel = dr.GetString(23);
                meItem.TimeEstimateTotalMinutes = dr.GetInt32(24);
                meItem.ReporterID = dr.GetInt32(25);
                meItem.Reporter = dr.GetString(26);
                // SqlDataReader returns DateTime values with Kind Unspecified, and ToLocalTime
                // treats those as UTC. Stored times are therefore taken to be UTC and shown in the
                // server's local zone. All the other date columns are converted the same way.
                meItem.Created = dr.GetDateTime(27).ToLocalTime();
                meItem.LastModifiedUID = dr.GetInt32(28);
                // Unlike the assignee name, this user name is left at its default (not strNone)
                // when the id is 0. The date in column 30 is null-checked on its own, apart from
                // the id.
                if( meItem.LastModifiedUID != 0 ) {
                    meItem.LastModifiedUser = dr.GetString(29);
                }
                if( !dr.IsDBNull(30) ) {
                    meItem.LastModified = dr.GetDateTime(30).ToLocalTime();
                }
                meItem.LastCommentedUID = dr.GetInt32(31);
                if( meItem.LastCommentedUID != 0 ) {
                    meItem.LastCommentedUser = dr.GetString(32);
                }
                if( !dr.IsDBNull(33) ) {
                    meItem.LastCommented = dr.GetDateTime(33).ToLocalTime();
                }
                meItem.Details = dr.GetString(34);
                if( !dr.IsDBNull(35) ) {
                    meItem.Version = dr.GetString(35);
                }
                // Column 36 holds an integer flag, which BitAndIntConverter.ConvertToBool turns
                // into the Html setting.
                meItem.Html = BitAndIntConverter.ConvertToBool(dr.GetInt32(36));
                if( !dr.IsDBNull(37) ) {
                    meItem.Custom1 = dr.GetString(37);
                }
                if( !dr.IsDBNull(38) ) {
                    meItem.Custom2 = dr.GetString(38);
                }
                if( !dr.IsDBNull(39) ) {
                    meItem.DueDate = dr.GetDateTime(39).ToLocalTime();
                }
                if( !dr.IsDBNull(40) ) {
                    meItem.MilestoneDate = dr.GetDateTime(40).ToLocalTime();
                }
                if( !dr.IsDBNull(41) ) {
                    meItem.Tags = dr.GetString(41);
                }

                meiColl.Add(meItem);
            }
        }
        /// <summary>
        /// Creates a new collection and fills it from every remaining row. The column layout
        /// differs from RetrieveQueriedItems: column 1 is MsgID, the optional columns sit at 34 to
        /// 39, and Description, Html and Details come last at 40 to 42. The name columns 8, 10, 14
        /// and 16 are read with no id check here, so this query must return non-null text in them.
        /// </summary>
        private static void RetrieveMantisFullItemDetails(ref SqlDataReader dr, out MantisItemFullDetailColl mifdColl) {
            mifdColl = new MantisItemFullDetailColl();

            while (dr.Read()) {
                MantisItemFullDetail mifd = new MantisItemFullDetail();
                mifd.ID = dr.GetInt32(0);
                mifd.MsgID = dr.GetInt32(1);
                mifd.TypeID = dr.GetInt32(2);
                mifd.Type = dr.GetString(3);
                mifd.ItemAccessType = (AccessType)dr.GetInt32(4);
                mifd.StatusID = dr.GetInt32(5);
                mifd.Status = dr.GetString(6);
                mifd.AssigneeID = dr.GetInt32(7);
                mifd.Assignee = dr.GetString(8);
                mifd.ResolverID = dr.GetInt32(9);
                mifd.Resolver = dr.GetString(10);
                mifd.ProjectID = dr.GetInt32(11);
                mifd.Project = dr.GetString(12);
                mifd.CategoryID = dr.GetInt32(13);
                mifd.Category = dr.GetString(14);
                mifd.MilestoneID = dr.GetInt32(15);
                mifd.Milestone = dr.GetString(16);
                mifd.PriorityID = dr.GetInt32(17);
                mifd.Priority = dr.GetString(18);
                mifd.PlatformID = dr.GetInt32(19);
                mifd.Platform = dr.GetString(20);
                mifd.TimeEstimateValue = dr.GetInt32(21);
                mifd.TimeEstimateUnitID = dr.GetInt32(22);
                mifd.TimeEstimateUnitLabel = dr.GetString(23);
                mifd.TimeEstimateTotalMinutes = dr.GetInt32(24);
                mifd.ReporterID = dr.GetInt32(25);
                mifd.Reporter = dr.GetString(26);

                mifd.Created = dr.GetDateTime(27).ToLocalTime();
                mifd.LastModifiedUID = dr.GetInt32(28);
                // The modified user and date are read together only when the id is non-zero, and
                // the date is not null-checked. Whenever the id is set, the query must supply a
                // date too. The commented pair below follows the same rule.
                if (mifd.LastModifiedUID != 0) {
                    mifd.LastModifiedUser = dr.GetString(29);
                    mifd.LastModified = dr.GetDateTime(30).ToLocalTime();
                }
                mifd.LastCommentedUID = dr.GetInt32(31);
                if (mifd.LastCommentedUID != 0) {
                    mifd.LastCommentedUser = dr.GetString(32);
                    mifd.LastCommented = dr.GetDateTime(33).ToLocalTime();
                }
                if (!dr.IsDBNull(34)) {
                    mifd.Version = dr.GetString(34);
                }
                if (!dr.IsDBNull(35)) {
                    mifd.Custom1 = dr.GetString(35);
                }
                if (!dr.IsDBNull(36)) {
                    mifd.Custom2 = dr.GetString(36);
                }
                if (!dr.IsDBNull(37)) {
                    mifd.DueDate = dr.GetDateTime(37).ToLocalTime();
                }
                if (!dr.IsDBNull(38)) {
                    mifd.MilestoneDate = dr.GetDateTime(38).ToLocalTime();
                }
                if (!dr.IsDBNull(39)) {
                    mifd.Tags = dr.GetString(39);
                }

                mifd.Description = dr.GetString(40);
                mifd.Html = BitAndIntConverter.ConvertToBool(dr.GetInt32(41));
                mifd.Details = dr.GetString(42);

                mifdColl.Add(mifd);
            }
        }
        #endregion

        #region Attachment

        /// <summary>
        /// Stores an attachment in two phases. First the AddAttachment procedure creates the record
        /// and returns the new id and a 16-byte file pointer as output parameters, plus one row
        /// used to build aianParam. If the return code is success, the stream is then written in
        /// chunks of nBufferSize bytes by repeated UpdateAttachmentFileData commands. The method
        /// returns a ResultCode int. aianParam stays null unless the procedure returned a row.
        /// </summary>
        public static int AddAttachment(MantisSqlConn conn,
        int nAuthUID,
        int nBufferSize, MantisItemAttachmentFullDetail att,
        out AddItemAttachmentNotifyParam aianParam) {
            int nRetVal = (int)(MantisLib.ResultCode.DB_CALL_FAILED);
            aianParam = null;
            // A null or zero-length stream returns INVALID_ATTACHMENT_FILE without touching the
            // database. The stream must support Length for this check to run.
            if (att.AttStream != null && att.AttStream.Length > 0) {
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("AddAttachment"));
                SqlParameter paramAuthUID = new SqlParameter(conn.GetDbResource("AuthUIDParam"), System.Data.SqlDbType.Int);
                paramAuthUID.Value = nAuthUID;
                cmd.Parameters.Add(paramAuthUID);

                SqlParameter paramMsgID = new SqlParameter(conn.GetDbResource("MsgIDParam"), System.Data.SqlDbType.Int);
                paramMsgID.Value = att.MsgID;
                cmd.Parameters.Add(paramMsgID);
                SqlParameter paramFileName = new SqlParameter(conn.GetDbResource("FileNameParam"), System.Data.SqlDbType.NVarChar, 256);
                paramFileName.Value = att.FileName;
                cmd.Parameters.Add(paramFileName); 

                SqlParameter paramFileCRC = new SqlParameter(conn.GetDbResource("FileCRCParam"), System.Data.SqlDbType.Int);
                paramFileCRC.Value = att.FileCRC;
                cmd.Parameters.Add(paramFileCRC); 

                SqlParameter paramFileLength = new SqlParameter(conn.GetDbResource("FileLengthParam"), System.Data.SqlDbType.BigInt);
                paramFileLength.Value = att.FileLength;
                cmd.Parameters.Add(paramFileLength);

                SqlParameter paramDescription;
                // When the description is empty, its parameter is left off the command altogether
                // instead of being sent as an empty string. Content type is handled the same way.
                if (att.Description != null && att.Description.Length > 0) {
                    paramDescription = new SqlParameter(conn.GetDbResource("DescriptionParam"), System.Data.SqlDbType.NVarChar, 512);
                    paramDescription.Value = att.Description;
                    cmd.Parameters.Add(paramDescription);
                }

                SqlParameter paramContentType;
                if (att.ContentType != null && att.ContentType.Length > 0) {
                    paramContentType = new SqlParameter(conn.GetDbResource("ContentTypeParam"), System.Data.SqlDbType.NVarChar, 128);
                    paramContentType.Value = att.ContentType;
                    cmd.Parameters.Add(paramContentType);
                }

                SqlParameter paramAttID = new SqlParameter(conn.GetDbResource("AttIDParam"), System.Data.SqlDbType.Int);
                paramAttID.Direction = System.Data.ParameterDirection.Output;
                cmd.Parameters.Add(paramAttID);

                // The 16-byte value that comes back here is handed unchanged to every chunk write
                // in the second phase.
                SqlParameter paramFilePtr = new SqlParameter(conn.GetDbResource("FilePtrParam"), System.Data.SqlDbType.VarBinary, 16);
                paramFilePtr.Direction = System.Data.ParameterDirection.Output;
                cmd.Parameters.Add(paramFilePtr);

                SqlParameter paramErrval = new SqlParameter(conn.GetDbResource("ErrvalParam"), System.Data.SqlDbType.Int);
                paramErrval.Direction = System.Data.ParameterDirection.ReturnValue;
                cmd.Parameters.Add(paramErrval);

                try {
                    SqlDataReader dr = null;
                    try {
                        // Only the first row is used. Columns 0 to 10 feed the notification
                        // parameters in order, and null is passed for the third and fourth
                        // arguments.
                        dr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
                        if (dr.Read()) {
                            aianParam = new AddItemAttachmentNotifyParam(nAuthUID, dr.GetString(0), null, null,
                                            dr.GetInt32(1), dr.GetString(2), dr.GetInt32(3), dr.GetString(4), dr.GetString(5),
                                            dr.GetInt32(6), dr.GetString(7), dr.GetString(8), (AccessType)dr.GetInt32(9), dr.GetInt32(10));
                        }
                    } catch (Exception) {
                        // The finally block closes the reader before the rethrow reaches the outer
                        // catch, which reports the error as ADD_ATTACHMENT_FILE_DATA_FAILED.
                        throw;
                    } finally {
                        if (dr != null && !dr.IsClosed) {
                            dr.Close();
                        }
                    }
                    // 51009 maps to USER_AUTHORITY_INSUFFICIENT, 51403 to ITEM_DOES_NOT_EXIST, and
                    // any other non-success code to ADD_ATTACHMENT_RECORD_FAILED. If no return
                    // value was set, the cast throws and the outer catch handles it.
                    switch ((int)paramErrval.Value) {
                        case (int)ResultCode.SUCCESS:
                            nRetVal = (int)ResultCode.SUCCESS;
                            break;
                        case 51009:
                            nRetVal = (int)ResultCode.USER_AUTHORITY_INSUFFICIENT;
                            break;
                        case 51403:
                            nRetVal = (int)ResultCode.ITEM_DOES_NOT_EXIST;
                            break;
                        default:
                            nRetVal = (int)ResultCode.ADD_ATTACHMENT_RECORD_FAILED;
                            break;
                    }
                    if (nRetVal == (int)MantisLib.ResultCode.SUCCESS) {
                        // The new id is written back into the caller's att, and this happens only
                        // on success.
                        att.AttID = (int)paramAttID.Value;

                        // Clearing the first command's parameters detaches paramFilePtr, because a
                        // SqlParameter can belong to only one collection and adding it to a second
                        // one throws. Its direction is then switched to Input so that the value
                        // phase one returned is sent back as is.
                        cmd.Parameters.Clear();
                        SqlCommand cmdUpdateAtt = conn.CreateSqlCommand(conn.GetDbResource("UpdateAttachmentFileData"));
                        paramFilePtr.Direction = System.Data.ParameterDirection.Input;
                        cmdUpdateAtt.Parameters.Add(paramFilePtr);

                        SqlParameter paramOffset = new SqlParameter(conn.GetDbResource("OffsetParam"), System.Data.SqlDbType.Int);
                        paramOffset.Direction = System.Data.ParameterDirection.Input;
                        cmdUpdateAtt.Parameters.Add(paramOffset);

                        // The buffer parameter has a fixed size of nBufferSize, and each write
                        // sends the current chunk with its starting offset.
                        SqlParameter paramBuffer = new SqlParameter(conn.GetDbResource("BufferParam"), System.Data.SqlDbType.Binary, nBufferSize);
                        paramBuffer.Direction = System.Data.ParameterDirection.Input;
                        cmdUpdateAtt.Parameters.Add(paramBuffer);

                        BinaryReader br = new BinaryReader(att.AttStream);
                        int nOffset = 0;
                        byte[] buf;
                        // Reading starts at the stream's current position. With nBufferSize 8000
                        // and 20000 bytes left, the writes go at offsets 0, 8000 and 16000 with
                        // lengths 8000, 8000 and 4000. The next ReadBytes returns an empty array,
                        // which ends the loop.
                        paramBuffer.Value = buf = br.ReadBytes(nBufferSize);
                        int nLen = buf.Length;
                        while (nLen > 0) {
                            paramOffset.Value = nOffset;
                            cmdUpdateAtt.ExecuteNonQuery();
                            nOffset += nLen;
                            paramBuffer.Value = buf = br.ReadBytes(nBufferSize);
                            nLen = buf.Length;
                        }
                    }
                } catch(Exception) {
                    // Any failure in either phase ends up here. If a chunk write fails after the
                    // record was created, att.AttID is already set and the earlier chunks are
                    // already stored.
                    nRetVal = (int)ResultCode.ADD_ATTACHMENT_FILE_DATA_FAILED;
                }
            } else {
                nRetVal = (int)ResultCode.INVALID_ATTACHMENT_FILE;
            }


            return (nRetVal);
        }

        /// <summary>
        /// Runs the DeleteAttachment procedure and copies one row of details about the owning item
        /// into the out parameters. They stay 0 or empty when no row comes back. Reader errors are
        /// rethrown only when bThrowOnException is true; otherwise the switch below decides the
        /// result.
        /// </summary>
        public static int DeleteAttachment(MantisSqlConn conn, bool bThrowOnException,
            int nAuthUID,
            int nMsgID,
            int nAttID,
            out string strAuthLogin,
            out int nItemID,
            out int nAccessType,
            out int nProjectID,
            out int nAssigneeID,
            out string strAssignee,
            out int nResolverID) {

            int nRetVal = (int)(MantisLib.ResultCode.DB_CALL_FAILED);
            nItemID = 0;
            nAccessType = 0;
            nProjectID = 0;
            nAssigneeID = 0;
            nResolverID = 0;
            strAssignee = String.Empty;
            strAuthLogin = string.Empty;

            SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteAttachment"));
            SqlParameter paramAuthUID = new SqlParameter(conn.GetDbResource("AuthUIDParam"), System.Data.SqlDbType.Int);
            paramAuthUID.Value = nAuthUID;
            cmd.Parameters.Add(paramAuthUID);

            SqlParameter paramMsgID = new SqlParameter(conn.GetDbResource("MsgIDParam"), System.Data.SqlDbType.Int);
            paramMsgID.Value = nMsgID;
            cmd.Parameters.Add(paramMsgID);

            SqlParameter paramAttID = new SqlParameter(conn.GetDbResource("AttIDParam"), System.Data.SqlDbType.Int);
        paramAttID.Value = nAttID;
        cmd.Parameters.Add(paramAttID);

            SqlParameter paramErrval = new SqlParameter(conn.GetDbResource("ErrvalParam"), System.Data.SqlDbType.Int);
            paramErrval.Direction = System.Data.ParameterDirection.ReturnValue;
            cmd.Parameters.Add(paramErrval);

            SqlDataReader dr = null;
            try {
                dr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
                if (dr.Read()) {
                    strAuthLogin = dr.GetString(0);
                    nItemID = dr.GetInt32(1);
                    nAccessType = dr.GetInt32(2);
                    nProjectID = dr.GetInt32(3);
                    nAssigneeID = dr.GetInt32(4);
                    strAssignee = dr.GetString(5);
                    nResolverID = dr.GetInt32(6);
                }
            } catch(Exception) {
                nRetVal = (int)ResultCode.DELETE_ATTACHMENT_FAILED;
                if (bThrowOnException) {
                    throw;
                }
            } finally {
                if (dr != null && !dr.IsClosed) {
                    dr.Close();
                }
            }
            // The is-int test covers a return value that was never set, for example after a
            // swallowed exception, and maps it to DELETE_ATTACHMENT_FAILED instead of throwing on
            // the cast. The other codes map as in AddAttachment.
            switch ((paramErrval.Value is int) ? (int)paramErrval.Value : (int)ResultCode.DELETE_ATTACHMENT_FAILED) {
                case (int)ResultCode.SUCCESS:
                    nRetVal = (int)ResultCode.SUCCESS;
                    break;
                case 51403:
                    nRetVal = (int)ResultCode.ITEM_DOES_NOT_EXIST;
                    break;
                case 51009:
                    nRetVal = (int)ResultCode.USER_AUTHORITY_INSUFFICIENT;
                    break;
                default:
                    nRetVal = (int)ResultCode.DELETE_ATTACHMENT_FAILED;
                    break;
            }

            return (nRetVal);
        }

        /// <summary>
        /// Fetches attachment metadata without the file data. MsgID and AttID are copied from the
        /// arguments; the other fields come from the single row.
        /// </summary>
        public static int ListAttachmentInfo(MantisSqlConn conn,
            int nAuthUID,
            int nMsgID,
            int nAttID,
            out MantisItemAttachmentFullDetail att) {
            int nRetVal = (int)(MantisLib.ResultCode.DB_CALL_FAILED);
            att = null;

            SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ListAttachmentInfo"));
            SqlParameter paramAuthUID = new SqlParameter(conn.GetDbResource("AuthUIDParam"), System.Data.SqlDbType.Int);
            paramAuthUID.Value = nAuthUID;
            cmd.Parameters.Add(paramAuthUID);

            SqlParameter paramMsgID = new SqlParameter(conn.GetDbResource("MsgIDParam"), System.Data.SqlDbType.Int);
            paramMsgID.Value = nMsgID;
            cmd.Parameters.Add(paramMsgID);

            SqlParameter paramAttID = new SqlParameter(conn.GetDbResource("AttIDParam"), System.Data.SqlDbType.Int);
            paramAttID.Value = nAttID;
            cmd.Parameters.Add(paramAttID);

            SqlParameter paramErrval = new SqlParameter(conn.GetDbResource("ErrvalParam"), System.Data.SqlDbType.Int);
            paramErrval.Direction = System.Data.ParameterDirection.ReturnValue;
            cmd.Parameters.Add(paramErrval);

            SqlDataReader dr = null;
            try {
                dr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
                if (dr.Read()) {
                    att = new MantisItemAttachmentFullDetail();
                    att.MsgID = nMsgID;
                    att.AttID = nAttID;
                    att.FileName = dr.GetString(0);
                    att.FileCRC = dr.GetInt32(1);
                    att.FileLength = dr.GetInt64(2);
                    // The reader's indexer returns DBNull.Value for a NULL column. Description and
                    // content type stay at their defaults in that case.
                    if (dr[3] != System.DBNull.Value) {
                        att.Description = dr.GetString(3);
                    }
                    if (dr[4] != System.DBNull.Value) {
                        att.ContentType = dr.GetString(4);
                    }
                }
            } catch {
                // Errors go to the caller, with the reader closed first by the finally block.
                throw;
            } finally {
                if (dr != null && !dr.IsClosed) {
                    dr.Close();
                }
            }
            switch ((int)paramErrval.Value) {
                case (int)ResultCode.SUCCESS:
                    // A success code with no row means the item exists but the attachment does
                    // not, so att stays null and ATTACHMENT_DOES_NOT_EXIST is returned.
                    nRetVal = (att != null) ? (int)ResultCode.SUCCESS : (int)ResultCode.ATTACHMENT_DOES_NOT_EXIST;
                    break;
                case 51403:
                    nRetVal = (int)ResultCode.ITEM_DOES_NOT_EXIST;
                    break;
                case 51009:
                    nRetVal = (int)ResultCode.USER_AUTHORITY_INSUFFICIENT;
                    break;
                default:
                    nRetVal = (int)ResultCode.LIST_ATTACHMENT_INFO_FAILED;
                    break;
            }
            return (nRetVal);
        }

        /// <summary>
        /// Copies the attachment's bytes from column 0 into the caller's stream, starting at the
        /// stream's current position. SequentialAccess lets the large value be read in pieces
        /// instead of being loaded into memory whole. The stream reference itself is never
        /// replaced. Bytes already written stay in s if the copy fails partway through.
        /// </summary>
        public static int GetAttachment(MantisSqlConn conn,
            int nAuthUID,
            int nMsgID,
            int nAttID,
            int nDBBufSize,
            ref Stream s) {
            int nRetVal = (int)(MantisLib.ResultCode.DB_CALL_FAILED);
            long cbBytes = 0;
            long cbSumBytes = 0;

            SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetAttachment"));
            SqlParameter paramAuthUID = new SqlParameter(conn.GetDbResource("AuthUIDParam"), System.Data.SqlDbType.Int);
            paramAuthUID.Value = nAuthUID;
            cmd.Parameters.Add(paramAuthUID);

            SqlParameter paramMsgID = new SqlParameter(conn.GetDbResource("MsgIDParam"), System.Data.SqlDbType.Int);
            paramMsgID.Value = nMsgID;
            cmd.Parameters.Add(paramMsgID);

            SqlParameter paramAttID = new SqlParameter(conn.GetDbResource("AttIDParam"), System.Data.SqlDbType.Int);
            paramAttID.Value = nAttID;
            cmd.Parameters.Add(paramAttID);

            SqlParameter paramErrval = new SqlParameter(conn.GetDbResource("ErrvalParam"), System.Data.SqlDbType.Int);
            paramErrval.Direction = System.Data.ParameterDirection.ReturnValue;
            cmd.Parameters.Add(paramErrval);

            SqlDataReader dr = null;
            try {
                dr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow | CommandBehavior.SequentialAccess);
                if (dr.Read()) {
                    byte[] buf = new byte[nDBBufSize];
                    // Under SequentialAccess the data offset may only move forward, so the running
                    // total cbSumBytes is passed to continue where the last read ended. With
                    // nDBBufSize 8000 and a 20000-byte file, the reads return 8000, 8000, 4000 and
                    // then 0.
                    cbBytes = dr.GetBytes(0, cbSumBytes, buf, 0, nDBBufSize);
                    while (cbBytes > 0) {
                        // cbBytes never exceeds nDBBufSize, so the int cast keeps its value.
                        s.Write(buf, 0, (int)cbBytes);
                        cbSumBytes += cbBytes;
                        cbBytes = dr.GetBytes(0, cbSumBytes, buf, 0, nDBBufSize);
                    }
                }
            } catch {
                throw;
            } finally {
                if (dr != null && !dr.IsClosed) {
                    dr.Close();
                }
            }

            switch ((int)paramErrval.Value) {
                case (int)ResultCode.SUCCESS:
                    // A success code with zero bytes copied is reported as
                    // ATTACHMENT_DOES_NOT_EXIST, so an empty stored file looks the same as a
                    // missing one. Other non-success codes map to LIST_ATTACHMENT_INFO_FAILED.
                    nRetVal = (cbSumBytes > 0) ? (int)ResultCode.SUCCESS : (int)ResultCode.ATTACHMENT_DOES_NOT_EXIST;
                    break;
                case 51403:
                    nRetVal = (int)ResultCode.ITEM_DOES_NOT_EXIST;
                    break;
                case 51009:
                    nRetVal = (int)ResultCode.USER_AUTHORITY_INSUFFICIENT;
                    break;
                default:
                    nRetVal = (int)ResultCode.LIST_ATTACHMENT_INFO_FAILED;
                    break;
            }
            return (nRetVal);
        }

        #endregion

        #region Sql Param helpers

        /// <summary>
        /// Adds an Int output parameter that starts at 0, through the object overload of AddParam.
        /// The name is used exactly as passed; it is not resolved through GetDbResource. Read the
        /// returned parameter's Value after the command has run.
        /// </summary>
        public static SqlParameter AddOutputParam(SqlCommand cmd, string paramResource) {
            SqlParameter param;
            param = MantisSQLService.AddParam(cmd, paramResource, System.Data.SqlDbType.Int, (object)0);
            param.Direction = System.Data.ParameterDirection.Output;
            return param;
        }

        /// <summary>
        /// Adds an Int ReturnValue parameter under the given name and returns it so the caller can
        /// read it after execution.
        /// </summary>
        public static SqlParameter AddReturnParam(SqlCommand cmd, string strName) {
          SqlParameter param = cmd.Parameters.Add(strName, System.Data.SqlDbType.Int);
          param.Direction = System.Data.ParameterDirection.ReturnValue;
          return param;
        }
      
        public static SqlParameter AddReturnParam(SqlCommand cmd) {
            // GetReturnValue looks up "@@errval", so it works only on commands whose return
            // parameter was added through this overload or under that same name.
            return AddReturnParam(cmd, "@@errval");
        }
      
        public static object GetReturnValue(SqlCommand cmd) {
          // The collection's string indexer throws IndexOutOfRangeException when no "@@errval"
          // parameter exists. Before execution, or while a reader is still open, Value is not yet
          // filled.
          return cmd.Parameters["@@errval"].Value;
        }

        /// <summary>
        /// General overload that the typed Int and BigInt overloads below route through; the value
        /// is set exactly as given.
        /// </summary>
        public static SqlParameter AddParam(SqlCommand cmd, string paramResource, System.Data.SqlDbType type, object val) {
            SqlParameter param;
            param = cmd.Parameters.Add(paramResource, type);
            param.Value = val;
            return param;
        }

        public static SqlParameter AddParam(SqlCommand cmd, string paramResource, int val) {
            return AddParam(cmd, paramResource, System.Data.SqlDbType.Int, (object)val);
        }

        /// <summary>
        /// The C# type of val picks the overload: an int gives SqlDbType.Int and a long gives
        /// SqlDbType.BigInt.
        /// </summary>
        public static SqlParameter AddParam(SqlCommand cmd, string paramResource, long val) {
            return AddParam(cmd, paramResource,System.Data.SqlDbType.BigInt, (object)val);
        }

        public static SqlParameter AddParam(SqlCommand cmd, 
        string paramResource, int size, string val) {
            SqlParameter param;
            // Unlike AddParamStringOrDbNull, a null val is not turned into DBNull.Value here.
            param = cmd.Parameters.Add(paramResource, System.Data.SqlDbType.NVarChar, size);
            param.Value = val;
            return param;
        }

        /// <summary>
        /// A null string is sent as DBNull.Value so the procedure receives SQL NULL. An empty
        /// string is still sent as an empty string.
        /// </summary>
        public static SqlParameter AddParamStringOrDbNull(SqlCommand cmd, 
            string strName, int nSize, string str) {
                SqlParameter param = new SqlParameter(strName, System.Data.SqlDbType.NVarChar, nSize);
                if(str != null) {
                param.Value = str;
                } else {
                    param.Value = System.DBNull.Value;
                }
                cmd.Parameters.Add(param);
                return param;
        }

        /// <summary>
        /// if val is null or empty, no parameter is added
        /// otheriwse same as addparam
        /// 
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="paramResource"></param>
        /// <param name="size"></param>
        /// <param name="val"></param>
        public static SqlParameter AddParamIfNotEmpty(SqlCommand cmd, string paramResource, int size, string val) {
            // The method returns null when no parameter is added, so a caller must check before
            // using the result.
            if (val != null && val.Length > 0) {
                return AddParam(cmd, paramResource, size, val);
            }
            return null;
        }

        /// <summary>
        /// Adds an NText parameter unless val is null, empty, or equal to
        /// "&lt;ROOT&gt;&lt;/ROOT&gt;" ignoring case. "&lt;root&gt;&lt;/root&gt;" is skipped, but
        /// "&lt;ROOT/&gt;" or the same tags with whitespace between them are still added. The
        /// method returns null when it skips.
        /// </summary>
        public static SqlParameter AddParamIfNotXMLEmpty(SqlCommand cmd, string paramResource, string val) {
            if (val != null && val.Length > 0 && String.Compare(val, "<ROOT></ROOT>", true) != 0) {
                return AddParam(cmd, paramResource, System.Data.SqlDbType.NText, val);
            }
            return null;
        }

        /// <summary>
        /// if val is zero, no parameter is added
        /// otheriwse same as addparam
        /// 
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="paramResource"></param>
        /// <param name="val"></param>
        /// 
        public static SqlParameter AddParamIfNotNone(SqlCommand cmd, 
            string paramResource, int val) {
            // Only 0 counts as none. Negative values are still added as Int parameters.
            if (val != 0) {
                return AddParam(cmd, paramResource, System.Data.SqlDbType.Int, val);
            }
            return null;
        }
        #endregion
    }
}
