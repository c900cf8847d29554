/*
 * Wraps stored-procedure calls for item priorities, item statuses, project categories and
 * milestones, each as a static method that takes an open MantisSqlConn. Every method builds a
 * command through CreateSqlStoredProc, looks up procedure and parameter names through
 * GetDbResource, binds its inputs and runs the command once. Most methods read the procedure's
 * integer return value and translate it through a switch into this library's numeric result code,
 * where 0 means success. The priority and status list methods read no return value and return 0
 * once all rows are read. Add methods other than AddMilestone copy a generated ID back into the
 * passed object, and only on success. Database exceptions are rethrown unchanged rather than
 * turned into codes.
 */
namespace MantisSQLService
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using MantisLib;

    public sealed partial class MantisSQLService
    {
        /// <summary>
        /// Appends every row from the priority listing procedure to mPriorities without clearing it
        /// first, then returns 0 once the reader is drained. Any database exception propagates to
        /// the caller, so a returned value is always 0. Rows read before a failure stay in the
        /// collection.
        /// </summary>
        public static int ListItemPriorities(MantisSqlConn conn, MantisPriorityColl mPriorities, bool bGetAll)
        {
            // Initial value only: the single return follows the assignment to 0, and every failure
            // leaves by exception.
            int num = 0x44d;

            // Procedure and parameter names are keys into GetDbResource, so renaming a procedure
            // means changing that resource, not these strings.
            SqlCommand sqlStoredProc = conn.CreateSqlStoredProc(conn.GetDbResource("ListItemPriorities"));

            SqlParameter parameter = new SqlParameter(conn.GetDbResource("ShowAllParam"), SqlDbType.Int);
            // The bool is converted to an int because the parameter is typed SqlDbType.Int.
            parameter.Value = BitAndIntConverter.ConvertToInt(bGetAll);
            sqlStoredProc.Parameters.Add(parameter);

            SqlDataReader reader = null;

            try
            {
                // SingleResult limits the reader to the first result set the procedure produces.
                reader = sqlStoredProc.ExecuteReader(CommandBehavior.SingleResult);

                while (reader.Read())
                {
                    // Columns are read by position: 0 is the ID, 1 the label and 2 a DbStatus
                    // value. GetInt32 and GetString throw on NULL, so these columns must never be
                    // NULL in the result.
                    MantisPriority pPriority = new MantisPriority(reader.GetInt32(0), reader.GetString(1), (DbStatus)reader.GetInt32(2));
                    mPriorities.Add(pPriority);
                }
                
                num = 0;
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, and the finally block still closes
                // the reader.
                throw;
            }
            finally
            {
                // The reader is still null when ExecuteReader itself threw, so it is checked
                // before closing.
                if ((reader != null) && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
            return num;
        }

        /// <summary>
        /// Sends the priority's ID and label with the acting user's ID, then maps the procedure's
        /// return value to a result code. A return of 0 gives 0, 0xC741 gives 0x3f1 and 0xC743
        /// gives 0x70c. 0xC742 or any other value gives 0x452. For example, a return of 0xC743
        /// yields 0x70c, and nothing on mPriority changes.
        /// </summary>
        public static int ModifyItemPriority(MantisSqlConn conn, int nAuthUID, MantisPriority mPriority)
        {
            int num = 0x44d;
            
            SqlCommand sqlStoredProc = conn.CreateSqlStoredProc(conn.GetDbResource("ModifyItemPriority"));

            SqlParameter parameter = new SqlParameter(conn.GetDbResource("PriorityIDParam"), SqlDbType.Int);
            parameter.Value = mPriority.ID;
            sqlStoredProc.Parameters.Add(parameter);

            // Size 0x80 caps the label at 128 characters when it is sent.
            SqlParameter parameter2 = new SqlParameter(conn.GetDbResource("LabelParam"), SqlDbType.NVarChar, 0x80);
            parameter2.Value = mPriority.Label;
            sqlStoredProc.Parameters.Add(parameter2);

            SqlParameter parameter3 = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
            parameter3.Value = nAuthUID;
            sqlStoredProc.Parameters.Add(parameter3);

            SqlParameter parameter4 = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
            // ReturnValue direction captures the procedure's RETURN integer, which is read after
            // execution below.
            parameter4.Direction = ParameterDirection.ReturnValue;
            sqlStoredProc.Parameters.Add(parameter4);

            try
            {
                // If execution throws, the exception propagates and the switch below never runs.
                sqlStoredProc.ExecuteNonQuery();
            }
            catch (Exception)
            {
                throw;
            }

            // The procedure's return values are translated into this library's codes rather than
            // passed through. A value with no case of its own falls to default.
            switch ((int)parameter4.Value)
            {
                case 0:
                    num = 0;
                    break;

                case 0xC741:
                    num = 0x3f1;
                    break;

                case 0xC743:
                    num = 0x70c;
                    break;

                // 0xC742 is listed beside default, so it yields the same code as any unlisted
                // value.
                case 0xC742:
                default:
                    num = 0x452;
                    break;
            }
            return num;
        }
        
        /// <summary>
        /// Inserts a priority from its label and the acting user's ID, and the new ID comes back
        /// through an output parameter. The return-code mapping matches ModifyItemPriority, except
        /// that the fallback code is 0x44e instead of 0x452.
        /// </summary>
        public static int AddItemPriority(MantisSqlConn conn, int nAuthUID, MantisPriority mPriority)
        {
            int num = 0x44d;

            SqlCommand sqlStoredProc = conn.CreateSqlStoredProc(conn.GetDbResource("AddItemPriority"));
            SqlParameter parameter = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
            parameter.Value = nAuthUID;
            sqlStoredProc.Parameters.Add(parameter);

            SqlParameter parameter2 = new SqlParameter(conn.GetDbResource("LabelParam"), SqlDbType.NVarChar, 0x80);
            parameter2.Value = mPriority.Label;
            sqlStoredProc.Parameters.Add(parameter2);

            SqlParameter parameter3 = new SqlParameter(conn.GetDbResource("PriorityIDParam"), SqlDbType.Int);
            // Output-only parameter with no input value. Its Value is only used when the procedure
            // returns 0.
            parameter3.Direction = ParameterDirection.Output;
            sqlStoredProc.Parameters.Add(parameter3);

            SqlParameter parameter4 = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
            parameter4.Direction = ParameterDirection.ReturnValue;
            sqlStoredProc.Parameters.Add(parameter4);

            try
            {
                sqlStoredProc.ExecuteNonQuery();
            }
            catch (Exception)
            {
                throw;
            }

            switch ((int)parameter4.Value)
            {
                case 0:
                    // The generated ID is written into the caller's object only on success, so on
                    // any other code mPriority.ID keeps whatever it held.
                    mPriority.ID = (int)parameter3.Value;
                    num = 0;
                    break;

                case 0xC741:
                    num = 0x3f1;
                    break;

                case 0xC743:
                    num = 0x70c;
                    break;

                case 0xC742:
                default:
                    num = 0x44e;
                    break;
            }
            return num;
        }
        
        /// <summary>
        /// Deletes a status by ID on behalf of nAuthUID. Unlike the status and priority edit
        /// methods, 0xC742 has its own mapping here, to 0x70b. Every other non-zero value except
        /// 0xC741 yields 0x44f.
        /// </summary>
        public static int DeleteItemStatus(MantisSqlConn conn, int nAuthUID, int nStatusID)
        {
            int num = 0x44d;

            SqlCommand sqlStoredProc = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteItemStatus"));
            SqlParameter parameter = new SqlParameter(conn.GetDbResource("StatusIDParam"), SqlDbType.Int);
            parameter.Value = nStatusID;
            sqlStoredProc.Parameters.Add(parameter);

            SqlParameter parameter2 = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
            parameter2.Value = nAuthUID;
            sqlStoredProc.Parameters.Add(parameter2);

            SqlParameter parameter3 = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
            parameter3.Direction = ParameterDirection.ReturnValue;
            sqlStoredProc.Parameters.Add(parameter3);

            try
            {
                sqlStoredProc.ExecuteNonQuery();
            }
            catch (Exception)
            {
                throw;
            }

            switch ((int)parameter3.Value)
            {
                case 0:
                    num = 0;
                    break;

                case 0xC741:
                    num = 0x3f1;
                    break;

                // Here 0xC742 is mapped on its own instead of sharing the default branch.
                case 0xC742:
                    num = 0x70b;
                    break;

                default:
                    num = 0x44f;
                    break;
            }
            return num;
        }

        /// <summary>
        /// Updates a status's label and meaning by ID, using the same return-code mapping as
        /// ModifyItemPriority. Both 0xC742 and unlisted values give 0x452.
        /// </summary>
        public static int ModifyItemStatus(MantisSqlConn conn, int nAuthUID, MantisStatus mStat)
        {
            int num = 0x44d;
            
            SqlCommand sqlStoredProc = conn.CreateSqlStoredProc(conn.GetDbResource("ModifyItemStatus"));
            
            SqlParameter parameter = new SqlParameter(conn.GetDbResource("StatusIDParam"), SqlDbType.Int);
            parameter.Value = mStat.ID;
            sqlStoredProc.Parameters.Add(parameter);

            SqlParameter parameter2 = new SqlParameter(conn.GetDbResource("LabelParam"), SqlDbType.NVarChar, 0x80);
            parameter2.Value = mStat.Label;
            sqlStoredProc.Parameters.Add(parameter2);

            SqlParameter parameter3 = new SqlParameter(conn.GetDbResource("StatusTypeParam"), SqlDbType.Int);
            // The ItemStatusType value is sent as its underlying integer to match the Int
            // parameter type.
            parameter3.Value = (int)mStat.StatusMeaning;
            sqlStoredProc.Parameters.Add(parameter3);

            SqlParameter parameter4 = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
            parameter4.Value = nAuthUID;
            sqlStoredProc.Parameters.Add(parameter4);

            SqlParameter parameter5 = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
            parameter5.Direction = ParameterDirection.ReturnValue;
            sqlStoredProc.Parameters.Add(parameter5);

            try
            {
                sqlStoredProc.ExecuteNonQuery();
            }
            catch (Exception)
            {
                throw;
            }

            switch ((int)parameter5.Value)
            {
                case 0:
                    num = 0;
                    break;

                case 0xC741:
                    num = 0x3f1;
                    break;

                case 0xC743:
                    num = 0x70c;
                    break;

                case 0xC742:
                default:
                    num = 0x452;
                    break;
            }
            return num;
        }

        /// <summary>
        /// Inserts a status from its label and meaning, and writes the generated ID into mStat only
        /// when the procedure returns 0. Other codes map as in AddItemPriority, with 0x44e as the
        /// fallback.
        /// </summary>
        public static int AddItemStatus(MantisSqlConn conn, int nAuthUID, MantisStatus mStat)
        {
            int num = 0x44d;
            
            SqlCommand sqlStoredProc = conn.CreateSqlStoredProc(conn.GetDbResource("AddItemStatus"));
            
            SqlParameter parameter = new SqlParameter(conn.GetDbResource("LabelParam"), SqlDbType.NVarChar, 0x80);
            parameter.Value = mStat.Label;
            sqlStoredProc.Parameters.Add(parameter);

            SqlParameter parameter2 = new SqlParameter(conn.GetDbResource("StatusTypeParam"), SqlDbType.Int);
            parameter2.Value = mStat.StatusMeaning;
            sqlStoredProc.Parameters.Add(parameter2);

            SqlParameter parameter3 = new SqlParameter(conn.GetDbResource("StatusIDParam"), SqlDbType.Int);
            parameter3.Direction = ParameterDirection.Output;
            sqlStoredProc.Parameters.Add(parameter3);

            SqlParameter parameter4 = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
            parameter4.Value = nAuthUID;
            sqlStoredProc.Parameters.Add(parameter4);

            SqlParameter parameter5 = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
            parameter5.Direction = ParameterDirection.ReturnValue;
            sqlStoredProc.Parameters.Add(parameter5);

            try
            {
                sqlStoredProc.ExecuteNonQuery();
            }
            catch (Exception)
            {
                throw;
            }

            switch ((int)parameter5.Value)
            {
                case 0:
                    // As in AddItemPriority, mStat.ID is left untouched unless the return value is
                    // 0.
                    mStat.ID = (int)parameter3.Value;
                    num = 0;
                    break;

                case 0xC741:
                    num = 0x3f1;
                    break;

                case 0xC743:
                    num = 0x70c;
                    break;

                case 0xC742:
                default:
                    num = 0x44e;
                    break;
            }
            return num;
        }
        
        /// <summary>
        /// Appends every status row to mStats without clearing it, and returns 0 once all rows are
        /// read. Failures propagate as exceptions, so no other code is ever returned.
        /// </summary>
        public static int ListItemStatuses(MantisSqlConn conn, MantisStatusColl mStats, bool bGetAll)
        {
            int num = 0x44d;

            SqlCommand sqlStoredProc = conn.CreateSqlStoredProc(conn.GetDbResource("ListItemStatuses"));

            SqlParameter parameter = new SqlParameter(conn.GetDbResource("ShowAllParam"), SqlDbType.Int);
            parameter.Value = BitAndIntConverter.ConvertToInt(bGetAll);
            sqlStoredProc.Parameters.Add(parameter);

            SqlDataReader reader = null;

            try
            {
                reader = sqlStoredProc.ExecuteReader(CommandBehavior.SingleResult);

                while (reader.Read())
                {
                    // Column 3 holds the ItemStatusType, after the same ID, label and DbStatus
                    // columns used for priorities.
                    MantisStatus mStat = new MantisStatus(reader.GetInt32(0), reader.GetString(1), (DbStatus)reader.GetInt32(2), (ItemStatusType)reader.GetInt32(3));
                    mStats.Add(mStat);
                }
                
                num = 0;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if ((reader != null) && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
            return num;
        }
        
        /// <summary>
        /// Reads one project's categories for nAuthUID into mCats, then maps the return value: 0
        /// gives 0, 0xC741 gives 0x3f1 and anything else gives 0x451. Rows are appended as they are
        /// read, so mCats may already hold rows even when the returned code is not 0.
        /// </summary>
        public static int ListCategories(MantisSqlConn conn, int nAuthUID, int nProjectID, MantisCategoryColl mCats)
        {
            int num = 0x44d;
            
            SqlCommand sqlStoredProc = conn.CreateSqlStoredProc(conn.GetDbResource("ListCategories"));

            SqlParameter parameter = new SqlParameter(conn.GetDbResource("ProjectIDParam"), SqlDbType.Int);
            parameter.Value = nProjectID;
            sqlStoredProc.Parameters.Add(parameter);

            SqlParameter parameter2 = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
            parameter2.Value = nAuthUID;
            sqlStoredProc.Parameters.Add(parameter2);

            // This value is read only after the reader is closed, because SqlClient fills return
            // and output parameter values only once the reader is closed.
            SqlParameter parameter3 = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
            parameter3.Direction = ParameterDirection.ReturnValue;
            sqlStoredProc.Parameters.Add(parameter3);

            SqlDataReader reader = null;

            try
            {
                reader = sqlStoredProc.ExecuteReader(CommandBehavior.SingleResult);

                while (reader.Read())
                {
                    // Column 2 goes into the second constructor argument and column 1 into the
                    // third, so the column order differs from the constructor's argument order.
                    // Columns 3 to 7 follow in sequence, and each must be non-NULL for these typed
                    // getters.
                    MantisCategory pCategory = new MantisCategory(reader.GetInt32(0), reader.GetInt32(2), reader.GetString(1), reader.GetInt32(3), reader.GetString(4), reader.GetInt32(5), reader.GetString(6), reader.GetString(7));
                    mCats.Add(pCategory);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if ((reader != null) && !reader.IsClosed)
                {
                    reader.Close();
                }
            }

            // The finally block has already closed the reader; read while it was open, this value
            // would not yet be set.
            switch ((int)parameter3.Value)
            {
                case 0:
                    num = 0;
                    break;

                case 0xC741:
                    num = 0x3f1;
                    break;

                default:
                    num = 0x451;
                    break;
            }
            return num;
        }
        
        /// <summary>
        /// Fetches one category into mCat. mCat is set to null first, so it holds a definite value
        /// on every path, including an exception. A return of 0 with no row gives 0x76D rather than
        /// 0, so a caller can tell a missing category from a failed call. 0xC741 gives 0x3f1, and
        /// other values give 0x451.
        /// </summary>
        public static int ListCategory(MantisSqlConn conn, int nAuthUID, int nProjectID, int nCategoryID, out MantisCategory mCat)
        {
            int num = 0x44d;

            mCat = null;

            SqlCommand sqlStoredProc = conn.CreateSqlStoredProc(conn.GetDbResource("ListCategory"));

            SqlParameter parameter = new SqlParameter(conn.GetDbResource("ProjectIDParam"), SqlDbType.Int);
            parameter.Value = nProjectID;
            sqlStoredProc.Parameters.Add(parameter);

            SqlParameter parameter2 = new SqlParameter(conn.GetDbResource("CategoryIDParam"), SqlDbType.Int);
            parameter2.Value = nCategoryID;
            sqlStoredProc.Parameters.Add(parameter2);

            SqlParameter parameter3 = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
            parameter3.Value = nAuthUID;
            sqlStoredProc.Parameters.Add(parameter3);

            SqlParameter parameter4 = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
            parameter4.Direction = ParameterDirection.ReturnValue;
            sqlStoredProc.Parameters.Add(parameter4);

            SqlDataReader reader = null;

            try
            {
                // SingleRow lets the provider stop after the first row; only that row is read
                // here.
                reader = sqlStoredProc.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);

                // Read returns false on an empty result, which leaves mCat null.
                if (reader.Read() && reader.HasRows)
                {
                    mCat = new MantisCategory(reader.GetInt32(0), reader.GetInt32(2), reader.GetString(1), reader.GetInt32(3), reader.GetString(4), reader.GetInt32(5), reader.GetString(6), reader.GetString(7));
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if ((reader != null) && !reader.IsClosed)
                {
                    reader.Close();
                }
            }

            switch ((int)parameter4.Value)
            {
                case 0:
                    // Example: the procedure returns 0 but produces no row for nCategoryID, so
                    // mCat is still null and the result is 0x76D, not 0.
                    num = (mCat != null) ? 0 : 0x76D;
                    break;

                case 0xC741:
                    num = 0x3f1;
                    break;

                default:
                    num = 0x451;
                    break;
            }
            return num;
        }
        
        /// <summary>
        /// Deletes a category of a project. A return of 0 maps to 0, 0xC741 to 0x3f1 and everything
        /// else to 0x44f, the same fallback as DeleteItemStatus.
        /// </summary>
        public static int DeleteCategory(MantisSqlConn conn, int nAuthUID, int nProjectID, int nCategoryID)
        {
            int num = 0x44d;
            
            SqlCommand sqlStoredProc = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteCategory"));
            
            SqlParameter parameter = new SqlParameter(conn.GetDbResource("ProjectIDParam"), SqlDbType.Int);
            parameter.Value = nProjectID;
            sqlStoredProc.Parameters.Add(parameter);

            SqlParameter parameter2 = new SqlParameter(conn.GetDbResource("CategoryIDParam"), SqlDbType.Int);
            parameter2.Value = nCategoryID;
            sqlStoredProc.Parameters.Add(parameter2);

            SqlParameter parameter3 = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
            parameter3.Value = nAuthUID;
            sqlStoredProc.Parameters.Add(parameter3);

            SqlParameter parameter4 = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
            parameter4.Direction = ParameterDirection.ReturnValue;
            sqlStoredProc.Parameters.Add(parameter4);

            try
            {
                sqlStoredProc.ExecuteNonQuery();
            }
            catch (Exception)
            {
                throw;
            }

            switch ((int)parameter4.Value)
            {
                case 0:
                    num = 0;
                    break;

                case 0xC741:
                    num = 0x3f1;
                    break;

                default:
                    num = 0x44f;
                    break;
            }
            return num;
        }

        /// <summary>
        /// Inserts a category from its label, project and optional developer and resolver IDs, then
        /// copies the output ID into mCat on success. Return values 0xC8CE and 0xC8CF map to 0x57e
        /// and 0x57f, 0xC741 maps to 0x3f1, and other values map to 0x44e.
        /// </summary>
        public static int AddCategory(MantisSqlConn conn, int nAuthUID, MantisCategory mCat)
        {
            int num = 0x44d;
            
            SqlCommand sqlStoredProc = conn.CreateSqlStoredProc(conn.GetDbResource("AddCategory"));
            
            SqlParameter parameter = new SqlParameter(conn.GetDbResource("LabelParam"), SqlDbType.NVarChar, 0x80);
            parameter.Value = mCat.Label;
            sqlStoredProc.Parameters.Add(parameter);

            SqlParameter parameter2 = new SqlParameter(conn.GetDbResource("ProjectIDParam"), SqlDbType.Int);
            parameter2.Value = mCat.ProjectID;
            sqlStoredProc.Parameters.Add(parameter2);

            // A DeveloperID of 0 leaves this parameter off the call entirely instead of sending 0.
            // ResolverID below follows the same rule.
            if (mCat.DeveloperID != 0)
            {
                SqlParameter parameter3 = new SqlParameter(conn.GetDbResource("UIDParam"), SqlDbType.Int);
                parameter3.Value = mCat.DeveloperID;
                sqlStoredProc.Parameters.Add(parameter3);
            }

            if (mCat.ResolverID != 0)
            {
                SqlParameter parameter4 = new SqlParameter(conn.GetDbResource("ResolverUIDParam"), SqlDbType.Int);
                parameter4.Value = mCat.ResolverID;
                sqlStoredProc.Parameters.Add(parameter4);
            }

            SqlParameter parameter5 = new SqlParameter(conn.GetDbResource("CategoryIDParam"), SqlDbType.Int);
            parameter5.Direction = ParameterDirection.Output;
            sqlStoredProc.Parameters.Add(parameter5);

            SqlParameter parameter6 = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
            parameter6.Value = nAuthUID;
            sqlStoredProc.Parameters.Add(parameter6);

            SqlParameter parameter7 = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
            parameter7.Direction = ParameterDirection.ReturnValue;
            sqlStoredProc.Parameters.Add(parameter7);

            try
            {
                sqlStoredProc.ExecuteNonQuery();
            }
            catch (Exception)
            {
                throw;
            }

            switch ((int)parameter7.Value)
            {
                case 0:
                    // The ID is written back only when the procedure returns 0.
                    mCat.ID = (int)parameter5.Value;
                    num = 0;
                    break;

                case 0xC8CE:
                    num = 0x57e;
                    break;

                case 0xC741:
                    num = 0x3f1;
                    break;

                case 0xC8CF:
                    num = 0x57f;
                    break;

                default:
                    num = 0x44e;
                    break;
            }
            return num;
        }
        
        /// <summary>
        /// Updates a category by ID with the same optional developer and resolver parameters as
        /// AddCategory, plus the project ID. It recognises the most return values of any method
        /// here: 0xC8C9, 0xC8CE, 0xC7A4, 0xC741 and 0xCA5A each have their own code. Unlisted
        /// values give 0x452.
        /// </summary>
        public static int ModifyCategory(MantisSqlConn conn, int nAuthUID, MantisCategory mCat)
        {
            int num = 0x44d;

            SqlCommand sqlStoredProc = conn.CreateSqlStoredProc(conn.GetDbResource("ModifyCategory"));

            SqlParameter parameter = new SqlParameter(conn.GetDbResource("CategoryIDParam"), SqlDbType.Int);
            parameter.Value = mCat.ID;
            sqlStoredProc.Parameters.Add(parameter);

            SqlParameter parameter2 = new SqlParameter(conn.GetDbResource("LabelParam"), SqlDbType.NVarChar, 0x80);
            parameter2.Value = mCat.Label;
            sqlStoredProc.Parameters.Add(parameter2);

            // Same omission rule as AddCategory: a zero ID means the parameter is not sent.
            if (mCat.DeveloperID != 0)
            {
                SqlParameter parameter3 = new SqlParameter(conn.GetDbResource("UIDParam"), SqlDbType.Int);
                parameter3.Value = mCat.DeveloperID;
                sqlStoredProc.Parameters.Add(parameter3);
            }

            if (mCat.ResolverID != 0)
            {
                SqlParameter parameter4 = new SqlParameter(conn.GetDbResource("ResolverUIDParam"), SqlDbType.Int);
                parameter4.Value = mCat.ResolverID;
                sqlStoredProc.Parameters.Add(parameter4);
            }

            SqlParameter parameter5 = new SqlParameter(conn.GetDbResource("ProjectIDParam"), SqlDbType.Int);
            parameter5.Value = mCat.ProjectID;
            sqlStoredProc.Parameters.Add(parameter5);

            SqlParameter parameter6 = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
            parameter6.Value = nAuthUID;
            sqlStoredProc.Parameters.Add(parameter6);

            SqlParameter parameter7 = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
            parameter7.Direction = ParameterDirection.ReturnValue;
            sqlStoredProc.Parameters.Add(parameter7);

            try
            {
                sqlStoredProc.ExecuteNonQuery();
            }
            catch (Exception)
            {
                throw;
            }

            switch ((int)parameter7.Value)
            {
                case 0:
                    num = 0;
                    break;

                case 0xC8C9:
                    num = 0x579;
                    break;

                case 0xC8CE:
                    num = 0x57e;
                    break;

                case 0xC7A4:
                    num = 0x454;
                    break;

                case 0xC741:
                    num = 0x3f1;
                    break;

                case 0xCA5A:
                    num = 0x70a;
                    break;

                default:
                    num = 0x452;
                    break;
            }
            return num;
        }

        /// <summary>
        /// Inserts a milestone from its name, description, optional goal date and project ID. No
        /// output parameter is bound, so mStone.ID is not updated. A return of 0 maps to 0, 0xC741
        /// to 0x3f1, 0xC8CF to 0x57f and other values to 0x44e.
        /// </summary>
        public static int AddMilestone(MantisSqlConn conn, int nAuthUID, MantisMilestone mStone)
        {
            int num = 0x44d;
            
            SqlCommand sqlStoredProc = conn.CreateSqlStoredProc(conn.GetDbResource("AddMilestone"));
            
            SqlParameter parameter = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
            parameter.Value = nAuthUID;
            sqlStoredProc.Parameters.Add(parameter);

            SqlParameter parameter2 = new SqlParameter(conn.GetDbResource("NameParam"), SqlDbType.NVarChar, 0x80);
            parameter2.Value = mStone.Name;
            sqlStoredProc.Parameters.Add(parameter2);

            // The description is capped at 256 characters, twice the 128 allowed for the name.
            SqlParameter parameter3 = new SqlParameter(conn.GetDbResource("DescriptionParam"), SqlDbType.NVarChar, 0x100);
            parameter3.Value = mStone.Description;
            sqlStoredProc.Parameters.Add(parameter3);

            // A date that MantisDate.IsEmptyDate reports as empty is not sent at all. The list
            // methods turn a NULL goal date back into EmptyDate.
            if (!MantisDate.IsEmptyDate(mStone.GoalDate))
            {
                SqlParameter parameter4 = new SqlParameter(conn.GetDbResource("GoalDateParam"), SqlDbType.DateTime);
                // Stored as UTC, and the list methods convert it back with ToLocalTime, so the two
                // conversions form a round trip. Example: 10:00 local time at UTC+2 is stored as
                // 08:00 and read back as 10:00 on a machine in the same zone.
                parameter4.Value = mStone.GoalDate.ToUniversalTime();
                sqlStoredProc.Parameters.Add(parameter4);
            }

            SqlParameter parameter5 = new SqlParameter(conn.GetDbResource("ProjectIDParam"), SqlDbType.Int);
            parameter5.Value = mStone.ProjectID;
            sqlStoredProc.Parameters.Add(parameter5);

            SqlParameter parameter6 = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
            parameter6.Direction = ParameterDirection.ReturnValue;
            sqlStoredProc.Parameters.Add(parameter6);

            try
            {
                sqlStoredProc.ExecuteNonQuery();
            }
            catch (Exception)
            {
                throw;
            }

            switch ((int)parameter6.Value)
            {
                case 0:
                    num = 0;
                    break;

                case 0xC741:
                    num = 0x3f1;
                    break;

                case 0xC8CF:
                    num = 0x57f;
                    break;

                default:
                    num = 0x44e;
                    break;
            }
            return num;
        }
        
        /// <summary>
        /// Lists one project's milestones into mStones, appending without clearing. It maps the
        /// return value after the reader is closed: 0 gives 0, 0xC741 gives 0x3f1 and other values
        /// give 0x451.
        /// </summary>
        public static int ListMilestones(MantisSqlConn conn, int nAuthUID, int nProjectID, MantisMilestoneColl mStones)
        {
            int num = 0x44d;
            SqlDataReader reader = null;
            
            SqlCommand sqlStoredProc = conn.CreateSqlStoredProc(conn.GetDbResource("ListMilestones"));
            
            SqlParameter parameter = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
            parameter.Value = nAuthUID;
            sqlStoredProc.Parameters.Add(parameter);

            SqlParameter parameter2 = new SqlParameter(conn.GetDbResource("ProjectIDParam"), SqlDbType.Int);
            parameter2.Value = nProjectID;
            sqlStoredProc.Parameters.Add(parameter2);

            SqlParameter parameter3 = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
            parameter3.Direction = ParameterDirection.ReturnValue;
            sqlStoredProc.Parameters.Add(parameter3);

            try
            {
                reader = sqlStoredProc.ExecuteReader(CommandBehavior.SingleResult);

                while (reader.Read())
                {
                    int nMilestoneId = reader.GetInt32(0);
                    string sName = reader.GetString(1);
                    string sDesc = reader.GetString(2);
                    
                    DateTime dtGoalDate;
                    // The goal date column may be NULL, and GetDateTime throws on NULL, so the
                    // indexer is checked against DBNull first.
                    if (reader[3] == DBNull.Value)
                    {
                        dtGoalDate = MantisDate.EmptyDate();
                    }
                    else
                    {
                        // SqlClient returns the value with DateTimeKind.Unspecified, and
                        // ToLocalTime treats Unspecified as UTC. That matches how AddMilestone
                        // stores the date.
                        dtGoalDate = reader.GetDateTime(3).ToLocalTime();
                    }
                    
                    // Column 4 is an integer converted to bool. The project ID comes from the
                    // argument, not from the row.
                    MantisMilestone milestone = new MantisMilestone(nMilestoneId, sName, sDesc, dtGoalDate, BitAndIntConverter.ConvertToBool(reader.GetInt32(4)), nProjectID);
                    mStones.Add(milestone);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if ((reader != null) && !reader.IsClosed)
                {
                    reader.Close();
                }
            }

            switch ((int)parameter3.Value)
            {
                case 0:
                    num = 0;
                    break;

                case 0xC741:
                    num = 0x3f1;
                    break;

                default:
                    num = 0x451;
                    break;
            }
            return num;
        }
        
        /// <summary>
        /// Fetches one milestone by project and ID into mStone, reading columns the same way as
        /// ListMilestones. mStone is set to null first. A return of 0 with no row gives 0x709,
        /// which differs from the 0x76D that ListCategory uses for the same case.
        /// </summary>
        public static int ListMilestone(MantisSqlConn conn, int nAuthUID, int nProjectID, int nMilestoneID, out MantisMilestone mStone)
        {
            int num = 0x44d;

            mStone = null;
            
            SqlCommand sqlStoredProc = conn.CreateSqlStoredProc(conn.GetDbResource("ListMilestone"));
            
            SqlParameter parameter = new SqlParameter(conn.GetDbResource("AuthUIDParam"), SqlDbType.Int);
            parameter.Value = nAuthUID;
            sqlStoredProc.Parameters.Add(parameter);

            SqlParameter parameter2 = new SqlParameter(conn.GetDbResource("ProjectIDParam"), SqlDbType.Int);
            parameter2.Value = nProjectID;
            sqlStoredProc.Parameters.Add(parameter2);

            SqlParameter parameter3 = new SqlParameter(conn.GetDbResource("MilestoneIDParam"), SqlDbType.Int);
            parameter3.Value = nMilestoneID;
            sqlStoredProc.Parameters.Add(parameter3);

            SqlParameter parameter4 = new SqlParameter(conn.GetDbResource("ErrvalParam"), SqlDbType.Int);
            parameter4.Direction = ParameterDirection.ReturnValue;
            sqlStoredProc.Parameters.Add(parameter4);

            SqlDataReader reader = null;

            try
            {
                reader = sqlStoredProc.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);

                // Read returns false on an empty result, which leaves mStone null.
                if (reader.Read() && reader.HasRows)
                {
                    int nMilestoneId = reader.GetInt32(0);
                    string sName = reader.GetString(1);
                    string sDesc = reader.GetString(2);

                    DateTime dtGoalDate;
                    if (reader[3] == DBNull.Value)
                    {
                        dtGoalDate = MantisDate.EmptyDate();
                    }
                    else
                    {
                        dtGoalDate = reader.GetDateTime(3).ToLocalTime();
                    }

                    mStone = new MantisMilestone(nMilestoneId, sName, sDesc, dtGoalDate, BitAndIntConverter.ConvertToBool(reader.GetInt32(4)), nProjectID);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if ((reader != null) && !reader.IsClosed)
                {
                    reader.Close();
                }
            }

            switch ((int)parameter4.Value)
            {
                case 0:
                    // Example: the procedure returns 0 with an empty result, so mStone is still
                    // null and the result is 0x709 rather than 0.
                    num = (mStone != null) ? 0 : 0x709;
                    break;

                case 0xC741:
                    num = 0x3f1;
                    break;

                default:
                    num = 0x451;
                    break;
            }
            return num;
        }
    }
}
