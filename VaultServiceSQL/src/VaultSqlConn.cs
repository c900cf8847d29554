/*
 * Wraps one caller-supplied SqlConnection and at most one SqlTransaction so that the
 * stored-procedure helpers can build commands that join the pending transaction on their own and
 * carry a shared timeout. The usual order is to open the connection, optionally begin a
 * transaction, create commands through CreateSqlCommand or CreateSqlStoredProc, and then commit or
 * roll back. CloseConn rolls back any transaction still pending before it closes. Logging calls
 * are forwarded to the shared VaultLogManager instance, and procedure and parameter names are
 * looked up in a resource manager.
 */
using System;
using System.Reflection;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using VaultServiceBase;

namespace VaultServiceSQL
{
    /// <summary>
    /// Provides environment for database-specific stored procedure calls
    /// </summary>
    public partial class VaultSqlConn
    {
        #region Protected data...

        /// <summary>
        /// Supplied by the constructor or the SqlConn setter; this class opens and closes it but
        /// never creates it.
        /// </summary>
        protected SqlConnection _conn;
        /// <summary>
        /// Non-null only between a successful BeginTransaction and a commit or rollback; whether it
        /// is set decides if new commands are enlisted.
        /// </summary>
        protected SqlTransaction _tran;
        protected System.Resources.ResourceManager _rm;
        /// <summary>
        /// Seconds, copied onto every command built by CreateSqlCommand; the constructor always
        /// replaces this initial 300.
        /// </summary>
        protected int _nCmdTimeout = 300;

        #endregion

        #region Constructors...

        public VaultSqlConn(SqlConnection conn, int nCommandTimeout, System.Resources.ResourceManager rm)
        {
            _conn = conn;
            _nCmdTimeout = nCommandTimeout;

            // With no resource manager given, names come from the string resources embedded in
            // this assembly.
            if (rm != null)
                _rm = rm;
            else
                _rm = new System.Resources.ResourceManager("VaultServiceSQL.StringResources.VaultServiceDB", Assembly.GetExecutingAssembly()); 
        }

        #endregion

        #region Resource text...

        public string GetDbResource(string strResource)
        {
            // ResourceManager.GetString returns null for an unknown key, so a misspelled key
            // yields a null name instead of an exception here.
            return _rm.GetString(strResource);
        }

        #endregion

        #region Property accessors...

        public SqlConnection SqlConn
        {
            get { return _conn; }
            set { _conn = value; }
        }

        public int CommandTimeout
        {
            get { return _nCmdTimeout; }
            set { _nCmdTimeout = value; }
        }

        public bool TransactionStarted
        {
            get { return (_tran != null); }
        }

        public SqlTransaction Transaction
        {
            get { return _tran; }
        }

        #endregion

        #region Public methods for SqlConnection control, including logging helpers...

        public int GetLogLevel()
        {
            return VaultLogManager.Instance.LogLevel;
        }

        public void LogException(Exception e)
        {
            VaultLogManager.Instance.LogException(e);
        }

        public void LogMessage(VaultLogEntryType let, string strMsg)
        {
            VaultLogManager.Instance.LogMessage(let, strMsg);
        }

        /// <summary>
        /// Logs a SQL command and its parameters to the service's log
        /// </summary>
        /// <param name="let">The type of log entry</param>
        /// <param name="cmd">The SQL command to log</param>
        public void LogMessage(VaultLogEntryType let, SqlCommand cmd)
        {
            // Counts the appended parameters so the trailing separator is trimmed only when one
            // was written.
            int nNumParams = 0;
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("Stored procedure call: {0} (", cmd.CommandText); // name of SP

            foreach (SqlParameter prm in cmd.Parameters) // stored procedure arguments
            {
                nNumParams++;
                // SqlParameter.ToString returns the parameter name; both null and DBNull print as
                // NULL, giving for example "Stored procedure call: spx (@a=1, @b=NULL)".
                sb.AppendFormat("{0}={1}, ",
                                    prm.ToString(),
                                    (prm.Value == null || Convert.IsDBNull(prm.Value) ? "NULL" : prm.Value.ToString()));
            }

            // With zero parameters nothing is trimmed and the text ends in "()".
            if (nNumParams > 0)
                sb.Length = sb.Length - 2; // get rid of the last ", "

            sb.Append(")");

            if (cmd.Transaction != null)
            {
                // The hash code tags the transaction so this line can be matched with the begin,
                // commit and rollback messages, which log the same number.
                sb.AppendFormat(" [Transaction: {0}]", cmd.Transaction.GetHashCode());
            }

            VaultLogManager.Instance.LogMessage(let, sb.ToString());
        }


        public void CloseConn()
        {
            // Any uncommitted work is discarded on close; with no transaction pending this does
            // nothing but clear the field.
            RollbackTransaction();

            if (_conn != null && _conn.State == ConnectionState.Open)
            {
                _conn.Close();
            }
        }

        public void OpenConn()
        {
            // The connection state is not checked, so opening an already open SqlConnection throws
            // InvalidOperationException to the caller.
            if (_conn != null)
                _conn.Open();
        }

        public void ClearAllPools()
        {
            // Static call: it empties every SqlClient pool in the process, not only the one behind
            // this connection.
            SqlConnection.ClearAllPools();
        }

        public bool BeginTransaction(IsolationLevel isolationlevel)
        {
            bool bRetVal = false;
            // Nesting is refused: a second call while a transaction is pending returns false and
            // leaves the existing transaction in place.
            if (_conn != null && _tran == null)
            {
                try
                {
                    _tran = _conn.BeginTransaction(isolationlevel);
                    LogMessage(VaultLogEntryType.DebugHIGH, "Beginning SQL transaction " + _tran.GetHashCode());  // DEBUG INFO
                    bRetVal = true;
                }
                catch (Exception e)
                {
                    // The failure is only logged; callers learn of it through the false return
                    // value.
                    LogException(e);
                }
            }

            return bRetVal;
        }

        public bool BeginTransaction()
        {
            return BeginTransaction(IsolationLevel.ReadCommitted);
        }

        public bool CommitTransaction()
        {
            bool bRetVal = false;
            if (_tran != null)
            {
                // Captured before Commit so the log messages can still name the transaction after
                // the field is cleared.
                System.String strTransID = _tran.GetHashCode().ToString();
                try
                {
                    _tran.Commit();
                    bRetVal = true;
                    
                    LogMessage(VaultLogEntryType.DebugHIGH, "SQL transaction " + strTransID + " successfully committed."); // DEBUG INFO
                    
                    // Cleared only on success; after a failed commit the transaction stays set, so
                    // a later RollbackTransaction or CloseConn still reaches it.
                    _tran = null;
                }
                catch (SqlException e)
                {
                    LogMessage(VaultLogEntryType.DebugHIGH, "Failed to commit SQL transaction " + strTransID);  // DEBUG INFO
                    LogException(e);

                    foreach (SqlError err in e.Errors)
                    {
                        LogMessage(VaultLogEntryType.DebugHIGH, "SQL Error Info:" +
                                    "\n\tMessage: " + err.Message +
                                    "\n\tNumber: " + err.Number +
                                    "\n\tState: " + err.State +
                                    "\n\tClass: " + err.Class +
                                    "\n\tProcedure: " + err.Procedure +
                                    "\n\tSource: " + err.Source);

                        if (err.Number == -2) // client only timeout
                        {
                            // After a timeout the connection keeps the transaction set, so the
                            // rollback that follows is expected to fail as well.
                            LogMessage(VaultLogEntryType.DebugHIGH, "A timeout here is client-only, and not cause for concern.  In this case you'll also see a failed rollback below, which is also not cause for concern.");
                        }
                    }
                }
                catch (Exception e)
                {
                    LogMessage(VaultLogEntryType.DebugHIGH, "Failed to commit SQL transaction " + strTransID);  // DEBUG INFO
                    LogException(e);
                }
            }

            return bRetVal;
        }

        public bool RollbackTransaction()
        {
            bool bRetVal = false;
            if (_tran != null)
            {
                // The full stack trace is logged so the caller that caused the rollback can be
                // identified.
                LogMessage(VaultLogEntryType.DebugLOW, "Rolling Back a transaction" + (new System.Diagnostics.StackTrace()).ToString());
                System.String strTransID = _tran.GetHashCode().ToString();
                try
                {
                    _tran.Rollback();
                    LogMessage(VaultLogEntryType.DebugHIGH, "SQL transaction " + strTransID + " successfully rolled back."); // DEBUG INFO
                    bRetVal = true;
                }
                catch (Exception e)
                {
                    LogMessage(VaultLogEntryType.DebugHIGH, "Failed to roll back SQL transaction " + strTransID);  // DEBUG INFO
                    LogException(e);
                    bRetVal = false;
                }
            }

            // Cleared whether or not the rollback succeeded, so a new transaction can be begun
            // afterwards.
            _tran = null;
            return bRetVal;
        }

        /// <summary>
        /// Creates a SQL command to be executed either in the context of a transaction 
        /// if one has been started, or no
        /// </summary>
        /// <param name="strSQL">The SQL text</param>
        /// <returns>A SqlCommand object that will run as SQL text</returns>
        public SqlCommand CreateSqlCommand(string strSQL)
        {
            // SqlClient rejects commands on a connection with a pending local transaction unless
            // they carry that transaction, so it is attached whenever one exists.
            SqlCommand cmd = this._tran == null ? 
                new SqlCommand(strSQL, _conn) :
                new SqlCommand(strSQL, _conn, _tran);
            
            cmd.CommandTimeout = _nCmdTimeout;
            cmd.CommandType = CommandType.Text;

            return cmd;
        }

        /// <summary>
        /// Creates a SQL command that runs a stored procedure to be executed either in 
        /// the context of a transaction if one has been started, or no
        /// </summary>
        /// <param name="strStoredProc">The name of the stored procedure</param>
        /// <returns>A SqlCommand object that will run as a stored procedure</returns>
        public SqlCommand CreateSqlStoredProc(string strStoredProc)
        {
            // Built through CreateSqlCommand so it gets the same timeout and transaction
            // enlistment; only the command type is overridden.
            SqlCommand cmd = this.CreateSqlCommand(strStoredProc);
            cmd.CommandType = CommandType.StoredProcedure;

            return cmd;
        }
        #endregion
    }
}
