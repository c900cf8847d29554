/*
 * Wraps SQL Server stored procedures for message text checks, adding, changing and deleting
 * messages, milestone at-a-glance and summary lists, user preferences and session activity. Each
 * method gets its procedure and parameter names from conn.GetDbResource, builds a SqlCommand,
 * binds its inputs, and runs it as a reader or a non-query. Most methods also attach a ReturnValue
 * parameter and, after the reader is closed, switch its code to one of the service's kiErr values.
 * Result rows are copied into out parameters, the caller's collections, or a notification object.
 * Exceptions from the database are rethrown to the caller, except in UpdateSessionActivity.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using MantisLib;


namespace MantisSQLService
{
	public sealed partial class MantisSQLService
	{
		#region Message

		/// <summary>
		/// Loads a message's stored subject, content and related fields, and reports whether the
		/// given subject and content differ from them. The stored values come back through the out
		/// parameters. The return value comes from the procedure's return code, not from whether a
		/// row was found.
		/// </summary>
		public static int MessageTextChanged(MantisSqlConn conn, int nAuthUID, int nMsgID, 
			string strSubject, string strContent,
			out bool bSubjectChanged, out bool bContentChanged,
			out string strOldSubject, out string strOldContent,
            out int nAccessType,out int nProjectID,out int nAssigneeID,out string strAssignee,out int nResolverID, out string strAuthLogin)
		{
			int nRetVal = kiErr_GeneralFail;

			// Initialize
			bSubjectChanged = bContentChanged = false;
			// Every out parameter must be assigned before the method returns. If the procedure
			// returns no row, the caller gets these defaults: both flags false and every string
			// empty.
			strOldSubject = strOldContent = strAuthLogin = strAssignee = string.Empty;
            nAccessType = 0;
            nProjectID = 0;
            nAssigneeID = 0;
            nResolverID = 0;

			// Create Command
			SqlCommand	objCmd	= conn.CreateSqlStoredProc(conn.GetDbResource("GetAllMessageText"));
			SqlParameter objParamAuthUID	= new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
				objParamAuthUID.Value		= nAuthUID;
				objCmd.Parameters.Add(objParamAuthUID);

            SqlParameter objParamMsgID = new SqlParameter(conn.GetDbResource("MsgIDParam"), SqlDbType.Int);
				objParamMsgID.Value		= nMsgID;
				objCmd.Parameters.Add(objParamMsgID);

			// This ReturnValue parameter carries the procedure's status code. ADO.NET fills it
			// only once the reader is closed, which is why the switch below runs after the finally
			// block.
			SqlParameter objParamErrval	= new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
				objParamErrval.Direction	= ParameterDirection.ReturnValue;
				objCmd.Parameters.Add(objParamErrval);

			SqlDataReader objRdr = null;
			try
			{
				// SequentialAccess lets columns be read only in increasing index order. The reads
				// below go from 0 to 7 in order, including the IsDBNull check before column 5.
				// Reordering them would make the earlier columns unreadable.
				objRdr = objCmd.ExecuteReader(CommandBehavior.SingleResult|CommandBehavior.SequentialAccess);
			    if (null != objRdr)
			    {
			       if (objRdr.Read())
			       {
						strOldSubject	= objRdr.GetString(0);
						// string.Compare is case- and culture-sensitive. For example, "Bug"
						// against a stored "bug" returns nonzero, so bSubjectChanged becomes true.
						// A null strSubject against any stored subject also counts as changed.
						bSubjectChanged = ( string.Compare(strSubject, strOldSubject) == 0 ? false : true);

						strOldContent	= objRdr.GetString(1);
						bContentChanged = ( string.Compare(strContent, strOldContent) == 0 ? false : true);
						
                        nAccessType = objRdr.GetInt32(2);
                        nProjectID = objRdr.GetInt32(3);
                        nAssigneeID = objRdr.GetInt32(4);
                        // Column 5 is the only one checked for NULL; a NULL assignee leaves
                        // strAssignee empty. The other columns are read directly, so a NULL in any
                        // of them makes the reader throw.
                        if(!objRdr.IsDBNull(5))
                            strAssignee = objRdr.GetString(5);
                        nResolverID = objRdr.GetInt32(6);
                        strAuthLogin = objRdr.GetString(7);
			        }
			    }
        	}
			catch
			{
				// Rethrows the original exception unchanged; the finally block still closes the
				// reader on the way out.
				throw;
			}
			finally
			{
				// The reader must be closed before objParamErrval.Value holds the return code, and
				// closing it here also frees the connection for the next command.
				if(null!=objRdr && !objRdr.IsClosed)
					objRdr.Close();
			}

			// Maps database status codes to service codes. Only success, permission and
			// user-access codes are told apart; every other code becomes kiErr_QueryFail.
			switch((int)objParamErrval.Value)
			{
				case kiDBErrSuccess:
					nRetVal = kiErr_Success;
					break;
				case kiDBErrPerm:
					nRetVal = kiErr_NotEnoughRights;
					break;
                case kiDBErrUserAccess:
                    nRetVal = kiErr_UserAccess;
                    break;
				default:
					nRetVal = kiErr_QueryFail;
					break;
			}

			return nRetVal;
		}

		/// <summary>
		/// Loads an item's stored description and details and reports whether the given values
		/// differ from them. It works like MessageTextChanged, but it treats NULL on both sides as
		/// empty text.
		/// </summary>
		public static int ItemTextChanged(MantisSqlConn conn, int nAuthUID, int nItemID, string strDescription, string strDetails,
			out bool bDescriptionChanged, out bool bDetailsChanged, 
			out string strOldDescription, out string strOldDetails)
		{
			int nRetVal = kiErr_GeneralFail;

			// Initialize
			bDescriptionChanged = bDetailsChanged = false;
			strOldDescription = strOldDetails = string.Empty;

            // Turns null inputs into empty strings so they match NULL columns, which also stay
            // empty below. For example, a null strDetails against a NULL stored details gives ""
            // versus "" and no change.
            if (strDescription == null)
                strDescription = string.Empty;
            if (strDetails == null)
                strDetails = string.Empty;

			// Create Command
			SqlCommand	objCmd	= conn.CreateSqlStoredProc(conn.GetDbResource("GetAllItemText"));
			SqlParameter objParamAuthUID	= new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
				objParamAuthUID.Value		= nAuthUID;
				objCmd.Parameters.Add(objParamAuthUID);

			SqlParameter objParamItemID = new SqlParameter(conn.GetDbResource("ItemIDParam"), SqlDbType.Int);
				objParamItemID.Value		= nItemID;
				objCmd.Parameters.Add(objParamItemID);

			SqlParameter objParamErrval	= new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
				objParamErrval.Direction	= ParameterDirection.ReturnValue;
				objCmd.Parameters.Add(objParamErrval);

			SqlDataReader objRdr = null;
			try
			{
				objRdr = objCmd.ExecuteReader(CommandBehavior.SingleResult|CommandBehavior.SequentialAccess);
			    if (null != objRdr)
			    {
			       if (objRdr.Read())
			       {
                       // A NULL column leaves its old value as string.Empty. Columns 0 and 1 are
                       // still read in order, as SequentialAccess requires.
                       if (!objRdr.IsDBNull(0))
                           strOldDescription = objRdr.GetString(0);
                       if (!objRdr.IsDBNull(1))
						    strOldDetails = objRdr.GetString(1);

                        // The flags are computed only when a row exists. If there is no row, both
                        // flags stay false even when the inputs are non-empty.
                        bDescriptionChanged = (string.Compare(strDescription, strOldDescription) == 0 ? false : true);
						bDetailsChanged = ( string.Compare(strDetails, strOldDetails) == 0 ? false : true);
			        }
			    }
        	}
			catch
			{
				throw;
			}
			finally
			{
				if(null!=objRdr && !objRdr.IsClosed)
					objRdr.Close();
			}

			switch((int)objParamErrval.Value)
			{
				case kiDBErrSuccess:
					nRetVal = kiErr_Success;
					break;
				case kiDBErrPerm:
					nRetVal = kiErr_NotEnoughRights;
					break;
                // Unlike MessageTextChanged, this method tells the assignee code apart and does
                // not handle the user-access code; that code would fall to kiErr_QueryFail.
                case kiDBErrAssignee:
                    nRetVal = kiErr_Assignee;
                    break;
				default:
					nRetVal = kiErr_QueryFail;
					break;
			}

			return nRetVal;
		}

		/// <summary>
		/// Reports whether the given tag text differs from the item's stored tags. bTagsChanged is
		/// passed by ref and is reset first, so it stays false when the procedure returns no row.
		/// </summary>
		public static int TagTextChanged(MantisSqlConn conn, int nAuthUID, int nItemID, string strItemTags, ref bool bTagsChanged)
		{
			int nRetVal = kiErr_GeneralFail;

			// Initialize
			bTagsChanged = false;

			// Create Command
			SqlCommand	objCmd	= conn.CreateSqlStoredProc(conn.GetDbResource("GetItemTagsText"));
			SqlParameter objParamAuthUID	= new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
				objParamAuthUID.Value		= nAuthUID;
				objCmd.Parameters.Add(objParamAuthUID);

			SqlParameter objParamItemID = new SqlParameter(conn.GetDbResource("ItemIDParam"), SqlDbType.Int);
				objParamItemID.Value		= nItemID;
				objCmd.Parameters.Add(objParamItemID);

			SqlParameter objParamErrval	= new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
				objParamErrval.Direction	= ParameterDirection.ReturnValue;
				objCmd.Parameters.Add(objParamErrval);

			SqlDataReader objRdr = null;
			try
			{
				objRdr = objCmd.ExecuteReader(CommandBehavior.SingleResult|CommandBehavior.SequentialAccess);
			    if (null != objRdr)
			    {
			       if (objRdr.Read())
			       {
                        // A NULL stored tag value counts as changed only when strItemTags is
                        // non-null, so null against NULL is unchanged but "" against NULL is
                        // changed. Otherwise the strings are compared case-sensitively.
                        if (objRdr.IsDBNull(0))
                            bTagsChanged = ( strItemTags == null ? false : true);
                        else
                            bTagsChanged = ( string.Compare(strItemTags, objRdr.GetString(0)) == 0 ? false : true);
			        }
			    }
        	}
			catch
			{
				throw;
			}
			finally
			{
				if(null!=objRdr && !objRdr.IsClosed)
					objRdr.Close();
			}

			switch((int)objParamErrval.Value)
			{
				case kiDBErrSuccess:
					nRetVal = kiErr_Success;
					break;
				case kiDBErrPerm:
					nRetVal = kiErr_NotEnoughRights;
					break;
                case kiDBErrAssignee:
                    nRetVal = kiErr_Assignee;
                    break;
				default:
					nRetVal = kiErr_QueryFail;
					break;
			}

			return nRetVal;
		}
		#endregion


		// /
		// / AddMessage
		// /
		// / <summary>Adds a message to an existing Mantis item</summary>
		// / <param name="conn">A valid and connected MantisSqlConn object</param>
		// / <param name="nAuthUID">The UID of the authenticated user</param>
		// / <param name="mic">A valid MantisItemComment containing the message property values</param>
		// / <returns>Integer indicating success or failure</returns>
		// / 
        public static int AddMessage(MantisSqlConn conn, int nAuthUID, MantisItemComment mic, string strXmlKeywords, int nAttDBBufSize, out AddItemCommentNotifyParam  aicnParam)
        {
            // Inserts a new message on item mic.ID through the AddMessage procedure. On success it
            // writes the new message ID into mic.MsgID, and if the procedure returns a row it
            // builds aicnParam from it.
            int nRetVal = kiErr_GeneralFail;

            // Stays null unless the procedure returns a row, so callers must check for null even
            // when the result is kiErr_Success.
            aicnParam = null;

            // Create Command
            SqlCommand objCmd = conn.CreateSqlStoredProc(conn.GetDbResource("AddMessage"));
            
            SqlParameter objParamAuthUID = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
            objParamAuthUID.Value = nAuthUID;
            objCmd.Parameters.Add(objParamAuthUID);

            SqlParameter objParamItemID = new SqlParameter(conn.GetDbResource("ItemIDParam"), SqlDbType.Int);
            objParamItemID.Value = mic.ID;
            objCmd.Parameters.Add(objParamItemID);

		    // The UID parameter is given nAuthUID, not mic.UID, so the message is recorded against
		    // the authenticated user.
		    SqlParameter objParamUID = new SqlParameter(conn.GetDbResource("UIDParam"), SqlDbType.Int);
            objParamUID.Value = nAuthUID;
            objCmd.Parameters.Add(objParamUID);

		    // The posted time is sent only when mic.Posted is not an empty date, and it is
		    // converted to UTC first. If it is left out, the procedure uses whatever default it
		    // declares for it.
		    if(!MantisDate.IsEmptyDate(mic.Posted))
		    {
				SqlParameter objParamPosted = new SqlParameter(conn.GetDbResource("PostedParam"), SqlDbType.DateTime);
				objParamPosted.Value = mic.Posted.ToUniversalTime();
				objCmd.Parameters.Add(objParamPosted);
			}
			
            SqlParameter objParamSubject = new SqlParameter(conn.GetDbResource("SubjectParam"), SqlDbType.NVarChar, 256);
			objParamSubject.Value		= mic.Subject;
			objCmd.Parameters.Add(objParamSubject);
			
            SqlParameter objParamHtml = new SqlParameter(conn.GetDbResource("HtmlParam"), SqlDbType.Int);
			// The boolean Html flag is sent as an integer through BitAndIntConverter, because the
			// parameter is declared as Int.
			objParamHtml.Value			= (int)BitAndIntConverter.ConvertToInt(mic.Html);
			objCmd.Parameters.Add(objParamHtml);

            SqlParameter objParamContent = new SqlParameter(conn.GetDbResource("ContentParam"), SqlDbType.NText);
			objParamContent.Value = mic.Content;
			objCmd.Parameters.Add(objParamContent);
			
			// Keywords are sent only when the XML is non-null, non-empty, and not equal, ignoring
			// case, to the XmlEmpty resource string. Otherwise the parameter is left out entirely
			// rather than sent empty.
			if(strXmlKeywords!=null && strXmlKeywords.Length>0 && string.Compare(strXmlKeywords,conn.GetDbResource("XmlEmpty"),true)!=0)
			{
				SqlParameter objParamKeywords			= new SqlParameter(conn.GetDbResource("XmlKeywordsParam"), SqlDbType.NText);
					objParamKeywords.Value				= strXmlKeywords;
                objCmd.Parameters.Add(objParamKeywords);
            }

			SqlParameter	objParamErrval	= new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
			objParamErrval.Direction	= ParameterDirection.ReturnValue;
			objCmd.Parameters.Add(objParamErrval);

            // Output parameter through which the procedure returns the new message ID. Like the
            // return code, it can be read only after the reader below is closed.
            SqlParameter objParamMsgId = new SqlParameter(conn.GetDbResource("MsgIDParam"), SqlDbType.Int);
            objParamMsgId.Direction = ParameterDirection.Output;
            objCmd.Parameters.Add(objParamMsgId);

            SqlDataReader objRdr = null;
            try
            {
                // The single row holds nine columns: 0, 3, 5 and 7 are read as integers, column 1
                // is cast to AccessType, and 2, 4, 6 and 8 are read as strings. The author's UID
                // and login come from mic, and the two null arguments are passed through
                // unchanged.
                objRdr = objCmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
                if (objRdr.Read())
                    aicnParam = new AddItemCommentNotifyParam(mic.UID, mic.UserLogin, null, null, mic, objRdr.GetInt32(0),
                            (AccessType)objRdr.GetInt32(1), objRdr.GetString(2), objRdr.GetInt32(3), objRdr.GetString(4),
                            objRdr.GetInt32(5), objRdr.GetString(6), objRdr.GetInt32(7), objRdr.GetString(8));
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Closing the reader here is what makes objParamErrval and objParamMsgId readable
                // in the switch below.
                if (null != objRdr && !objRdr.IsClosed)
                    objRdr.Close();
            }

            // Evaluate result
            switch ((int)objParamErrval.Value)
            {
                case kiDBErrSuccess:
                    nRetVal = kiErr_Success;
                    // mic is changed only on success; on any other code mic.MsgID keeps its
                    // previous value.
                    mic.MsgID = (int)objParamMsgId.Value;
                    break;
                case kiDBErrPerm:
                    nRetVal = kiErr_NotEnoughRights;
                    break;

				case kiDBErrAssignee:
					nRetVal = kiErr_Assignee;
					break;
				case kiDBErrAssigneeNotify:
					nRetVal = kiErr_AssigneeNotifyFail;
					break;
                default:
				    // Any code not listed here returns the literal 1102 rather than
				    // kiErr_QueryFail.
				    nRetVal = 1102;
				    break;
            }

		    return nRetVal;
        }

        // /
        // / ModifyMessage
        // /
        // / <summary>Modify a message by adding a new revision</summary>
        // / <param name="conn">A valid and connected MantisSqlConn object</param>
        // / <param name="nAuthUID">The UID of the authenticated user</param>
        // / <param name="mic">MantisItemComment of the modified comment</param>
        // / <param name="bSubjectChange">Boolean indicating if the subject has changed</param>
        // / <param name="bContentChange">Boolean indicating if the content has changed</param>
        // / <param name="strXmlKeywords">XML containing the keyword/reference pairs</param>
        // / <returns>Integer indicating success or failure</returns>
        // / 
        public static int ModifyMessage(MantisSqlConn conn, int nAuthUID, MantisItemComment mic,
            bool bSubjectChange, bool bContentChange, string strXmlKeywords,
            int nAttDBBufSize)
        {

            // Saves a new revision of message mic.MsgID on item mic.ID. The subject and content
            // are sent only for the parts flagged as changed; MessageTextChanged computes flags of
            // this kind from the stored text.
            int nRetVal = kiErr_GeneralFail;

            // Create Command
            SqlCommand objCmd = conn.CreateSqlStoredProc(conn.GetDbResource("ModifyMessage"));

            SqlParameter objParamItemId = new SqlParameter(conn.GetDbResource("ItemIDParam"), SqlDbType.Int);
            objParamItemId.Value = mic.ID;
            objCmd.Parameters.Add(objParamItemId);

            SqlParameter objParamMsgId = new SqlParameter(conn.GetDbResource("MsgIDParam"), SqlDbType.Int);
            objParamMsgId.Value = mic.MsgID;
            objCmd.Parameters.Add(objParamMsgId);

            SqlParameter objParamUID = new SqlParameter(conn.GetDbResource("UIDParam"), SqlDbType.Int);
            objParamUID.Value = nAuthUID;
            objCmd.Parameters.Add(objParamUID);

			SqlParameter objParamHtml			= new SqlParameter(conn.GetDbResource("HtmlParam"), SqlDbType.Int);
				objParamHtml.Value				= (int)BitAndIntConverter.ConvertToInt(mic.Html);
				objCmd.Parameters.Add(objParamHtml);

            // When bSubjectChange is false, the Subject parameter is left out, so the procedure
            // receives no subject value at all.
            if (bSubjectChange)
            {
                SqlParameter objParamSubject = new SqlParameter(conn.GetDbResource("SubjectParam"), SqlDbType.NVarChar, 256);
                objParamSubject.Value = mic.Subject;
                objCmd.Parameters.Add(objParamSubject);
            }

            // Content follows the same rule: mic.Content is sent only when bContentChange is true.
            if (bContentChange)
            {
                SqlParameter objParamContent = new SqlParameter(conn.GetDbResource("ContentParam"), SqlDbType.NText);
                objParamContent.Value = mic.Content;
                objCmd.Parameters.Add(objParamContent);
            }

            // Same keyword rule as AddMessage: a null, empty or XmlEmpty-equal string is never
            // sent.
            if (strXmlKeywords != null && strXmlKeywords.Length > 0 && string.Compare(strXmlKeywords, conn.GetDbResource("XmlEmpty"), true) != 0)
            {
                SqlParameter objParamKeywords = new SqlParameter(conn.GetDbResource("XmlKeywordsParam"), SqlDbType.NText);
                objParamKeywords.Value = strXmlKeywords;
                objCmd.Parameters.Add(objParamKeywords);
            }

		    SqlParameter objParamAuthUID			= new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
				objParamAuthUID.Value				= nAuthUID;
				objCmd.Parameters.Add(objParamAuthUID);

			SqlParameter objParamErrval				= new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
				objParamErrval.Direction			= ParameterDirection.ReturnValue;
				objCmd.Parameters.Add(objParamErrval);

            try
            {
                // With ExecuteNonQuery there is no reader to close, so the return-value parameter
                // can be read as soon as the call returns.
                objCmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                throw;
            }


            switch ((int)objParamErrval.Value)
            {
                case kiDBErrSuccess:
                    nRetVal = kiErr_Success;
                    break;
				case kiDBErrPerm:
					nRetVal = kiErr_NotEnoughRights;
					break;
				// The procedure's status 51406 is passed back as 1406; other unknown codes become
				// 1106 below.
				case 51406:
					nRetVal = 1406;
					break;
				default:
				    nRetVal = 1106;
				    break;
            }

            return nRetVal;
        }

        // /
        // / DeleteMessage
        // /
        // / <summary>Deletes a message from an existing Mantis item</summary>
        // / <param name="conn">A valid and connected MantisSqlConn object</param>
        // / <param name="nAuthUID">The UID of the authenticated user</param>
        // / <param name="nItemID">The ItemID of the item containing the deleted message</param>
        // / <param name="nMsgID">The MsgID of the deleted message</param>
        // / <returns>Integer indicating success or failure</returns>
        // / 
        public static int DeleteMessage(MantisSqlConn conn, int nAuthUID, int nItemID, int nMsgID)
        {
            // Deletes message nMsgID from item nItemID through the DeleteMessage procedure, and
            // maps the procedure's return code to a service code.
            int nRetVal = kiErr_GeneralFail;

            // Create Command
            SqlCommand objCmd = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteMessage"));
            SqlParameter objParamItemId = new SqlParameter(conn.GetDbResource("ItemIDParam"), SqlDbType.Int);
            objParamItemId.Value = nItemID;
            objCmd.Parameters.Add(objParamItemId);

            SqlParameter objParamMsgId = new SqlParameter(conn.GetDbResource("MsgIDParam"), SqlDbType.Int);
            objParamMsgId.Value = nMsgID;
            objCmd.Parameters.Add(objParamMsgId);

            SqlParameter objParamAuthUID = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
            objParamAuthUID.Value = nAuthUID;
            objCmd.Parameters.Add(objParamAuthUID);

            SqlParameter objParamErrval = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
            objParamErrval.Direction = ParameterDirection.ReturnValue;
            objCmd.Parameters.Add(objParamErrval);

            try
            {
                objCmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                throw;
            }

            // Success, permission and user-access codes map to named constants; any other code
            // returns the literal 1103.
            switch ((int)objParamErrval.Value)
            {
				case kiDBErrSuccess:
                    nRetVal = kiErr_Success;
					break;
				case kiDBErrPerm:
                    nRetVal = kiErr_NotEnoughRights;
					break;
                case kiDBErrUserAccess:
                    nRetVal = kiErr_UserAccess;
                    break;
                default:
                    nRetVal = 1103;
                    break;
            }

            return nRetVal;
        }

        #region Milestone At A Glance
        /// <summary>
        /// Appends one MilestoneAaG per result row to maagColl, which must be non-null. The
        /// collection is not cleared first, so earlier contents remain.
        /// </summary>
        public static int ListAtAGlance(MantisSqlConn conn, int nAuthUID, int nProjectID, MilestoneAaGColl maagColl)
        {
            int nRetVal = kiErr_GeneralFail;
            SqlDataReader objRdr = null;
            SqlCommand objCmd = conn.CreateSqlStoredProc(conn.GetDbResource("AtAGlance"));

		    SqlParameter objParamAuthUID = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
			    objParamAuthUID.Value = nAuthUID;
			    objCmd.Parameters.Add(objParamAuthUID);

		    SqlParameter objParamProjectID = new SqlParameter(conn.GetDbResource("ProjectIDParam"), SqlDbType.Int);
			    objParamProjectID.Value = nProjectID;
			    objCmd.Parameters.Add(objParamProjectID);

			// The return-value parameter name here comes from the ErrVal_1 resource key, not
			// ErrvalParam as in the message methods. Both keys must exist in the resources.
			SqlParameter objParamErrVal	= new SqlParameter(conn.GetDbResource("ErrVal_1"), SqlDbType.Int);
			    objParamErrVal.Direction = ParameterDirection.ReturnValue;
			    objCmd.Parameters.Add(objParamErrVal);

            try
            {
                int nMilestoneID = 0;
                string strMilestoneName = conn.GetDbResource("NoneString");

                objRdr = objCmd.ExecuteReader(CommandBehavior.SingleResult);
                while (objRdr.Read())
                {
                    nMilestoneID = objRdr.GetInt32(0);

                    // Milestone ID 0 is given the NoneString resource as its name instead of
                    // column 1, and column 2 is never read. Column 5 is a 64-bit value divided by
                    // 60 as a double, so 150 becomes 2.5.
                    maagColl.Add(new MilestoneAaG(nProjectID, nMilestoneID, (nMilestoneID != 0 ? objRdr.GetString(1) : strMilestoneName),
                        objRdr.GetInt32(3), objRdr.GetInt32(4), 1.0 * objRdr.GetInt64(5) / 60, objRdr.GetInt32(6), objRdr.GetInt32(7),
                        objRdr.GetInt32(8), objRdr.GetInt32(9), objRdr.GetInt32(10), objRdr.GetInt32(11)));
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The reader is closed before the switch below because the return code is not
                // filled in until then. Closing it also covers the case where Read or a Get call
                // threw.
                if (null != objRdr && !objRdr.IsClosed)
                    objRdr.Close();
            }

		    // ErrVal
		    switch((int)(objParamErrVal.Value)){
		    case kiDBErrSuccess:
			    nRetVal = kiErr_Success;
			    break;
		    case kiDBErrPerm:
			    nRetVal = kiErr_NotEnoughRights;
			    break;
		    default:
			    nRetVal = kiErr_QueryFail;
			    break;
		    }
		    return nRetVal;
        }

        /// <summary>
        /// Lists summary rows for every milestone in a project. The three column-name strings are
        /// passed to the procedure as parameters. The flat result set is folded into one
        /// MilestoneSummary per milestone, each holding its SummaryItem rows.
        /// </summary>
        public static int ListSummary(MantisSqlConn conn, int nAuthUID, int nProjectID, string strSummaryCol, string strDesCol, string strSortCol,
            MilestoneSummaryColl msColl)
        {

            int nRetVal = kiErr_GeneralFail;
            SqlDataReader objRdr = null;
            SqlCommand objCmd = conn.CreateSqlStoredProc(conn.GetDbResource("SummaryByColumn"));

		    SqlParameter objParamAuthUID = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
			    objParamAuthUID.Value = nAuthUID;
			    objCmd.Parameters.Add(objParamAuthUID);

		    SqlParameter objParamProjectID = new SqlParameter(conn.GetDbResource("ProjectIDParam"), SqlDbType.Int);
			    objParamProjectID.Value = nProjectID;
			    objCmd.Parameters.Add(objParamProjectID);

		    // Each column-name parameter is declared as NVarChar(64), so at most 64 characters of
		    // each string are sent.
		    SqlParameter objParamColID = new SqlParameter(conn.GetDbResource("ColIDParam"), SqlDbType.NVarChar, 64);
			    objParamColID.Value = strSummaryCol;
			    objCmd.Parameters.Add(objParamColID);

		    SqlParameter objParamColDescription = new SqlParameter(conn.GetDbResource("ColDescriptionParam"), SqlDbType.NVarChar, 64);
			    objParamColDescription.Value = strDesCol;
			    objCmd.Parameters.Add(objParamColDescription);

		    SqlParameter objParamSort = new SqlParameter(conn.GetDbResource("ColSortParam"), SqlDbType.NVarChar, 64);
			    objParamSort.Value = strSortCol;
			    objCmd.Parameters.Add(objParamSort);

			SqlParameter objParamErrVal	= new SqlParameter(conn.GetDbResource("ErrVal_1"), SqlDbType.Int);
			    objParamErrVal.Direction = ParameterDirection.ReturnValue;
			    objCmd.Parameters.Add(objParamErrVal);

            try
            {
                int nMilestone = 0;
                // -1 acts as a sentinel so the first row always starts a new group. This assumes
                // no milestone ID is -1.
                int nLastMilestone = -1;
                string strMilestoneName = conn.GetDbResource("NoneString");
                MilestoneSummary objMilestoneSummary = null;
                objRdr = objCmd.ExecuteReader(CommandBehavior.SingleResult);

                while (objRdr.Read())
                {
                    nMilestone = objRdr.GetInt32(0);
                    // Groups are cut wherever the milestone ID changes, so rows must arrive with
                    // each milestone's rows next to each other. For example, milestones 3,3,5 give
                    // two summaries, but 3,5,3 gives three, with milestone 3 appearing twice.
                    if (nMilestone != nLastMilestone)
                    {
                        // The finished summary is added only when the next group starts; the last
                        // one is added after the loop.
                        if (objMilestoneSummary != null)
                            msColl.Add(objMilestoneSummary);

                        // A NULL name in column 1 falls back to NoneString. The column 2 date is
                        // converted to local time, so it is assumed to be stored as UTC.
                        objMilestoneSummary = new MilestoneSummary(nMilestone,
                            (objRdr[1] != System.DBNull.Value ? objRdr.GetString(1) : strMilestoneName),
                            objRdr.GetDateTime(2).ToLocalTime());

                        nLastMilestone = nMilestone;
                    }
                    // Column 4 is skipped. A NULL column 5 also falls back to NoneString, and
                    // column 7 is divided by 60 the same way as in ListAtAGlance, so 90 becomes
                    // 1.5.
                    objMilestoneSummary.SummaryRows.Add(
                        new SummaryItem(objRdr.GetInt32(3), (objRdr[5] != System.DBNull.Value ? objRdr.GetString(5) : strMilestoneName),
                        objRdr.GetInt32(6), 1.0 * objRdr.GetInt64(7) / 60));
                }

                // Flushes the last group; when there are no rows, objMilestoneSummary is still
                // null and nothing is added.
                if (objMilestoneSummary != null)
                    msColl.Add(objMilestoneSummary);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (null != objRdr && !objRdr.IsClosed)
                    objRdr.Close();
            }

		    // ErrVal
		    switch((int)(objParamErrVal.Value)){
		    case kiDBErrSuccess:
			    nRetVal = kiErr_Success;
			    break;
		    case kiDBErrPerm:
			    nRetVal = kiErr_NotEnoughRights;
			    break;
		    default:
			    nRetVal = kiErr_QueryFail;
			    break;
		    }
		    return nRetVal;
        }
        #endregion

        #region User Preference
        /// <summary>
        /// Adds one named preference for user nUID. The name and value are declared as
        /// NVarChar(128) and NVarChar(3584), so at most that many characters of each are sent.
        /// </summary>
        public static int AddUserPreference(MantisSqlConn conn, int nUID, string strName, string strValue)
        {
            int nRetVal = kiErr_GeneralFail;
            // Create Command
            SqlCommand objCmd = conn.CreateSqlStoredProc(conn.GetDbResource("AddUserPreference"));

            SqlParameter objParamUID = new SqlParameter(conn.GetDbResource("UIDParam"), SqlDbType.Int);
            objParamUID.Value = nUID;
            objCmd.Parameters.Add(objParamUID);

            SqlParameter objParamName = new SqlParameter(conn.GetDbResource("PrefNameParam"), SqlDbType.NVarChar, 128);
            objParamName.Value = strName;
            objCmd.Parameters.Add(objParamName);

            SqlParameter objParamValue = new SqlParameter(conn.GetDbResource("PrefValueParam"), SqlDbType.NVarChar, 3584);
            objParamValue.Value = strValue;
            objCmd.Parameters.Add(objParamValue);

            SqlParameter objParamErrVal = new SqlParameter(conn.GetDbResource("ErrValParam"), SqlDbType.Int);
            objParamErrVal.Direction = ParameterDirection.ReturnValue;
            objCmd.Parameters.Add(objParamErrVal);

            try
            {
                objCmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                throw;
            }

            switch ((int)objParamErrVal.Value)
            {
                case kiDBErrSuccess:
                    nRetVal = kiErr_Success;
                    break;
                // 51406 is returned as 1406, and every other non-success code becomes 1102.
                case 51406:
                    nRetVal = 1406;
                    break;
                default:
                    nRetVal = 1102;
                    break;
            }
            return nRetVal;
        }

        /// <summary>
        /// Updates one named preference. It returns kiErr_Success whenever ExecuteNonQuery
        /// completes, and the return-value parameter is attached but not read.
        /// </summary>
        public static int ModifyUserPreference(MantisSqlConn conn, int nUID, string strName, string strValue)
        {
            // Create Command
            SqlCommand objCmd = conn.CreateSqlStoredProc(conn.GetDbResource("ModifyUserPreference"));

            SqlParameter objParamUID = new SqlParameter(conn.GetDbResource("UIDParam"), SqlDbType.Int);
            objParamUID.Value = nUID;
            objCmd.Parameters.Add(objParamUID);

            SqlParameter objParamName = new SqlParameter(conn.GetDbResource("PrefNameParam"), SqlDbType.NVarChar, 128);
            objParamName.Value = strName;
            objCmd.Parameters.Add(objParamName);

            SqlParameter objParamValue = new SqlParameter(conn.GetDbResource("PrefValueParam"), SqlDbType.NVarChar, 3584);
            objParamValue.Value = strValue;
            objCmd.Parameters.Add(objParamValue);

            SqlParameter objParamErrVal = new SqlParameter(conn.GetDbResource("ErrValParam"), SqlDbType.Int);
            objParamErrVal.Direction = ParameterDirection.ReturnValue;
            objCmd.Parameters.Add(objParamErrVal);

            try
            {
                objCmd.ExecuteNonQuery();
                return kiErr_Success;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes one named preference. As in ModifyUserPreference, success means only that no
        /// exception was thrown.
        /// </summary>
        public static int DeleteUserPreference(MantisSqlConn conn, int nUID, string strName)
        {
            // Create Command
            SqlCommand objCmd = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteUserPreference"));

            SqlParameter objParamUID = new SqlParameter(conn.GetDbResource("UIDParam"), SqlDbType.Int);
            objParamUID.Value = nUID;
            objCmd.Parameters.Add(objParamUID);

            SqlParameter objParamName = new SqlParameter(conn.GetDbResource("PrefNameParam"), SqlDbType.NVarChar, 128);
            objParamName.Value = strName;
            objCmd.Parameters.Add(objParamName);

            SqlParameter objParamErrVal = new SqlParameter(conn.GetDbResource("ErrValParam"), SqlDbType.Int);
            objParamErrVal.Direction = ParameterDirection.ReturnValue;
            objCmd.Parameters.Add(objParamErrVal);

            try
            {
                objCmd.ExecuteNonQuery();
                return kiErr_Success;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes a whole set of preferences in one call by packing nvc into an XML string passed
        /// as one NText parameter. The root tags and the per-entry format string all come from
        /// resources.
        /// </summary>
        public static int AddModifyUserPreferences(MantisSqlConn conn, int nUID, System.Collections.Specialized.NameValueCollection nvc)
        {
            // Create Command
            SqlCommand objCmd = conn.CreateSqlStoredProc(conn.GetDbResource("AddModifyUserPreferences"));

            SqlParameter objParamUID = new SqlParameter(conn.GetDbResource("UIDParam"), SqlDbType.Int);
            objParamUID.Value = nUID;
            objCmd.Parameters.Add(objParamUID);

            int iCount;
            StringBuilder sbPrefs = new StringBuilder();
            string strFmtPrefs = conn.GetDbResource("XmlFmtUserPreferences");
            sbPrefs.Append(conn.GetDbResource("XmlRootOpen"));
            // Each key and value is HTML-encoded so that characters such as < and & cannot break
            // the XML. For a key holding several values, the NameValueCollection indexer returns
            // them joined by commas, so they are stored as one value.
            for (iCount = 0; iCount < nvc.AllKeys.Length; iCount++)
            {
                sbPrefs.AppendFormat(strFmtPrefs,
                    System.Web.HttpUtility.HtmlEncode(nvc.AllKeys[iCount]),
                    System.Web.HttpUtility.HtmlEncode(nvc[nvc.AllKeys[iCount]]));
            }
            // An empty collection still produces a root open tag followed by a root close tag,
            // which is sent as a valid empty document.
            sbPrefs.Append(conn.GetDbResource("XmlRootClose"));

            SqlParameter objParamPrefs = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
            objParamPrefs.Value = sbPrefs.ToString();
            objCmd.Parameters.Add(objParamPrefs);

            SqlParameter objParamErrVal = new SqlParameter(conn.GetDbResource("ErrValParam"), SqlDbType.Int);
            objParamErrVal.Direction = ParameterDirection.ReturnValue;
            objCmd.Parameters.Add(objParamErrVal);

            try
            {
                objCmd.ExecuteNonQuery();
                return kiErr_Success;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads one named preference into strValue, which is reset to empty first, so a missing
        /// preference leaves it empty. The method still returns kiErr_Success in that case.
        /// </summary>
        public static int ListUserPreference(MantisSqlConn conn, int nUID, string strName, ref string strValue)
        {
            strValue = string.Empty;

            // Create Command
            SqlCommand objCmd = conn.CreateSqlStoredProc(conn.GetDbResource("ListUserPreference"));

            SqlParameter objParamUID = new SqlParameter(conn.GetDbResource("UIDParam"), SqlDbType.Int);
            objParamUID.Value = nUID;
            objCmd.Parameters.Add(objParamUID);

            SqlParameter objParamName = new SqlParameter(conn.GetDbResource("PrefNameParam"), SqlDbType.NVarChar, 128);
            objParamName.Value = strName;
            objCmd.Parameters.Add(objParamName);

            SqlDataReader objRdr = null;
            try
            {
                objRdr = objCmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
                if (objRdr.Read())
                    strValue = objRdr.GetString(1);
                return kiErr_Success;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (null != objRdr && !objRdr.IsClosed)
                    objRdr.Close();
            }
        }

        /// <summary>
        /// Fills nvc from the rows as name/value pairs. nvc must already exist and is not cleared,
        /// and the indexer replaces an existing key's value, so a duplicate name keeps the last
        /// row's value.
        /// </summary>
        public static int ListUserPreferences(MantisSqlConn conn, int nUID, ref System.Collections.Specialized.NameValueCollection nvc)
        {

            // Create Command
            SqlCommand objCmd = conn.CreateSqlStoredProc(conn.GetDbResource("ListUserPreferences"));

            SqlParameter objParamUID = new SqlParameter(conn.GetDbResource("UIDParam"), SqlDbType.Int);
            objParamUID.Value = nUID;
            objCmd.Parameters.Add(objParamUID);

            SqlDataReader objRdr = null;
            try
            {
                objRdr = objCmd.ExecuteReader(CommandBehavior.SingleResult);
                while (objRdr.Read())
                {
                    nvc[objRdr.GetString(0)] = objRdr.GetString(1);
                }
                return kiErr_Success;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (null != objRdr && !objRdr.IsClosed)
                    objRdr.Close();
            }

        }
        #endregion

        #region Session
        /// <summary>
        /// Sends a session token and user ID to the UpdateSessionActivity procedure. The token is
        /// declared as NVarChar(256), so at most that many characters are sent.
        /// </summary>
        public static int UpdateSessionActivity(MantisSqlConn conn, string strSessionID, int nUID)
        {
			int iRetval = kiErr_GeneralFail;
            // A null conn skips the call, and the method returns kiErr_GeneralFail.
            if (conn != null)
            {
                SqlCommand objCmd = conn.CreateSqlStoredProc(conn.GetDbResource("UpdateSessionActivity"));

                SqlParameter objParamUID = new SqlParameter(conn.GetDbResource("UIDParam"), SqlDbType.Int);
                objParamUID.Value = nUID;
                objCmd.Parameters.Add(objParamUID);

                SqlParameter objParamAuthToken = new SqlParameter(conn.GetDbResource("AuthTokenParam"), SqlDbType.NVarChar, 256);
                objParamAuthToken.Value = strSessionID;
                objCmd.Parameters.Add(objParamAuthToken);

                try
                {
                    objCmd.ExecuteNonQuery();
                    iRetval = kiErr_Success;
                }
                catch
                {
                    // Unlike the other methods, any exception here is caught and turned into the
                    // literal 1106 instead of being rethrown.
                    iRetval = 1106;
                }
            }
            return iRetval;
        }
        #endregion
	}
}
