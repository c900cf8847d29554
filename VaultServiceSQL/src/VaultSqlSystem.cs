/*
 * Static database helpers that run SQL Server stored procedures or text commands through a
 * VaultSqlConn and turn the results into Vault objects and integer status codes. Nearly every
 * method follows one pattern: log a start message, build a SqlCommand whose procedure and
 * parameter names mostly come from conn.GetDbResource, execute it inside try/catch, map the
 * outcome to VE_SUCCESS or a numeric failure code, then log a finish message. Some methods throw
 * VaultDbException or VaultRSAKeyException instead of returning a code. Multi-statement writes use
 * the connection's begin, commit and rollback transaction calls, and the only shared state is the
 * static string pair given to VaultCrypto for external source passwords.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using VaultLib;
using VaultServiceBase;
using System.Data.SqlClient;

namespace VaultServiceSQL
{
    /// <summary>
    /// All members are static and the constructor is empty, so callers work through the static
    /// methods, passing the open VaultSqlConn each time.
    /// </summary>
    public class VaultSqlSystem : VaultSqlBase
    {
        /// <summary>
        /// Initialisation vector handed to VaultCrypto together with cryptokey:
        /// AddOrEditExternalSource encrypts with the pair and ListExternalSources decrypts with it,
        /// so both strings must stay the same for stored values to read back.
        /// </summary>
        static private string initvector = "REPLACE_WITH_INIT_VECTOR";
        static private string cryptokey = "REPLACE_WITH_CRYPTO_KEY";

        public VaultSqlSystem()
        {
        }

        /// <summary>
        /// Reads the key text with ExecuteScalar, which takes the first column of the first row. On
        /// success strRSAKey receives that text, or null if no row came back, and VE_SUCCESS is
        /// returned. A database error, or a DBNull value whose cast to string throws, is logged and
        /// returns 1102 with strRSAKey left as it was.
        /// </summary>
        static public int GetRSAKey(VaultSqlConn conn, ref string strRSAKey)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            // Kept as the failure code so that the null-connection branch below throws with it.
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;
            if (conn != null)
            {
                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetRSAKey"));
                try
                {
                    strRSAKey = (string)cmd.ExecuteScalar();
                    nStat = VaultErrorCodes.VE_SUCCESS;
                }
                catch (Exception oEx)
                {
                    nStat = 1102;
                    conn.LogException(oEx);
                }
            }
            else
            {
                // A null connection is signalled by an exception rather than by a status, so
                // callers must be ready to catch VaultDbException here.
                throw new VaultDbException(nStat);
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;
        }

        /// <summary>
        /// Produces the public half of an RSA key in RSACryptoServiceProvider's XML format. strKey
        /// is a ref so that, when it arrives null or empty, the full key fetched by GetRSAKey is
        /// handed back to the caller too and later calls can skip the lookup. Both failure paths
        /// log and then throw VaultRSAKeyException: 1003 when the provider cannot be created, 1004
        /// when the key text cannot be loaded or exported. A normal return is always VE_SUCCESS.
        /// </summary>
        static public int GetRSAPublicKey(VaultSqlConn conn, ref string strKey, ref string strRSAPubKey)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = VaultErrorCodes.VE_SUCCESS;
            bool bSuccess = true;
            // If this lookup fails, strKey stays empty or null, so FromXmlString below throws and
            // the method ends with the 1004 exception rather than returning 1102.
            if (strKey == null || strKey.Length == 0)
                nStat = GetRSAKey(conn, ref strKey);
            RSACryptoServiceProvider Key = null;
            try
            {
                Key = VaultRSACryptoFactory.CreateRSACryptoServiceProvider(true, -1);
            }
            catch (Exception oEx)
            {
                conn.LogException(oEx);
                bSuccess = false;
                nStat = 1003;
                throw new VaultRSAKeyException(nStat);
            }
            if (bSuccess)
            {
                try
                {
                    Key.FromXmlString(strKey);
                    // Passing false exports only the modulus and exponent, so the private
                    // parameters loaded from strKey never reach strRSAPubKey.
                    strRSAPubKey = Key.ToXmlString(false);
                    nStat = VaultErrorCodes.VE_SUCCESS;
                }
                catch (Exception oEx)
                {
                    conn.LogException(oEx);
                    nStat = 1004;
                    throw new VaultRSAKeyException(nStat);
                }
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;
        }

        /// <summary>
        /// Fetches the stored account row for a login attempt. It fills vu from the single result
        /// row, returns the stored password hash in strDbHashPwd, and returns the attempt count
        /// from an output parameter. Both out values are reset first, so they hold an empty string
        /// and 0 on every failure path. Returns VLTERR_SQL_EXCEPTION for a null connection,
        /// VE_SUCCESS when a row was read, and VE_LOGIN_FAILED both when no row matches and when
        /// the query throws; in the second case the exception is only logged. vu must be non-null
        /// whenever a row can come back.
        /// </summary>
        static public int GetLoginInfo(VaultSqlConn conn, string strLogin, string strHostname, string strSessionID, VaultUser vu,
            out string strDbHashPwd, out int nAttempts)
        {
            nAttempts = 0;
            strDbHashPwd = string.Empty;
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;
            if (conn == null)
                return nStat;
            // The start and finish messages are written only at log level 1, while the step
            // messages in between are logged at any level.
            int nLogLevel = conn.GetLogLevel();
            if (nLogLevel == 1)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");

            nStat = VaultErrorCodes.VE_LOGIN_FAILED;
            // Every call that has a connection pauses 7 ms here, before the procedure is built,
            // whether or not the login later matches.
            Thread.Sleep(7);
            SqlCommand cmt = conn.CreateSqlStoredProc(conn.GetDbResource("GetLoginInfo"));
            conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "Created GetLoginInfo stored procedure.");
            // Adding the in params.
            SqlParameter pLogin = new SqlParameter(conn.GetDbResource("LoginParam"), SqlDbType.NVarChar, DatabaseConstants.cMaxLogin);
            pLogin.Value = strLogin;
            cmt.Parameters.Add(pLogin);
            SqlParameter pHostname = new SqlParameter(conn.GetDbResource("HostnameParam"), SqlDbType.NVarChar, DatabaseConstants.cMaxComputerName);
            pHostname.Value = strHostname;
            cmt.Parameters.Add(pHostname);
            SqlParameter pSessionID = new SqlParameter(conn.GetDbResource("SessionIDParam"), SqlDbType.NVarChar, DatabaseConstants.cSessionIDSize);
            pSessionID.Value = strSessionID;
            cmt.Parameters.Add(pSessionID);
            // Adding the out param.
            SqlParameter pAttempts = new SqlParameter(conn.GetDbResource("AttemptsParam"), SqlDbType.Int);
            // Because the direction is Output, pAttempts.Value holds the procedure's value once
            // the command's results have been consumed; it is read further down.
            pAttempts.Value = nAttempts;
            pAttempts.Direction = ParameterDirection.Output;
            cmt.Parameters.Add(pAttempts);

            
            SqlDataReader reader = null;
            try
            {
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "Running GetLoginInfo stored procedure.");
                // SingleRow tells the provider that only the first row is needed, so further
                // matching rows are not read.
                reader = cmt.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
                if (reader != null && reader.Read())
                {
                    conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "Reading results from GetLoginInfo stored procedure.");
                    // Columns are read by position: 0 user id, 1 hash, 2 login, 3 name, 4 email, 5
                    // description, 6 and 9 Int16 values cast to the enums, 7 domain; column 8 is
                    // not read. A DBNull in any string column makes GetString throw, which lands
                    // in the catch with the status still VE_LOGIN_FAILED while the fields read
                    // before it stay set on vu.
                    vu.UserID = reader.GetInt32(0);
                    strDbHashPwd = reader.GetString(1);
                    vu.Login = reader.GetString(2);
                    vu.Name = reader.GetString(3);
                    vu.Email = reader.GetString(4);
                    vu.Description = reader.GetString(5);
                    vu.AuthType = (UserAuthType)reader.GetInt16(6);
                    vu.AuthDomain = reader.GetString(7);
                    vu.UserType = (VaultUserType)reader.GetInt16(9);
                    conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "Setting success code after calling GetLoginInfo stored procedure.");
                    nStat = VaultErrorCodes.VE_SUCCESS;
                }
                else
                {
                    nStat = VaultErrorCodes.VE_LOGIN_FAILED;
                }
            }
            catch (Exception e)
            {
                conn.LogException(e);
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }
            // A SqlCommand's output parameter values are filled in only after its reader is
            // closed. The attempt count is therefore read here, after the finally block, and only
            // for a successful lookup.
            if (nStat == VaultErrorCodes.VE_SUCCESS)
            {
                // A DBNull attempt count leaves nAttempts at 0 and only writes a log line.
                if (pAttempts.Value != null && pAttempts.Value != DBNull.Value)
                    nAttempts = (int)pAttempts.Value;
                else
                    conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "pAttempts.Value was null.");
            }
            if (nLogLevel == 1)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;
        }

        /// <summary>
        /// Sends the login and the password digest to the Login procedure. When the first column of
        /// its first row is a non-null GUID, that value is stored in gSession; on every other path
        /// gSession is left untouched. Status is VE_LOGIN_FAILED when no row or a null value comes
        /// back, 1109 when execution or reading throws, and VLTERR_SQL_EXCEPTION for a null
        /// connection.
        /// </summary>
        static public int LoginUser(VaultSqlConn conn, string strLogin, string strDbHashPwd, ref Guid gSession)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;
            if (conn != null)
            {
                nStat = VaultErrorCodes.VE_LOGIN_FAILED;
                SqlCommand cmt = conn.CreateSqlStoredProc(conn.GetDbResource("Login"));
                // Adding the in params.
                SqlParameter pLogin = new SqlParameter(conn.GetDbResource("LoginParam"), SqlDbType.NVarChar, DatabaseConstants.cMaxLogin);
                pLogin.Value = strLogin;
                cmt.Parameters.Add(pLogin);
                SqlParameter pHashPwd = new SqlParameter(conn.GetDbResource("PasswordParam"), SqlDbType.NVarChar, DatabaseConstants.cMaxPasswordDigest);
                pHashPwd.Value = strDbHashPwd;
                cmt.Parameters.Add(pHashPwd);

                SqlDataReader reader = null;
                try
                {
                    reader = cmt.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
                    if (reader.Read() && !reader.IsDBNull(0))
                    {
                        gSession = reader.GetGuid(0);
                        nStat = VaultErrorCodes.VE_SUCCESS;
                    }
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nStat = 1109;
                }
                finally
                {
                    if (reader != null && !reader.IsClosed)
                        reader.Close();
                }
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;
        }

        /// <summary>
        /// Registers a session id for a user through the AddSession procedure and reports the
        /// procedure's RETURN value: 0 gives VE_SUCCESS and anything else gives 1103. An exception
        /// is logged and also gives 1103, so the starting 1100 is replaced once execution is
        /// reached. strSession must be non-null, because its Length is read before any check.
        /// </summary>
        static public int AddSession(VaultSqlConn conn, int nUserID, string strSession)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nAns = 1100;
            SqlCommand pc = conn.CreateSqlStoredProc(conn.GetDbResource("AddSession"));
            SqlParameter pSession = new SqlParameter(conn.GetDbResource("SessionIDParam"), SqlDbType.NVarChar, DatabaseConstants.cSessionIDSize);
            // Ids longer than cSessionIDSize are cut to that length rather than rejected; with a
            // size of 32, a 40-character id keeps its first 32 characters. DeleteSession truncates
            // the same way, so both methods send the same value for the same long id.
            pSession.Value = (strSession.Length <= DatabaseConstants.cSessionIDSize) ? strSession : strSession.Substring(0, DatabaseConstants.cSessionIDSize);
            pc.Parameters.Add(pSession);
            SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
            pUserID.Value = nUserID;
            pc.Parameters.Add(pUserID);
            // ReturnValue direction captures the integer the procedure passes to RETURN, which is
            // available in pRetVal.Value after ExecuteNonQuery completes.
            SqlParameter pRetVal = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
            pRetVal.Direction = ParameterDirection.ReturnValue;
            pc.Parameters.Add(pRetVal);
            try
            {
                pc.ExecuteNonQuery();
                if ((int)pRetVal.Value == 0)
                    nAns = VaultErrorCodes.VE_SUCCESS;
                else
                    nAns = 1103;
            }
            catch (Exception e)
            {
                conn.LogException(e);
                nAns = 1103;
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nAns;
        }

        /// <summary>
        /// Removes one session through the DeleteSession procedure. Unlike AddSession, an exception
        /// is not passed to LogException; it is kept and its message is folded into a warning. A
        /// nonzero RETURN value and an exception both give 1106. Any non-success then produces a
        /// warning built from the DeleteSessionError resource, with the session id as {0} and the
        /// exception message, or an empty string, as {1}.
        /// </summary>
        static public int DeleteSession(VaultSqlConn conn, string strSession)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nAns = VltErr.VLTERR_SQL_EXCEPTION;
            Exception exception = null;
            if (conn != null)
            {
                SqlCommand cmt = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteSession"));
                // A timeout of 2147483547 seconds, the same value that CleanSessions and
                // CleanLoginAttempts write in decimal. It lets the delete run far longer than the
                // 30-second default command timeout.
                cmt.CommandTimeout = 0x7fffff9b;
                SqlParameter pSession = new SqlParameter(conn.GetDbResource("SessionIDParam"), SqlDbType.NVarChar, DatabaseConstants.cSessionIDSize);
                pSession.Value = (strSession.Length <= DatabaseConstants.cSessionIDSize) ? strSession : strSession.Substring(0, DatabaseConstants.cSessionIDSize);
                cmt.Parameters.Add(pSession);
                SqlParameter pRetVal = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
                pRetVal.Direction = ParameterDirection.ReturnValue;
                cmt.Parameters.Add(pRetVal);

                try
                {
                    cmt.ExecuteNonQuery();
                    if ((int)pRetVal.Value == 0)
                        nAns = VaultErrorCodes.VE_SUCCESS;
                    else
                        nAns = 1106;
                }
                catch (Exception e)
                {
                    exception = e;
                    nAns = 1106;
                }
            }
            if (nAns != VaultErrorCodes.VE_SUCCESS)
            {
                string errorMessage = String.Format(VaultServiceSQLSystem.GetResourceString("DeleteSessionError"), strSession, (exception == null) ? String.Empty : exception.Message);
                conn.LogMessage(VaultLogEntryType.WARNING_MESSAGE, errorMessage);
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nAns;
        }

        /// <summary>
        /// Runs the CleanSessions procedure, which takes no input, and reports its RETURN value: 0
        /// is VE_SUCCESS, while a nonzero value or an exception is 1106. Failures are reported only
        /// as a warning from the CleanSessionsError resource. Its {0} receives the exception
        /// message, or an empty string when the procedure itself returned nonzero.
        /// </summary>
        static public int CleanSessions(VaultSqlConn conn)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nAns = VltErr.VLTERR_SQL_EXCEPTION;
            Exception exception = null;
            if (conn != null)
            {
                SqlCommand cmt = conn.CreateSqlStoredProc(conn.GetDbResource("CleanSessions"));
                cmt.CommandTimeout = 2147483547;
                SqlParameter pRetVal = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
                pRetVal.Direction = ParameterDirection.ReturnValue;
                cmt.Parameters.Add(pRetVal);
                try
                {
                    cmt.ExecuteNonQuery();
                    if ((int)pRetVal.Value == 0)
                        nAns = VaultErrorCodes.VE_SUCCESS;
                    else
                        nAns = 1106;
                }
                catch (Exception e)
                {
                    nAns = 1106;
                    exception = e;
                }
            }
            if (nAns != VaultErrorCodes.VE_SUCCESS)
            {
                string errorMessage = String.Format(VaultServiceSQLSystem.GetResourceString("CleanSessionsError"), (exception == null) ? String.Empty : exception.Message);
                conn.LogMessage(VaultLogEntryType.WARNING_MESSAGE, errorMessage);
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nAns;
        }

        /// <summary>
        /// Runs CleanLoginAttempts either for one login or, when strLogin is null or empty, with no
        /// login parameter at all, so in that case the procedure receives only the return-value
        /// parameter. Status codes, timeout and warning handling match CleanSessions, with the
        /// warning text taken from the CleanLoginAttemptsError resource.
        /// </summary>
        static public int CleanLoginAttempts(VaultSqlConn conn, string strLogin)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nAns = VltErr.VLTERR_SQL_EXCEPTION;
            Exception exception = null;
            if (conn != null)
            {
                SqlCommand cmt = conn.CreateSqlStoredProc(conn.GetDbResource("CleanLoginAttempts"));
                cmt.CommandTimeout = 2147483547;

                if (strLogin != null && strLogin.Length > 0)
                {
                    SqlParameter pLogin = new SqlParameter(conn.GetDbResource("LoginParam"), SqlDbType.NVarChar, DatabaseConstants.cMaxLogin);
                    pLogin.Value = strLogin;
                    cmt.Parameters.Add(pLogin);
                }
                SqlParameter pRetVal = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
                pRetVal.Direction = ParameterDirection.ReturnValue;
                cmt.Parameters.Add(pRetVal);
                try
                {
                    cmt.ExecuteNonQuery();
                    nAns = ((int)pRetVal.Value == 0) ? VaultErrorCodes.VE_SUCCESS : 1106;
                }
                catch (Exception e)
                {
                    nAns = 1106;
                    exception = e;
                }
            }
            if (nAns != VaultErrorCodes.VE_SUCCESS)
            {
                string errorMessage = String.Format(VaultServiceSQLSystem.GetResourceString("CleanLoginAttemptsError"), (exception == null) ? String.Empty : exception.Message);
                conn.LogMessage(VaultLogEntryType.WARNING_MESSAGE, errorMessage);
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nAns;
        }

        /// <summary>
        /// Appends one VaultUser per user id to the caller's collection, which must already exist
        /// and is not cleared first. Each row is compared only with the row before it: ids 5, 5, 7
        /// yield users 5 and 7, while 5, 7, 5 yield three entries, so the procedure's row order
        /// decides what counts as a repeat. A failure to execute is logged and rethrown as
        /// VaultDbException with 1104. Otherwise VE_SUCCESS is returned, even for zero rows.
        /// </summary>
        static public int GetUserList(VaultSqlConn conn, ref VaultUserColl vUserColl)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = 1;
            VaultUser vu = null;
            SqlCommand cmt = conn.CreateSqlStoredProc(conn.GetDbResource("GetUserList"));
            SqlDataReader reader = null;
            try
            {
                reader = cmt.ExecuteReader(CommandBehavior.SingleResult);
            }
            catch (Exception e)
            {
                conn.LogException(e);
                nStat = 1104;
                if (reader != null)
                    reader.Close();
                throw new VaultDbException(nStat);
            }

            if (reader != null)
            {
                // Starts at -1, so the first row is added unless its id is itself -1.
                int prevUserID = -1;
                nStat = VaultErrorCodes.VE_SUCCESS;
                while (reader.Read())
                {
                    vu = new VaultUser();
                    vu.Login = reader.GetString(1);
                    vu.UserID = reader.GetInt32(0);
                    if (prevUserID != vu.UserID)
                        vUserColl.Add(vu);
                    prevUserID = reader.GetInt32(0);

                }
                reader.Close();
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;
        }

        /// <summary>
        /// Loads one saved history query into the caller's vhFavorite, which must be non-null and
        /// already hold a QueryRequest, because fields are assigned into it rather than replaced.
        /// The procedure returns two result sets: first the favorite's own row, then typed detail
        /// rows. VE_SUCCESS is returned whenever a reader was obtained, even if no row matched; a
        /// failed execution is logged and gives 1104.
        /// </summary>
        static public int GetHistoryFavoriteItem(VaultSqlConn conn, int nFavID, ref VaultHistoryFavorite vhFavorite)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;
            if (conn != null)
            {
                SqlCommand cmt = conn.CreateSqlStoredProc(conn.GetDbResource("ListHistoryFavoriteItem"));
                SqlParameter pFavID = new SqlParameter(conn.GetDbResource("FavoriteIDParam"), SqlDbType.Int);
                pFavID.Value = nFavID;
                cmt.Parameters.Add(pFavID);
                SqlDataReader reader = null;
                try
                {
                    reader = cmt.ExecuteReader();
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nStat = 1104;
                }
                if (reader != null)
                {
                    if (reader.Read())
                    {
                        vhFavorite.ID = reader.GetInt32(0);
                        vhFavorite.Name = reader.GetString(1);
                        // Column 2 is not read here. Column 3 holds the query type, and columns 4
                        // to 16 hold the filter settings in the order assigned below.
                        vhFavorite.QueryType = reader.GetByte(3);
                        vhFavorite.QueryRequest.Recursive = reader.GetBoolean(4);
                        vhFavorite.QueryRequest.DateFilterType = reader.GetInt32(5);
                        vhFavorite.QueryRequest.DateFilterMask = (UInt32)reader.GetInt32(6);
                        // Dates are stored as the universal times written by AddHistoryFavorite
                        // and ModifyHistoryFavorite through ToUniversalDateTime, and ToLocalTime
                        // converts them back. A favorite saved at 14:00 local time in a UTC+2 zone
                        // is stored as 12:00 and read back as 14:00.
                        vhFavorite.QueryRequest.BeginDate = new VaultDateTime(reader.GetDateTime(7).ToLocalTime(), VaultDateTime.LocalKind);
                        vhFavorite.QueryRequest.EndDate = new VaultDateTime(reader.GetDateTime(8).ToLocalTime(), VaultDateTime.LocalKind);
                        vhFavorite.QueryRequest.SubstringType = reader.GetInt32(9);
                        vhFavorite.QueryRequest.CommentFilter = reader.GetInt32(10);
                        vhFavorite.QueryRequest.CommentSubstring = reader.GetString(11);
                        vhFavorite.QueryRequest.LabelFilterType = reader.GetInt32(12);
                        vhFavorite.QueryRequest.LabelBeginName = reader.GetString(13);
                        vhFavorite.QueryRequest.LabelBeginDate = new VaultDateTime(reader.GetDateTime(14).ToLocalTime(), VaultDateTime.LocalKind);
                        vhFavorite.QueryRequest.LabelEndName = reader.GetString(15);
                        vhFavorite.QueryRequest.LabelEndDate = new VaultDateTime(reader.GetDateTime(16).ToLocalTime(), VaultDateTime.LocalKind);
                        // Three fixed sort columns are stored, and a 0 marks an unused slot and is
                        // dropped. Stored values 12, 0, 7 become Sorts [12, 7], and 0, 0, 0
                        // becomes an empty array.
                        long[] aSort = new long[3] { reader.GetInt64(17), reader.GetInt64(18), reader.GetInt64(19) };
                        ArrayList sorts = new ArrayList();
                        foreach (long sort in aSort)
                            if (sort != 0)
                                sorts.Add(sort);
                        vhFavorite.QueryRequest.Sorts = (long[])sorts.ToArray(typeof(long));
                        VaultUserColl users = new VaultUserColl();
                        ArrayList actions = new ArrayList();
                        ArrayList substrings = new ArrayList();
                        // The second result set holds one row per list entry, with a type byte in
                        // column 0 and the value as text in column 1. Action ids and user ids are
                        // parsed from that text, and nothing here catches a parse failure, so a
                        // non-numeric value throws out of the method.
                        if (reader.NextResult())
                        {
                            while (reader.Read())
                            {
                                byte aType = reader.GetByte(0);
                                // Type 0 adds a user (id in column 1, login in column 2), 1 adds a
                                // substring, 2 adds an action id, and 3 sets the number of past
                                // days; any other type byte is skipped.
                                switch (aType)
                                {
                                    case 2:
                                        actions.Add(Int64.Parse(reader.GetString(1)));
                                        break;
                                    case 1:
                                        substrings.Add(reader.GetString(1));
                                        break;
                                    case 0:
                                        VaultUser user = new VaultUser();
                                        user.UserID = int.Parse(reader.GetString(1));
                                        user.Login = reader.GetString(2);
                                        users.Add(user);
                                        break;
                                    case 3:
                                        vhFavorite.QueryRequest.IncludePastDays = int.Parse(reader.GetString(1));
                                        break;
                                }

                            }
                            // The arrays are assigned only when entries were found, so when there
                            // are no detail rows of a kind the QueryRequest keeps whatever value
                            // it already had.
                            if (actions.Count > 0)
                                vhFavorite.QueryRequest.Actions = (long[])actions.ToArray(typeof(long));
                            if (users.Count > 0)
                                vhFavorite.QueryRequest.Users = (VaultUser[])users.ToArray(typeof(VaultUser));
                            if (substrings.Count > 0)
                                vhFavorite.QueryRequest.Substrings = (string[])substrings.ToArray(typeof(string));
                        }
                    }
                    reader.Close();
                    nStat = VaultErrorCodes.VE_SUCCESS;
                }
                else
                    nStat = 1104;
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;
        }

        /// <summary>
        /// Loads every saved history query for a user into a new collection that replaces
        /// vhFavoriteColl. The first result set gives one favorite per row, read the same way as in
        /// GetHistoryFavoriteItem. The second gives detail rows keyed by the favorite id in column
        /// 0, with the type byte in column 1, the value in column 2 and a user's login in column 3.
        /// Details are gathered into per-favorite lists first and copied into each QueryRequest
        /// after all rows are read. A failed execution is logged and gives 1104.
        /// </summary>
        static public int GetHistoryFavoritesDetails(VaultSqlConn conn, int nUserID, ref VaultHistoryFavoriteColl vhFavoriteColl)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;
            if (conn != null)
            {
                vhFavoriteColl = new VaultHistoryFavoriteColl();
                SqlCommand cmt = conn.CreateSqlStoredProc(conn.GetDbResource("ListHistoryFavoritesDetails"));
                SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                pUserID.Value = nUserID;
                cmt.Parameters.Add(pUserID);
                SqlDataReader reader = null;
                try
                {
                    reader = cmt.ExecuteReader();
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nStat = 1104;
                }
                // Each of the three tables maps a favorite id to an ArrayList. An id gets its
                // lists only when its favorite row is read, so detail rows for ids absent from the
                // first result set look up null and are dropped.
                Hashtable htActions = new Hashtable();
                Hashtable htSubstrings = new Hashtable();
                Hashtable htUsers = new Hashtable();
                if (reader != null)
                {
                    while(reader.Read())
                    {
                        VaultHistoryFavorite vhFavorite = new VaultHistoryFavorite();
                        vhFavorite.ID = reader.GetInt32(0);
                        // If the first result set repeats a favorite id, the later row replaces
                        // the lists created for the earlier one, while both favorites are still
                        // added to the collection.
                        htActions[vhFavorite.ID] = new ArrayList();
                        htSubstrings[vhFavorite.ID] = new ArrayList();
                        htUsers[vhFavorite.ID] = new ArrayList();
                        vhFavorite.Name = reader.GetString(1);
                        vhFavorite.QueryType = reader.GetByte(3);
                        VaultHistoryQueryRequest vhqRequest = new VaultHistoryQueryRequest();
                        vhqRequest.Recursive = reader.GetBoolean(4);
                        vhqRequest.DateFilterType = reader.GetInt32(5);
                        vhqRequest.DateFilterMask = (UInt32)reader.GetInt32(6);
                        vhqRequest.BeginDate = new VaultDateTime(reader.GetDateTime(7).ToLocalTime(), VaultDateTime.LocalKind);
                        vhqRequest.EndDate = new VaultDateTime(reader.GetDateTime(8).ToLocalTime(), VaultDateTime.LocalKind);
                        vhqRequest.SubstringType = reader.GetInt32(9);
                        vhqRequest.CommentFilter = reader.GetInt32(10);
                        vhqRequest.CommentSubstring = reader.GetString(11);
                        vhqRequest.LabelFilterType = reader.GetInt32(12);
                        vhqRequest.LabelBeginName = reader.GetString(13);
                        vhqRequest.LabelBeginDate = new VaultDateTime(reader.GetDateTime(14).ToLocalTime(), VaultDateTime.LocalKind);
                        vhqRequest.LabelEndName = reader.GetString(15);
                        vhqRequest.LabelEndDate = new VaultDateTime(reader.GetDateTime(16).ToLocalTime(), VaultDateTime.LocalKind);
                        long[] aSort = new long[3] { reader.GetInt64(17), reader.GetInt64(18), reader.GetInt64(19) };
                        ArrayList sorts = new ArrayList();
                        foreach (long sort in aSort)
                            if (sort != 0)
                                sorts.Add(sort);
                        vhqRequest.Sorts = (long[])sorts.ToArray(typeof(long));
                        vhFavorite.QueryRequest = vhqRequest;
                        vhFavoriteColl.Add(vhFavorite);
                    }
                    if (reader.NextResult())
                    {
                        while (reader.Read())
                        {
                            // Each detail row is read inside its own try with an empty catch, so a
                            // row whose value fails to read or parse is skipped silently and the
                            // remaining rows are still processed.
                            try{
                            byte aType = reader.GetByte(1);
                            switch (aType)
                            {
                                case 2:
                                    ArrayList actions = (ArrayList)htActions[reader.GetInt32(0)];
                                    if (actions != null)
                                        actions.Add(Int64.Parse(reader.GetString(2)));
                                    break;
                                case 1:
                                    ArrayList substrings = (ArrayList)htSubstrings[reader.GetInt32(0)];
                                    if (substrings != null)
                                        substrings.Add(reader.GetString(2));
                                    break;
                                case 0:
                                    ArrayList tusers = (ArrayList)htUsers[reader.GetInt32(0)];
                                    if (tusers != null)
                                    {
                                        VaultUser user = new VaultUser();
                                        user.UserID = int.Parse(reader.GetString(2));
                                        user.Login = reader.GetString(3);
                                        tusers.Add(user);
                                    }
                                    break;
                                // Past-days rows need no list: the favorite is looked up by id and
                                // its QueryRequest is updated at once.
                                case 3:
                                    VaultHistoryFavorite f = vhFavoriteColl.Find(reader.GetInt32(0));
                                    if (f != null)
                                        f.QueryRequest.IncludePastDays = int.Parse(reader.GetString(2));
                                    break;
                            }
                            }catch (Exception){
                            }
                        }
                        // Copies each non-empty list into the matching favorite. Find returns null
                        // for ids not in the collection, and an empty list leaves that
                        // QueryRequest array unset; users and substrings follow the same steps
                        // below.
                        foreach (int iFavID in htActions.Keys)
                        {
                            ArrayList actions = (ArrayList)htActions[iFavID];
                            if (actions != null && actions.Count > 0)
                            {
                                VaultHistoryFavorite f = vhFavoriteColl.Find(iFavID);
                                if (f != null)
                                {
                                    f.QueryRequest.Actions = (long[])actions.ToArray(typeof(long));
                                }
                            }
                        }
                        foreach (int iFavID in htUsers.Keys)
                        {
                            ArrayList tusers = (ArrayList)htUsers[iFavID];
                            if (tusers != null && tusers.Count > 0)
                            {
                                VaultHistoryFavorite f = vhFavoriteColl.Find(iFavID);
                                if (f != null)
                                {
                                    f.QueryRequest.Users = (VaultUser[])tusers.ToArray(typeof(VaultUser));
                                }
                            }
                        }
                        foreach (int iFavID in htSubstrings.Keys)
                        {
                            ArrayList substrings = (ArrayList)htSubstrings[iFavID];
                            if (substrings != null && substrings.Count > 0)
                            {
                                VaultHistoryFavorite f = vhFavoriteColl.Find(iFavID);
                                if (f != null)
                                {
                                    f.QueryRequest.Substrings = (string[])substrings.ToArray(typeof(string));
                                }
                            }
                        }
                    }
                    reader.Close();
                    nStat = VaultErrorCodes.VE_SUCCESS;
                }
                else
                    nStat = 1104;
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;
        }


        /// <summary>
        /// Lists a user's favorites without their query details. Each row becomes a
        /// VaultHistoryFavorite built from the id (column 0), the name (column 1) and the type byte
        /// (column 2), in a fresh collection that replaces vhFavorites. A failed execution is
        /// logged and gives 1104; a reader with no rows gives an empty collection and VE_SUCCESS.
        /// </summary>
        static public int GetHistoryFavorites(VaultSqlConn conn, int nUserID, ref VaultHistoryFavoriteColl vhFavorites)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;
            if (conn != null)
            {
                vhFavorites = new VaultHistoryFavoriteColl();
                SqlCommand cmt = conn.CreateSqlStoredProc(conn.GetDbResource("ListHistoryFavorites"));
                SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                pUserID.Value = nUserID;
                cmt.Parameters.Add(pUserID);
                SqlDataReader reader = null;
                try
                {
                    reader = cmt.ExecuteReader(CommandBehavior.SingleResult);
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nStat = 1104;
                }
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        vhFavorites.Add(new VaultHistoryFavorite(reader.GetInt32(0), reader.GetString(1), reader.GetByte(2)));
                    }
                    reader.Close();
                    nStat = VaultErrorCodes.VE_SUCCESS;
                }
                else
                {
                    nStat = 1104;
                }
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;
        }

        /// <summary>
        /// Reads the database upgrade log into a new ArrayList, one DatabaseUpgradeHistoryEntry per
        /// row of eight columns. The procedure name is a literal rather than a resource lookup, and
        /// no start or finish messages are logged. Column 6 may be null and becomes an empty
        /// string, while the other string columns are read directly. The date in column 2 is
        /// wrapped as read, without the ToLocalTime step used for favorites.
        /// </summary>
        static public int GetDatabaseUpgradeHistory(VaultSqlConn conn, ref ArrayList databaseUpgradeEntries)
        {
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;
            if (conn != null)
            {
                databaseUpgradeEntries = new ArrayList();
                SqlCommand cmt = conn.CreateSqlStoredProc("dbo.spgetupgradehistory");

                SqlDataReader reader = null;
                try
                {
                    reader = cmt.ExecuteReader(CommandBehavior.SingleResult);
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nStat = 1104;
                }
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        databaseUpgradeEntries.Add(new VaultLib.DatabaseUpgradeHistoryEntry(reader.GetInt32(0),
                            reader.GetString(1), new VaultDateTime(reader.GetDateTime(2), 2), reader.GetString(3), reader.GetInt32(4),
                            reader.GetString(5), (!reader.IsDBNull(6)) ? reader.GetString(6) : String.Empty, reader.GetString(7)));
                    }
                    reader.Close();
                    nStat = VaultErrorCodes.VE_SUCCESS;
                }
                else
                {
                    nStat = 1104;
                }
            }

            return nStat;
        }

        /// <summary>
        /// Reads the option name and value pairs stored for one user in one category into a new
        /// VaultUserOptions that replaces vuoOptions. Column 0 is the name and column 1 the value.
        /// A failed execution is logged and gives 1104; zero rows give an empty set and VE_SUCCESS.
        /// </summary>
        static public int GetUserOptions(VaultSqlConn conn, int nUserID, int nCategoryID, ref VaultUserOptions vuoOptions)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;
            if (conn != null)
            {
                vuoOptions = new VaultUserOptions();
                SqlCommand cmt = conn.CreateSqlStoredProc(conn.GetDbResource("GetOptions"));
                SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                pUserID.Value = nUserID;
                cmt.Parameters.Add(pUserID);
                SqlParameter pCategoryID = new SqlParameter(conn.GetDbResource("CategoryIDParam"), SqlDbType.Int);
                pCategoryID.Value = nCategoryID;
                cmt.Parameters.Add(pCategoryID);
                SqlDataReader reader = null;
                try
                {
                    reader = cmt.ExecuteReader(CommandBehavior.SingleResult);
                }
                catch (Exception oEx)
                {
                    conn.LogException(oEx);
                    nStat = 1104;
                }
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        vuoOptions.Add(reader.GetString(0), reader.GetString(1));
                    }
                    reader.Close();
                    nStat = VaultErrorCodes.VE_SUCCESS;
                }
                else
                {
                    nStat = 1104;
                }
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;
        }

        /// <summary>
        /// Saves a user's notification email address and diff flag in one procedure call wrapped in
        /// a transaction. When the call succeeds the transaction is committed, and a failed commit
        /// returns 1100. After a logged exception the transaction is rolled back and 1103 is
        /// returned.
        /// </summary>
        static public int SetUserEmailOptions(VaultSqlConn conn, int nUserID, String emailAddress, bool includeDiffs)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;

            if (conn != null)
            {
                nStat = VaultErrorCodes.VE_SUCCESS;
                if (conn.BeginTransaction())
                {
                    SqlCommand cmt = conn.CreateSqlStoredProc(conn.GetDbResource("SetUserEmailOptions"));
                    SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                    pUserID.Value = nUserID;
                    cmt.Parameters.Add(pUserID);
                    SqlParameter pUserEmail = new SqlParameter(conn.GetDbResource("EmailParam"), SqlDbType.NVarChar, DatabaseConstants.cMaxEmail);
                    pUserEmail.Value = emailAddress;
                    cmt.Parameters.Add(pUserEmail);
                    SqlParameter pIncludeDiffs = new SqlParameter(conn.GetDbResource("IncludeDiffsParam"), SqlDbType.Bit);
                    pIncludeDiffs.Value = includeDiffs;
                    cmt.Parameters.Add(pIncludeDiffs);
                    try
                    {
                        cmt.ExecuteNonQuery();
                    }
                    catch (Exception oEx)
                    {
                        conn.LogException(oEx);
                        nStat = 1103;
                    }
                    if (nStat == VaultErrorCodes.VE_SUCCESS)
                    {
                        bool bRet = conn.CommitTransaction();
                        if (bRet == false)
                            nStat = 1100;
                    }
                    else
                        conn.RollbackTransaction();
                }
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;
        }

        /// <summary>
        /// Reads a user's email address and diff flag from the first row. With no row, the first
        /// Get call throws because Read returned false, and a null address makes GetString throw;
        /// both cases are logged and return 1102. Because emailAddress is assigned before
        /// includeDiffs, a failure on the flag can leave the new address paired with the old flag.
        /// </summary>
        static public int GetUserEmailOptions(VaultSqlConn conn, int nUserID, ref String emailAddress, ref bool includeDiffs)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;
            if (conn != null)
            {

                nStat = VaultErrorCodes.VE_SUCCESS;
                SqlCommand cmt = conn.CreateSqlStoredProc(conn.GetDbResource("GetUserEmailOptions"));
                SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                pUserID.Value = nUserID;
                cmt.Parameters.Add(pUserID);
                SqlDataReader reader = null;
                try
                {
                    reader = cmt.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
                    if (reader == null)
                        throw new Exception("Null reader while looking up user email options");
                    reader.Read();
                    emailAddress = reader.GetString(0);
                    includeDiffs = reader.GetBoolean(1);
                }
                catch (Exception oEx)
                {
                    conn.LogException(oEx);
                    nStat = 1102;
                }
                finally
                {
                    if (reader != null && !reader.IsClosed)
                        reader.Close();
                }
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;
        }

        /// <summary>
        /// Deletes the favorites named in strFavIDs, which is sent whole as a single NText value
        /// under the XmlParam resource name. A zero RETURN value gives VE_SUCCESS, and any other
        /// value is returned as 1100 without an exception. An exception from execution is logged
        /// and rethrown as VaultDbException carrying 1100.
        /// </summary>
        static public int DeleteHistoryFavorite(VaultSqlConn conn, string strFavIDs)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = 1100;
            SqlCommand cmt = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteHistoryFavorite"));
            SqlParameter pFavIDs = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
            pFavIDs.Value = strFavIDs;
            cmt.Parameters.Add(pFavIDs);
            SqlParameter pErrValRet = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
            pErrValRet.Direction = ParameterDirection.ReturnValue;
            cmt.Parameters.Add(pErrValRet);
            try
            {
                cmt.ExecuteNonQuery();
                if ((int)pErrValRet.Value == 0)
                    nStat = VaultErrorCodes.VE_SUCCESS;
            }
            catch (Exception oEx)
            {
                conn.LogException(oEx);
                throw new VaultDbException(nStat);
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;
        }

        /// <summary>
        /// Updates the saved favorite identified by hfv.ID, sending every QueryRequest field as its
        /// own parameter plus strXML as NText. Dates are converted with ToUniversalDateTime, the
        /// reverse of the ToLocalTime applied when favorites are read. A zero RETURN value gives
        /// VE_SUCCESS, and any other value returns 1100. SQL error 2627 becomes VaultDbException
        /// 1111, any other SqlException becomes code 1, and other exceptions are logged and thrown
        /// with 1100.
        /// </summary>
        static public int ModifyHistoryFavorite(VaultSqlConn conn, int nUserID, VaultHistoryFavorite hfv, string strXML)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = 1100;
            SqlCommand cmt = conn.CreateSqlStoredProc(conn.GetDbResource("ModifyHistoryFavorite"));
            SqlParameter pFavID = new SqlParameter(conn.GetDbResource("FavoriteIDParam"), SqlDbType.Int);
            pFavID.Value = hfv.ID;
            cmt.Parameters.Add(pFavID);
            // No size is given for these NVarChar parameters, so ADO.NET sizes each one from the
            // string it receives.
            SqlParameter pFavName = new SqlParameter(conn.GetDbResource("FavoriteNameParam"), SqlDbType.NVarChar);
            pFavName.Value = hfv.Name;
            cmt.Parameters.Add(pFavName);
            SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
            pUserID.Value = nUserID;
            cmt.Parameters.Add(pUserID);
            SqlParameter pQueryType = new SqlParameter(conn.GetDbResource("QueryTypeParam"), SqlDbType.TinyInt);
            pQueryType.Value = hfv.QueryType;
            cmt.Parameters.Add(pQueryType);
            SqlParameter pRecursive = new SqlParameter(conn.GetDbResource("RecursiveParam"), SqlDbType.Bit);
            pRecursive.Value = hfv.QueryRequest.Recursive;
            cmt.Parameters.Add(pRecursive);
            SqlParameter pDateFilterType = new SqlParameter(conn.GetDbResource("DateFilterTypeParam"), SqlDbType.Int);
            pDateFilterType.Value = hfv.QueryRequest.DateFilterType;
            cmt.Parameters.Add(pDateFilterType);
            SqlParameter pDateFilterMask = new SqlParameter(conn.GetDbResource("DateFilterMaskParam"), SqlDbType.Int);
            pDateFilterMask.Value = hfv.QueryRequest.DateFilterMask;
            cmt.Parameters.Add(pDateFilterMask);
            SqlParameter pBeginDate = new SqlParameter(conn.GetDbResource("BeginDateParam"), SqlDbType.DateTime);
            pBeginDate.Value = hfv.QueryRequest.BeginDate.ToUniversalDateTime();
            cmt.Parameters.Add(pBeginDate);
            SqlParameter pEndDate = new SqlParameter(conn.GetDbResource("EndDateParam"), SqlDbType.DateTime);
            pEndDate.Value = hfv.QueryRequest.EndDate.ToUniversalDateTime();
            cmt.Parameters.Add(pEndDate);
            SqlParameter pSubstringType = new SqlParameter(conn.GetDbResource("FileNameExtTypeParam"), SqlDbType.Int);
            pSubstringType.Value = hfv.QueryRequest.SubstringType;
            cmt.Parameters.Add(pSubstringType);
            SqlParameter pCommentFilter = new SqlParameter(conn.GetDbResource("CommentFilterParam"), SqlDbType.Int);
            pCommentFilter.Value = hfv.QueryRequest.CommentFilter;
            cmt.Parameters.Add(pCommentFilter);
            SqlParameter pCommentSubstring = new SqlParameter(conn.GetDbResource("CommentFilterSubstringParam"), SqlDbType.NVarChar);
            pCommentSubstring.Value = hfv.QueryRequest.CommentSubstring;
            cmt.Parameters.Add(pCommentSubstring);
            SqlParameter pLabelFilterType = new SqlParameter(conn.GetDbResource("LabelFilterTypeParam"), SqlDbType.Int);
            pLabelFilterType.Value = hfv.QueryRequest.LabelFilterType;
            cmt.Parameters.Add(pLabelFilterType);
            SqlParameter pLabelBeginName = new SqlParameter(conn.GetDbResource("LabelName1Param"), SqlDbType.NVarChar);
            pLabelBeginName.Value = hfv.QueryRequest.LabelBeginName;
            cmt.Parameters.Add(pLabelBeginName);
            SqlParameter pLabelBeginDate = new SqlParameter(conn.GetDbResource("LabelBeginDateParam"), SqlDbType.DateTime);
            pLabelBeginDate.Value = hfv.QueryRequest.LabelBeginDate.ToUniversalDateTime();
            cmt.Parameters.Add(pLabelBeginDate);
            SqlParameter pLabelEndName = new SqlParameter(conn.GetDbResource("LabelName2Param"), SqlDbType.NVarChar);
            pLabelEndName.Value = hfv.QueryRequest.LabelEndName;
            cmt.Parameters.Add(pLabelEndName);
            SqlParameter pLabelEndDate = new SqlParameter(conn.GetDbResource("LabelEndDateParam"), SqlDbType.DateTime);
            pLabelEndDate.Value = hfv.QueryRequest.LabelEndDate.ToUniversalDateTime();
            cmt.Parameters.Add(pLabelEndDate);
            // All three sort parameters are always sent: missing slots stay 0 and entries beyond
            // the third are ignored. Sorts [12] is sent as 12, 0, 0, and the readers drop the
            // zeros to give back [12].
            long[] aSort = new long[3];
            for (int i = 0; i < aSort.Length; i++)
                aSort[i] = 0;
            if (hfv.QueryRequest.Sorts != null && hfv.QueryRequest.Sorts.Length > 0)
                aSort[0] = hfv.QueryRequest.Sorts[0];
            if (hfv.QueryRequest.Sorts != null && hfv.QueryRequest.Sorts.Length > 1)
                aSort[1] = hfv.QueryRequest.Sorts[1];
            if (hfv.QueryRequest.Sorts != null && hfv.QueryRequest.Sorts.Length > 2)
                aSort[2] = hfv.QueryRequest.Sorts[2];
            SqlParameter pSortColumns1 = new SqlParameter(conn.GetDbResource("Sort1Param"), SqlDbType.BigInt);
            pSortColumns1.Value = aSort[0];
            cmt.Parameters.Add(pSortColumns1);
            SqlParameter pSortColumns2 = new SqlParameter(conn.GetDbResource("Sort2Param"), SqlDbType.BigInt);
            pSortColumns2.Value = aSort[1];
            cmt.Parameters.Add(pSortColumns2);
            SqlParameter pSortColumns3 = new SqlParameter(conn.GetDbResource("Sort3Param"), SqlDbType.BigInt);
            pSortColumns3.Value = aSort[2];
            cmt.Parameters.Add(pSortColumns3);
            SqlParameter pXmlDoc = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
            pXmlDoc.Value = strXML;
            cmt.Parameters.Add(pXmlDoc);
            SqlParameter pErrValRet = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
            pErrValRet.Direction = ParameterDirection.ReturnValue;
            cmt.Parameters.Add(pErrValRet);
            try
            {
                cmt.ExecuteNonQuery();
                if ((int)pErrValRet.Value == 0)
                    nStat = VaultErrorCodes.VE_SUCCESS;
            }
            catch (SqlException oEx)
            {
                conn.LogException(oEx);
                // Only error number 2627 gets its own status; both branches pass the caught
                // SqlException along with the status.
                switch (oEx.Number)
                {
                    case 2627: // unique value failure with name
                        throw new VaultDbException(1111, oEx);
                    default:
                        throw new VaultDbException(1, oEx);
                }

            }
            catch (Exception oEx)
            {
                conn.LogException(oEx);
                throw new VaultDbException(nStat);
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;
        }

        /// <summary>
        /// Creates a new favorite for nUserID with the same parameter list as ModifyHistoryFavorite
        /// minus the favorite id, so a field added to one needs adding to the other. Only
        /// SqlException is caught and mapped the same way, 2627 to 1111 and anything else to 1; any
        /// other exception leaves the method without being logged. A nonzero RETURN value returns
        /// 1100.
        /// </summary>
        static public int AddHistoryFavorite(VaultSqlConn conn, int nUserID, VaultHistoryFavorite hfv, string strXML)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = 1100;
            SqlCommand cmt = conn.CreateSqlStoredProc(conn.GetDbResource("AddHistoryFavorite"));
            SqlParameter pFavName = new SqlParameter(conn.GetDbResource("FavoriteNameParam"), SqlDbType.NVarChar);
            pFavName.Value = hfv.Name;
            cmt.Parameters.Add(pFavName);
            SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
            pUserID.Value = nUserID;
            cmt.Parameters.Add(pUserID);
            SqlParameter pQueryType = new SqlParameter(conn.GetDbResource("QueryTypeParam"), SqlDbType.TinyInt);
            pQueryType.Value = hfv.QueryType;
            cmt.Parameters.Add(pQueryType);
            SqlParameter pRecursive = new SqlParameter(conn.GetDbResource("RecursiveParam"), SqlDbType.Bit);
            pRecursive.Value = hfv.QueryRequest.Recursive;
            cmt.Parameters.Add(pRecursive);
            SqlParameter pDateFilterType = new SqlParameter(conn.GetDbResource("DateFilterTypeParam"), SqlDbType.Int);
            pDateFilterType.Value = hfv.QueryRequest.DateFilterType;
            cmt.Parameters.Add(pDateFilterType);
            SqlParameter pDateFilterMask = new SqlParameter(conn.GetDbResource("DateFilterMaskParam"), SqlDbType.Int);
            pDateFilterMask.Value = hfv.QueryRequest.DateFilterMask;
            cmt.Parameters.Add(pDateFilterMask);
            SqlParameter pBeginDate = new SqlParameter(conn.GetDbResource("BeginDateParam"), SqlDbType.DateTime);
            pBeginDate.Value = hfv.QueryRequest.BeginDate.ToUniversalDateTime();
            cmt.Parameters.Add(pBeginDate);
            SqlParameter pEndDate = new SqlParameter(conn.GetDbResource("EndDateParam"), SqlDbType.DateTime);
            pEndDate.Value = hfv.QueryRequest.EndDate.ToUniversalDateTime();
            cmt.Parameters.Add(pEndDate);
            SqlParameter pSubstringType = new SqlParameter(conn.GetDbResource("FileNameExtTypeParam"), SqlDbType.Int);
            pSubstringType.Value = hfv.QueryRequest.SubstringType;
            cmt.Parameters.Add(pSubstringType);
            SqlParameter pCommentFilter = new SqlParameter(conn.GetDbResource("CommentFilterParam"), SqlDbType.Int);
            pCommentFilter.Value = hfv.QueryRequest.CommentFilter;
            cmt.Parameters.Add(pCommentFilter);
            SqlParameter pCommentSubstring = new SqlParameter(conn.GetDbResource("CommentFilterSubstringParam"), SqlDbType.NVarChar);
            pCommentSubstring.Value = hfv.QueryRequest.CommentSubstring;
            cmt.Parameters.Add(pCommentSubstring);
            SqlParameter pLabelFilterType = new SqlParameter(conn.GetDbResource("LabelFilterTypeParam"), SqlDbType.Int);
            pLabelFilterType.Value = hfv.QueryRequest.LabelFilterType;
            cmt.Parameters.Add(pLabelFilterType);
            SqlParameter pLabelBeginName = new SqlParameter(conn.GetDbResource("LabelName1Param"), SqlDbType.NVarChar);
            pLabelBeginName.Value = hfv.QueryRequest.LabelBeginName;
            cmt.Parameters.Add(pLabelBeginName);
            SqlParameter pLabelBeginDate = new SqlParameter(conn.GetDbResource("LabelBeginDateParam"), SqlDbType.DateTime);
            pLabelBeginDate.Value = hfv.QueryRequest.LabelBeginDate.ToUniversalDateTime();
            cmt.Parameters.Add(pLabelBeginDate);
            SqlParameter pLabelEndName = new SqlParameter(conn.GetDbResource("LabelName2Param"), SqlDbType.NVarChar);
            pLabelEndName.Value = hfv.QueryRequest.LabelEndName;
            cmt.Parameters.Add(pLabelEndName);
            SqlParameter pLabelEndDate = new SqlParameter(conn.GetDbResource("LabelEndDateParam"), SqlDbType.DateTime);
            pLabelEndDate.Value = hfv.QueryRequest.LabelEndDate.ToUniversalDateTime();
            cmt.Parameters.Add(pLabelEndDate);
            long[] aSort = new long[3];
            for (int i = 0; i < aSort.Length; i++)
                aSort[i] = 0;
            if (hfv.QueryRequest.Sorts != null && hfv.QueryRequest.Sorts.Length > 0)
                aSort[0] = hfv.QueryRequest.Sorts[0];
            if (hfv.QueryRequest.Sorts != null && hfv.QueryRequest.Sorts.Length > 1)
                aSort[1] = hfv.QueryRequest.Sorts[1];
            if (hfv.QueryRequest.Sorts != null && hfv.QueryRequest.Sorts.Length > 2)
                aSort[2] = hfv.QueryRequest.Sorts[2];
            SqlParameter pSortColumns1 = new SqlParameter(conn.GetDbResource("Sort1Param"), SqlDbType.BigInt);
            pSortColumns1.Value = aSort[0];
            cmt.Parameters.Add(pSortColumns1);
            SqlParameter pSortColumns2 = new SqlParameter(conn.GetDbResource("Sort2Param"), SqlDbType.BigInt);
            pSortColumns2.Value = aSort[1];
            cmt.Parameters.Add(pSortColumns2);
            SqlParameter pSortColumns3 = new SqlParameter(conn.GetDbResource("Sort3Param"), SqlDbType.BigInt);
            pSortColumns3.Value = aSort[2];
            cmt.Parameters.Add(pSortColumns3);
            SqlParameter pXmlDoc = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
            pXmlDoc.Value = strXML;
            cmt.Parameters.Add(pXmlDoc);
            SqlParameter pErrValRet = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
            pErrValRet.Direction = ParameterDirection.ReturnValue;
            cmt.Parameters.Add(pErrValRet);
            try
            {
                cmt.ExecuteNonQuery();
                if ((int)pErrValRet.Value == 0)
                    nStat = VaultErrorCodes.VE_SUCCESS;
            }
            catch (SqlException oEx)
            {
                conn.LogException(oEx);
                switch (oEx.Number)
                {
                    case 2627: // unique value failure with name
                        throw new VaultDbException(1111, oEx);
                    default:
                        throw new VaultDbException(1, oEx);
                }
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;
        }

        /// <summary>
        /// Writes several options for one user and category, calling SetOption once per name with
        /// values[i] as its value, so values must be at least as long as names. All calls share one
        /// transaction. The first exception is logged, rolls the transaction back, stops the loop
        /// and returns 1103, and a failed commit returns 1100. An empty names array does nothing
        /// and returns VE_SUCCESS.
        /// </summary>
        static public int SetUserOptions(VaultSqlConn conn, int nUserID, int nCategoryID, string[] names, string[] values)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;
            if (conn != null)
            {

                nStat = VaultErrorCodes.VE_SUCCESS;
                int nCount = names.Length;
                if (nCount > 0 && conn.BeginTransaction())
                {
                    for (int i = 0; i < nCount; i++)
                    {
                        SqlCommand cmt = conn.CreateSqlStoredProc(conn.GetDbResource("SetOption"));
                        SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                        pUserID.Value = nUserID;
                        cmt.Parameters.Add(pUserID);
                        SqlParameter pCategoryID = new SqlParameter(conn.GetDbResource("CategoryIDParam"), SqlDbType.Int);
                        pCategoryID.Value = nCategoryID;
                        cmt.Parameters.Add(pCategoryID);
                        SqlParameter pOptionName = new SqlParameter(conn.GetDbResource("optionNameParam"), SqlDbType.NVarChar, DatabaseConstants.cMaxOptionName);
                        pOptionName.Value = names[i];
                        cmt.Parameters.Add(pOptionName);
                        SqlParameter pOptionValue = new SqlParameter(conn.GetDbResource("optionValueParam"), SqlDbType.NVarChar, DatabaseConstants.cMaxOptionValue);
                        pOptionValue.Value = values[i];
                        cmt.Parameters.Add(pOptionValue);
                        try
                        {
                            cmt.ExecuteNonQuery();
                        }
                        catch (Exception oEx)
                        {
                            conn.LogException(oEx);
                            conn.RollbackTransaction();
                            nStat = 1103;
                            break;
                        }
                    } // end of for
                    if (nStat == VaultErrorCodes.VE_SUCCESS)
                    {
                        bool bRet = conn.CommitTransaction();
                        if (bRet == false)
                            nStat = 1100;
                    }
                    else
                        conn.RollbackTransaction();
                } // endif
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;
        }

        /// <summary>
        /// Runs the GetDBMSVersionInfo resource as a plain text command, not a stored procedure,
        /// and returns its scalar as a string. Any exception is swallowed and null is returned,
        /// including a non-string result failing the cast. A null connection also gives null.
        /// </summary>
        static public string GetDBMSVersionInfo(VaultSqlConn conn)
        {
            string svi = null;
            if (conn != null)
            {
                SqlCommand cmt = conn.CreateSqlCommand(conn.GetDbResource("GetDBMSVersionInfo"));
                try
                {
                    svi = (string)cmt.ExecuteScalar();
                }
                catch { }
            }
            return svi;
        }

        /// <summary>
        /// Counts active users with a text command whose resource string is a format template. {0}
        /// is always 1, and {1} is 0 when webonly is true and 1 otherwise. Errors are swallowed and
        /// give 0. An empty result gives 0 as well, because casting a null scalar to int throws
        /// inside the same try.
        /// </summary>
        static public int CountActiveUsers(VaultSqlConn conn, bool webonly)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int rescount = 0;
            if (conn != null)
            {
                SqlCommand cmt = conn.CreateSqlCommand(string.Format(conn.GetDbResource("CountActiveUsers"), 1, (webonly) ? 0 : 1));
                try
                {
                    rescount = (int)cmt.ExecuteScalar();
                }
                catch { }
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return rescount;
        }

        /// <summary>
        /// Dragnet-aware product will return the ExternalUserID (DRAGNETSERVER usestate user).
        /// </summary>
        static public int GetExternalUserID(VaultSqlConn conn)
        {
            // Returns 0 at once, without the finish message, when Brander.IsVaultStd() is true.
            // Otherwise it calls a procedure in another database by its literal name and returns
            // the first column of the first row; a null value and an empty result both map to 0.
            // Exceptions are rethrown unchanged after the finally block has closed the reader.
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            if (Brander.IsVaultStd())
                return 0;
            SqlCommand cmt = conn.CreateSqlStoredProc("[sgdragnet].dbo.spgetexternaluserid");

            SqlDataReader rsr = null;
            try
            {
                rsr = cmt.ExecuteReader(CommandBehavior.SingleResult);
                while (rsr.Read())
                {
                    if (conn != null)
                        conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
                    return (rsr.IsDBNull(0)) ? 0 : rsr.GetInt32(0);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (rsr != null && !rsr.IsClosed)
                    rsr.Close();
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return 0;

        }


        /// <summary>
        /// Dragnet-aware product adds or edits the Dragnet external source (default DRAGNETLOCAL usestate source).
        /// </summary>
        static public int AddOrEditExternalSource(VaultSqlConn conn, VaultExternalSource newSource)
        {
            // Inserts or updates one external source inside a transaction. An ExternalID of 0
            // reaches the procedure as -1, while any other id is sent as is. The impersonated
            // password is encrypted with VaultCrypto using initvector and cryptokey before it is
            // sent. A null one is sent as an empty string, which ListExternalSources turns back
            // into null. An exception is logged and gives 1103, and a failed commit gives 1100.
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;

            if (conn != null)
            {
                nStat = VaultErrorCodes.VE_SUCCESS;
                conn.BeginTransaction();
                SqlCommand cmt = conn.CreateSqlStoredProc("sgvault.dbo.spaddexternalsource");
                AddParam(cmt, "@externid", (newSource.ExternalID == 0) ? -1 : newSource.ExternalID);
                AddParam(cmt, "@externtype", newSource.ExternalType);
                AddParam(cmt, "@path", newSource.Path);
                AddParam(cmt, "@username", newSource.Username);
                AddParam(cmt, "@password", newSource.Password);
                AddParam(cmt, "@impersonatedusername", newSource.ImpersonatedUser);
                VaultCrypto enc = new VaultCrypto(initvector, cryptokey);
                AddParam(cmt, "@impersonatedpassword", (newSource.ImpersonatedPassword == null) ? String.Empty : enc.Encrypt(newSource.ImpersonatedPassword));
                try
                {
                    cmt.ExecuteNonQuery();
                }
                catch (Exception oEx)
                {
                    conn.LogException(oEx);
                    conn.RollbackTransaction();
                    nStat = 1103;
                }
                if (nStat == VaultErrorCodes.VE_SUCCESS)
                {
                    bool bRet = conn.CommitTransaction();
                    if (bRet == false)
                        nStat = 1100;
                }
                else
                    conn.RollbackTransaction();
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;
        }


        /// <summary>
        /// In the Dragnet edition, returns all the external sources for macro replacment of source paths in Manager
        /// </summary>
        static public int ListExternalSources(VaultSqlConn conn, out VaultExternalSource[] sources)
        {
            // Reads every external source into sources, which is set to null first and stays null
            // for a null connection or any failure. Columns 4 to 6 may be null and become empty
            // strings. A non-empty encrypted value in column 6 is decrypted with the same
            // initvector and cryptokey used by AddOrEditExternalSource, while an empty one gives a
            // null ImpersonatedPassword. A read or decryption error on any row is logged, discards
            // all rows and returns 1104.
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;
            ArrayList arrlst = new ArrayList();
            sources = null;
            if (conn != null)
            {
                nStat = VaultErrorCodes.VE_SUCCESS;
                SqlCommand cmt = conn.CreateSqlStoredProc("sgvault.dbo.splistexternalsources");
                SqlDataReader reader = null;
                try
                {
                    reader = cmt.ExecuteReader();
                    VaultCrypto enc = new VaultCrypto(initvector, cryptokey);
                    while (reader != null && reader.Read())
                    {
                        VaultExternalSource externalsrc = new VaultExternalSource();
                        externalsrc.ExternalID = reader.GetInt32(0);
                        externalsrc.ExternalType = reader.GetInt16(1);
                        externalsrc.Path = reader.GetString(2);
                        externalsrc.Username = reader.GetString(3);
                        externalsrc.Password = (reader.IsDBNull(4)) ? "" : reader.GetString(4);
                        externalsrc.ImpersonatedUser = (reader.IsDBNull(5)) ? "" : reader.GetString(5);
                        string enctxt = (reader.IsDBNull(6)) ? "" : reader.GetString(6);
                        externalsrc.ImpersonatedPassword = (enctxt != string.Empty) ? enc.Decrypt(enctxt) : null;
                        arrlst.Add(externalsrc);

                    }
                    sources = (VaultExternalSource[])arrlst.ToArray(typeof(VaultExternalSource));
                }
                catch (Exception oEx)
                {
                    conn.LogException(oEx);
                    nStat = 1104;
                }
                finally
                {
                    if (reader != null && !reader.IsClosed)
                        reader.Close();
                }
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;

        }

        /// Adds an Import Run to the database.
        static public int AddImportRun(VaultSqlConn conn, int userid, int repid, int externID, VaultDateTime importTime, string externalImportRoot,
          string vaultDestinationPath, ref int importRunID)
        {
            // Records one import run inside a transaction and hands back the @importrun output
            // value through importRunID, read once ExecuteNonQuery has finished. The import time
            // is sent in universal time. importRunID changes only when execution and the int cast
            // both succeed. A DBNull output makes the cast throw, which is logged, rolled back and
            // returned as 1103; a failed commit returns 1100.
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;

            if (conn != null)
            {
                nStat = VaultErrorCodes.VE_SUCCESS;
                conn.BeginTransaction();
                SqlCommand cmt = conn.CreateSqlStoredProc("sgvault.dbo.spaddimportrun");
                AddParam(cmt, "@externid", externID);
                AddParam(cmt, "@userid", userid);
                AddParam(cmt, "@repid", repid);
                AddParam(cmt, "@importtime", SqlDbType.DateTime, importTime.ToUniversalDateTime());
                AddParam(cmt, "@externrootpath", externalImportRoot);
                AddParam(cmt, "@vaultrootpath", vaultDestinationPath);
                SqlParameter param = AddOutputParam(cmt, "@importrun");

                try
                {
                    cmt.ExecuteNonQuery();
                    importRunID = (int)param.Value;
                }
                catch (Exception oEx)
                {
                    conn.LogException(oEx);
                    conn.RollbackTransaction();
                    nStat = 1103;
                }
                if (nStat == VaultErrorCodes.VE_SUCCESS)
                {
                    bool bRet = conn.CommitTransaction();
                    if (bRet == false)
                        nStat = 1100;
                }
                else
                    conn.RollbackTransaction();
            }
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " finished.");
            return nStat;

        }


        /// <summary>
        /// Lists a repository's integrations, optionally only the active ones, as strings that join
        /// the five columns with '|'. Two ints, two booleans and a string are formatted in that
        /// order, so a row 3, 17, true, false, "abc" becomes "3|17|True|False|abc".
        /// listIntegrationStrings stays null for a null connection or a failed execution, which
        /// gives 1104, and is an empty list when there are no rows. No finish message is logged.
        /// </summary>
        static public int GetIntegrations(VaultSqlConn conn, int nRepID, bool bActiveOnly, 
            out List<String> listIntegrationStrings)
        {
            listIntegrationStrings = null;

            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;

            if (conn != null)
            {
                nStat = VltErr.VLTERR_SUCCESS;
                SqlCommand cmt = conn.CreateSqlStoredProc(conn.GetDbResource("GetIntegrations"));
                SqlParameter pActive = new SqlParameter(conn.GetDbResource("ActiveParam"), SqlDbType.Bit);
                pActive.Value = bActiveOnly;
                cmt.Parameters.Add(pActive);
                SqlParameter pRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                pRepID.Value = nRepID;
                cmt.Parameters.Add(pRepID);

                SqlDataReader reader = null;
                try
                {
                    reader = cmt.ExecuteReader(CommandBehavior.SingleResult);
                }
                catch (Exception oEx)
                {
                    conn.LogException(oEx);
                    nStat = 1104;
                }
                if (reader != null)
                {
                    nStat = VaultErrorCodes.VE_SUCCESS;

                    listIntegrationStrings = new List<String>();

                    if (reader.Read())
                    {
                        // {5} in the format is this separator, placed between each pair of the
                        // five values. Code that parses these strings must split on '|' and will
                        // see more than five fields if column 4 itself contains '|'.
                        String sep = "|";
                        do
                        {
                            string optString = string.Format("{0}{5}{1}{5}{2}{5}{3}{5}{4}", reader.GetInt32(0), reader.GetInt32(1), reader.GetBoolean(2), reader.GetBoolean(3), reader.GetString(4), sep);
                            listIntegrationStrings.Add(optString);

                        } while (reader.Read());
                    }
                    reader.Close();
                }
            }
            
            return nStat;
        }


        /// <summary>
        /// Fills nco from three procedures in another database, run one after another with
        /// nco.UserID: general email and application settings, source-control event settings, then
        /// work-item event settings. Each read has its own try/finally, so an exception in one is
        /// logged and the next still runs. Fields belonging to a read that failed or returned no
        /// row keep their previous values. A null connection returns VLTERR_SQL_EXCEPTION without
        /// touching nco.
        /// </summary>
        static public int GetNotificationCriteria(VaultSqlConn conn, ref NotificationCriteriaOptions nco)
        {
            ulong sccmask = 0;
            string sccrequests = "";
                if (conn != null)
                    conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
                int nStat = VltErr.VLTERR_SQL_EXCEPTION;

                if (conn != null)
                {
                    SqlCommand cmt = conn.CreateSqlStoredProc("sgnotify.dbo.spgetnotificationcriteria");
                    SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                    pUserID.Value = nco.UserID;
                    cmt.Parameters.Add(pUserID);
                    SqlParameter pErrValRet = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                    pErrValRet.Direction = ParameterDirection.ReturnValue;
                    cmt.Parameters.Add(pErrValRet);

                    SqlDataReader reader = null;
                    try
                    {
                        reader = cmt.ExecuteReader(CommandBehavior.SingleResult);
                        if (reader != null)
                        {
                            nStat = VaultErrorCodes.VE_SUCCESS;
                            if (reader.Read())
                            {
                                // Columns 0 to 4 are bit flags and column 5 is the email address;
                                // a null address makes GetString throw after the flags are already
                                // set.
                                nco.EmailNotificationEnabled = reader.GetBoolean(0);
                                nco.SendEmailAsDigest = reader.GetBoolean(1);
                                nco.SendEmailInHtml = reader.GetBoolean(2);
                                nco.ApplicationNotificationEnabled = reader.GetBoolean(3);
                                nco.SuppressSelfGeneratedItems = reader.GetBoolean(4);
                                nco.EmailAddress = reader.GetString(5);
                            }
                            
                        }
                    }
                    catch (Exception oEx)
                    {
                        conn.LogException(oEx);
                        nStat = 1104;
                    }
                    finally
                    {
                        if (reader != null)
                            reader.Close();
                    }

                    // scc settings
                    cmt = conn.CreateSqlStoredProc("sgnotify.dbo.spgetsccnotificationcriteria");
                    pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                    pUserID.Value = nco.UserID;
                    cmt.Parameters.Add(pUserID);
                    pErrValRet = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                    pErrValRet.Direction = ParameterDirection.ReturnValue;
                    cmt.Parameters.Add(pErrValRet);
                    
                    reader = null;
                    try
                    {
                        reader = cmt.ExecuteReader(CommandBehavior.SingleResult);
                        if (reader != null)
                        {
                            nStat = VaultErrorCodes.VE_SUCCESS;
                            if (reader.Read())
                            {
                                // The mask is stored as a signed int and reinterpreted bit for
                                // bit: -1 becomes 4294967295, which then widens to the ulong
                                // SCCEvents, and positive values pass unchanged.
                                sccmask = unchecked((uint)reader.GetInt32(0));
                                nco.SCCEvents = sccmask; 
                                if (!reader.IsDBNull(1))
                                {
                                    sccrequests = reader.GetString(1);
                                    
                                    if (sccrequests.Length > 0) {
                                        // Request types arrive as comma-separated integers, so
                                        // "3,5,9" becomes [3, 5, 9]. A blank or non-numeric piece,
                                        // as in "3,,5", makes int.Parse throw. That is logged as
                                        // 1104, SCCEndTxRequestTypes keeps its earlier value, and
                                        // SCCEvents has already been updated. A null or empty
                                        // column leaves the array unchanged.
                                        nco.SCCEndTxRequestTypes = System.Array.ConvertAll(sccrequests.Split(new char[] { ',' }), 
                                            s => {return int.Parse(s);});
                                    }
                                }

                            }
                            
                        }
                    }
                    catch (Exception oEx)
                    {
                        conn.LogException(oEx);
                        nStat = 1104;
                    }
                    finally
                    {
                        if (reader != null)
                            reader.Close();
                    }


                    // work-item tracking events
                    cmt = conn.CreateSqlStoredProc("sgnotify.dbo.spgetwitnotificationcriteria");
                    pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                    pUserID.Value = nco.UserID;
                    cmt.Parameters.Add(pUserID);
                    pErrValRet = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                    pErrValRet.Direction = ParameterDirection.ReturnValue;
                    cmt.Parameters.Add(pErrValRet);

                    reader = null;
                    try
                    {
                        reader = cmt.ExecuteReader(CommandBehavior.SingleResult);
                        if (reader != null && reader.Read())
                        {
                            // Same bit-for-bit conversion as the source-control mask; when there
                            // is no row, WITEvents keeps its value.
                            nco.WITEvents = unchecked((uint)reader.GetInt32(0));
                        }
                    }
                    catch (Exception oEx)
                    {
                        conn.LogException(oEx);
                        nStat = 1104;
                    }
                    finally
                    {
                        if (reader != null)
                            reader.Close();
                    }

                    nStat = VltErr.VLTERR_SUCCESS;

                }


            return nStat;
        }

        /// <summary>
        /// Builds one WITProjectNotification per project row and replaces witpn with the resulting
        /// array, which is empty when no projects are returned. witpn is left unchanged when
        /// execution or any row read throws, and 1104 is returned in that case. No finish message
        /// is logged.
        /// </summary>
        static public int GetWITProjectNotifications(VaultSqlConn conn, int nUserID, ref WITProjectNotification[] witpn)
        {
            WITProjectNotification wnp = null;
            ArrayList projs = new ArrayList();
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;

            if (conn != null)
            {
                nStat = VltErr.VLTERR_SUCCESS;
                SqlCommand cmt = conn.CreateSqlStoredProc("sgvault.dbo.splistalluserworkitemnotificationcriteria");
                SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                pUserID.Value = nUserID;
                cmt.Parameters.Add(pUserID);
                SqlParameter pErrValRet = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                pErrValRet.Direction = ParameterDirection.ReturnValue;
                cmt.Parameters.Add(pErrValRet);

                SqlDataReader reader = null;
                try
                {
                    reader = cmt.ExecuteReader(CommandBehavior.SingleResult);
                    if (reader != null)
                    {
                        nStat = VaultErrorCodes.VE_SUCCESS;
                        while (reader.Read())
                        {
                            wnp = new WITProjectNotification();
                            wnp.ProjectID = reader.GetInt32(0);
                            wnp.Project = reader.GetString(1);
                            // A null column 2 gives Enabled false and AssignmentCriteria 0, and a
                            // value such as 4 gives Enabled true and AssignmentCriteria 4. Both
                            // fields come from the same column, so a stored 0 still counts as
                            // enabled.
                            wnp.Enabled = ((reader.IsDBNull(2)) ? 0 : 1) != 0;
                            wnp.AssignmentCriteria = (reader.IsDBNull(2)) ? 0 : reader.GetInt32(2);
                            
                            projs.Add(wnp);
                        }

                        witpn = (WITProjectNotification[])projs.ToArray(typeof(WITProjectNotification));
                    }
                }
                catch (Exception oEx)
                {
                    conn.LogException(oEx);
                    nStat = 1104;
                }
                finally
                {
                    if (reader != null)
                        reader.Close();
                }
            }

            return nStat;
        }



        /// <summary>
        /// Saves every notification setting for a user and repository in one procedure call. Each
        /// group (email, application, source control, work items, general) is sent with its own
        /// Updated bit, and every group's values are sent on each call whatever the flags say. A
        /// zero RETURN value gives VE_SUCCESS, a nonzero one 1109, and an exception 1104. No finish
        /// message is logged.
        /// </summary>
        static public int SaveNotificationCriteriaOptions(VaultSqlConn conn, UpdateNotificationCriteriaOptions unco)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;

            if (conn != null)
            {
                SqlCommand cmt = conn.CreateSqlStoredProc("sgnotify.dbo.spsavenotificationcriteria");
                // userid params
                SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                pUserID.Value = (int)unco.UserID;
                cmt.Parameters.Add(pUserID);
                SqlParameter pDefRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                pDefRepID.Value = unco.SCCRepID;
                cmt.Parameters.Add(pDefRepID);

                // save email criteria
                SqlParameter pEmailUpdated = new SqlParameter("@emailcriteria", SqlDbType.Bit);
                pEmailUpdated.Value = unco.EmailCriteriaUpdated;
                cmt.Parameters.Add(pEmailUpdated);
                SqlParameter emailNotifEnabled = new SqlParameter("@emailnotification", SqlDbType.Bit);
                emailNotifEnabled.Value = unco.EmailNotificationEnabled;
                cmt.Parameters.Add(emailNotifEnabled);
                SqlParameter pEmailDigest = new SqlParameter("@emaildigest", SqlDbType.Bit);
                pEmailDigest.Value = unco.SendEmailAsDigest;
                cmt.Parameters.Add(pEmailDigest);
                SqlParameter pEmailHtml = new SqlParameter("@emailhtml", SqlDbType.Bit);
                pEmailHtml.Value = unco.SendEmailInHtml;
                cmt.Parameters.Add(pEmailHtml);
                SqlParameter pEmailAddress = new SqlParameter(conn.GetDbResource("EmailParam"), SqlDbType.NVarChar, DatabaseConstants.cMaxEmail);
                pEmailAddress.Value = unco.EmailAddress;
                cmt.Parameters.Add(pEmailAddress);

                // save application criteria
                SqlParameter pAppCriteriaUpdated = new SqlParameter("@appcriteria", SqlDbType.Bit);
                pAppCriteriaUpdated.Value = unco.ApplicationCriteriaUpdated;
                cmt.Parameters.Add(pAppCriteriaUpdated);
                SqlParameter appNotification = new SqlParameter("@appnotification", SqlDbType.Bit);
                appNotification.Value = unco.ApplicationNotificationEnabled;
                cmt.Parameters.Add(appNotification);

                // save scc criteria
                SqlParameter pSCCCriteriaUpdated = new SqlParameter("@scccriteria", SqlDbType.Bit);
                pSCCCriteriaUpdated.Value = unco.SCCCriteriaUpdated;
                cmt.Parameters.Add(pSCCCriteriaUpdated);

                SqlParameter sccevents = new SqlParameter("@sccevents", SqlDbType.BigInt);
                sccevents.Value = unco.SCCEvents;
                cmt.Parameters.Add(sccevents);
                SqlParameter sccendtxevents = new SqlParameter("@sccendtxevents", SqlDbType.NVarChar, 256);
                if (unco.SCCEndTxRequestTypes != null && unco.SCCEndTxRequestTypes.Length > 0) {
                    // Joins the request types with commas, so [3, 5, 9] gives "3,5,9", the same
                    // format GetNotificationCriteria splits. A null or empty array is sent as an
                    // empty string, and the parameter holds at most 256 characters.
                    sccendtxevents.Value = string.Join(",", unco.SCCEndTxRequestTypes);
                } else {
                    sccendtxevents.Value = "";
                }
                
                cmt.Parameters.Add(sccendtxevents);


                // save wit criteria
                SqlParameter pWITCriteriaUpdated = new SqlParameter("@witcriteria", SqlDbType.Bit);
                pWITCriteriaUpdated.Value = unco.WITEventCriteriaUpdated;
                cmt.Parameters.Add(pWITCriteriaUpdated);

                SqlParameter witevents = new SqlParameter("@witevents", SqlDbType.BigInt);
                witevents.Value = unco.WITEvents;
                cmt.Parameters.Add(witevents);
                
                // save general criteria
                SqlParameter pGeneralCriteriaUpdated = new SqlParameter("@generalcriteria", SqlDbType.Bit);
                pGeneralCriteriaUpdated.Value = unco.GeneralCriteriaUpdated;
                cmt.Parameters.Add(pGeneralCriteriaUpdated);
                SqlParameter suppress = new SqlParameter("@suppressmine", SqlDbType.Bit);
                suppress.Value = unco.SuppressSelfGeneratedItems;
                cmt.Parameters.Add(suppress);



                // return value
                SqlParameter pErrValRet = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                pErrValRet.Direction = ParameterDirection.ReturnValue;
                cmt.Parameters.Add(pErrValRet);
                try
                {
                    cmt.ExecuteNonQuery();
                    if ((int)pErrValRet.Value == 0)
                        nStat = VaultErrorCodes.VE_SUCCESS;
                    else
                        nStat = 1109;
                }
                catch (Exception oEx)
                {
                    conn.LogException(oEx);
                    nStat = 1104;
                }
            }

            return nStat;
        }

        static public int UpdateWITProjectSubscription(VaultSqlConn conn, int nUserID, WITProjectNotification witpn)
        {
            if (conn != null)
                conn.LogMessage(VaultLogEntryType.INFORMATION_MESSAGE, "DB: " + MethodInfo.GetCurrentMethod().Name + " started.");
            int nStat = VltErr.VLTERR_SQL_EXCEPTION;

            if (conn != null)
            {
                nStat = VltErr.VLTERR_SUCCESS;
                SqlCommand cmt = conn.CreateSqlStoredProc("sgvault.dbo.spupdateemailnotification");
                SqlParameter uid = new SqlParameter("@uid", SqlDbType.Int);
                uid.Value = nUserID;
                cmt.Parameters.Add(uid);
                SqlParameter projid = new SqlParameter("@projectid", SqlDbType.Int);
                projid.Value = witpn.ProjectID;
                cmt.Parameters.Add(projid);
                SqlParameter enabled = new SqlParameter("@enabled", SqlDbType.Bit);
                enabled.Value = witpn.Enabled;
                cmt.Parameters.Add(enabled);
                SqlParameter sendemail = new SqlParameter("@emailaction", SqlDbType.Int);
                sendemail.Value = witpn.AssignmentCriteria;
                cmt.Parameters.Add(sendemail);
                SqlParameter pErrValRet = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                pErrValRet.Direction = ParameterDirection.ReturnValue;
                cmt.Parameters.Add(pErrValRet);

                try
                {
                    cmt.ExecuteNonQuery();
                }
                catch (Exception oEx)
                {
                    conn.LogException(oEx);
                    nStat = 1104;
                }
            }

            return nStat;
        }
    }
}
