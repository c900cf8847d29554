/*
 * Splits a semicolon-separated key/value string into a base part and a password entry, and wraps a
 * SqlConnection with at most one open transaction plus helpers for commands and opening.
 * VaultConnectString parses again on each RawString assignment and rebuilds the text in
 * ConnectString, always putting the password entry last. PluginSQLConn binds the current
 * transaction into each command when the command is created. CloseConn and Dispose roll back any
 * pending transaction before closing the connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Resources;
using System.Text;
using System.Security.Cryptography;

namespace VaultPluginLib
{
  /// <summary>
  /// while this is called connection string it can also be used in a general way to break out
  ///  key/value settings, with additional password support
  /// </summary>
  public class VaultConnectString
  {
    protected string _strRawString;
    protected VaultLib.VaultCrypto _vc;

    protected string _strBase = string.Empty;
    protected string _strPwdHdr = string.Empty;
    protected string _strPwd = string.Empty;
    /// <summary>
    /// When true, the parsed password is stored as written and decrypted only when ConnectString is
    /// read. When false, RawString decrypts it during parsing. The constructor without this flag
    /// keeps the default of true.
    /// </summary>
    protected bool _bPwdIsEncrypted = true;

    public VaultConnectString(VaultLib.VaultCrypto vc, string strConnectString, bool bKeepPwdEncrypted)
    {
      _vc = vc;
      _bPwdIsEncrypted = bKeepPwdEncrypted; //<== keeps pwd encrypted

      RawString = strConnectString; // setting raw string will initialize private properties
    }

    public VaultConnectString(VaultLib.VaultCrypto vc, bool bKeepPwdEncrypted)
    {
      _vc = vc;
      _bPwdIsEncrypted = bKeepPwdEncrypted; //<== keeps pwd encrypted
    }

    public VaultConnectString(VaultLib.VaultCrypto vc)
    {
      _vc = vc;
    }

    public string RawString
    {
      get { return _strRawString; }

      set
      { 
          _strRawString = value;
          // Resetting first means a null or empty string leaves all three parts empty, and a
          // string with no password entry leaves no password header behind.
          _strBase = _strPwdHdr = _strPwd = string.Empty;

          if (_strRawString != null && _strRawString.Length > 0)
          {
            StringBuilder sb = new StringBuilder();

            // Example: "pwd=abc; server=x;db=y" splits into "pwd=abc", " server=x" and "db=y". The
            // first gives header "pwd=" and value "abc", and the base becomes " server=x;db=y;"
            // once the separator below is added.
            string[] keyValues = _strRawString.Split(new char[] { ';' });

            string strPwd = "pwd";
            int LEN_strPwd = strPwd.Length;

            for (int i = 0, n = keyValues.Length; i < n; ++i)
            {
              string strKeyValue = keyValues[i].TrimStart(null);  // skip leading spaces

              // This matches any entry whose key starts with pwd in any case, so "PWD = x" matches
              // with header "PWD =" and value "x". An entry that starts with pwd but has no "="
              // after it is dropped entirely. If several password entries occur, the last one
              // wins.
              int indexOfPwd = strKeyValue.ToLower().IndexOf(strPwd);

              if (indexOfPwd == 0)
              {
                indexOfPwd = strKeyValue.IndexOf(@"=", LEN_strPwd);
                if (indexOfPwd >= LEN_strPwd)
                {
                  string strPwdValue = strKeyValue.Substring(indexOfPwd + 1).Trim();

                  if (!_bPwdIsEncrypted && _vc != null && strPwdValue.Length > 0)
                  {
                    try
                    {
                      strPwdValue = _vc.Decrypt(strPwdValue);
                    }
                    catch (Exception )
                    {
                    //   the value was not encrypted, keep it as it is
                    }
                  }

                  _strPwd = strPwdValue;
                  // The header keeps the key and "=" as written, trimmed, so ConnectString
                  // reproduces the original spelling.
                  _strPwdHdr = strKeyValue.Substring(0, indexOfPwd + 1).Trim();
                }
              }
              else
              {
                // Non-password entries are copied without trimming and with a separator after each
                // one except the last.
                sb.AppendFormat("{0}", keyValues[i]);
                if ((i + 1) < n)
                {
                  sb.Append(@";");
                }
              }
            }
            // A password written before other entries (as the installer writes it) goes last: it needs a separator.
            if (_strPwdHdr.Length > 0 && sb.Length > 0 && sb[sb.Length - 1] != ';')
            {
              sb.Append(@";");
            }

            _strBase = sb.ToString();
          }
      }
    }
    public string ConnectString
    {
      get
      {
        string strPwd = null;

        // The stored password is returned as it is when it was already decrypted during parsing,
        // when there is no crypto object, or when it is null (which becomes empty).
        if (!_bPwdIsEncrypted || _vc == null || _strPwd == null)
        {
          strPwd = (_strPwd != null) ? _strPwd : string.Empty;
        }
        else
        {
          try
          {
            strPwd = _vc.Decrypt(_strPwd);
          }
          catch (Exception)
          {
            // A decryption failure returns null for the whole string instead of throwing, so
            // callers must check for null.
            return null;
          }
        }

        // Example: " server=x;db=y;" + "pwd=" + "abc" gives " server=x;db=y;pwd=abc".
        return string.Format(@"{0}{1}{2}", _strBase, _strPwdHdr, strPwd);
      }
    }
  }



	/// <summary>
	/// Summary description for PluginSQLConn.
	/// </summary>
	public class PluginSQLConn : IDisposable
	{
		protected SqlConnection _conn;
    protected SqlTransaction _tran;
    protected System.Resources.ResourceManager _rm;
		private bool _bDisposed = false;
    /// <summary>
    /// This is in seconds and applies to every command created here. The constructor always
    /// overwrites this default.
    /// </summary>
    protected int _nCmdTimeout = 300;

    private object _memberLock = new object();

    public PluginSQLConn(SqlConnection conn, int nCommandTimeout, System.Resources.ResourceManager rm)
		{
			_conn = conn;
      _nCmdTimeout = nCommandTimeout;

      if (rm != null)
      {
        _rm = rm;
      }
		}

    /// <summary>
    /// Returns an empty string when no resource manager was given. A name the manager cannot find
    /// gives null.
    /// </summary>
    public string GetDbResource(string strResource)
    {
      string strReturn = string.Empty;
      if (_rm != null)
      {
        strReturn = _rm.GetString(strResource);
      }

      return strReturn;
    }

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
      get { return _tran != null; }
    }

    public SqlTransaction Transaction
    {
      get { return _tran; }
    }

    public void CloseConn()
    {
      // Any open transaction is rolled back before closing. A connection that is not open is left
      // alone.
      RollbackTransaction();

      if (_conn != null && _conn.State == System.Data.ConnectionState.Open)
      {
          _conn.Close();
      }
    }

    public void OpenConn()
    {
        if (_conn !=null)
            _conn.Open();
    }

    public void ClearAllPools()
    {
      SqlConnection.ClearAllPools();
    }

    public bool BeginTransaction(IsolationLevel isolationlevel)
    {
      bool bReturn = false;
      // Only one transaction at a time is allowed. Returns false when one is already open, when
      // there is no connection, or when starting it throws, for example on a closed connection.
      if (_conn != null && _tran == null)
      {
        try
        {
          _tran = _conn.BeginTransaction(isolationlevel);
          bReturn = true;
        }
        catch (System.Exception)
        {
        }
      }

      return bReturn;
    }
    public bool BeginTransaction()
    {
      return BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
    }

    public bool CommitTransaction()
    {
      bool bReturn = false;
      if (_tran != null)
      {
        try
        {
          _tran.Commit(); // commit
          bReturn = true;
        }
        catch (Exception )
        {
        }

        _tran = null;  // try clean it up if commit failed
      }

      return bReturn;
    }

    public bool RollbackTransaction()
    {
      bool bReturn = false;
      if (_tran != null)
      {
        try
        {
          _tran.Rollback(); // rollback
          bReturn = true;

        }
        catch (Exception )
        {
        }

        _tran = null;  // try clean it up if rollback failed
      }

      return bReturn;
    }

    public SqlCommand CreateSqlCommand(string strSQL)
    {
      // The transaction is bound only at creation, so a command made before BeginTransaction does
      // not join it.
      SqlCommand command = (_tran == null) ? new SqlCommand(strSQL, _conn) 
                                          : new SqlCommand(strSQL, _conn, _tran);
      command.CommandTimeout = _nCmdTimeout; // better set this
      command.CommandType = CommandType.Text;

      return command;
    }

    public SqlCommand CreateSqlStoredProc(string strStoredProc)
    {
      SqlCommand command = CreateSqlCommand(strStoredProc);
      command.CommandType = CommandType.StoredProcedure;

      return command;
    }
    public static PluginSQLConn CreateSqlConnection(string strConn, int nCommandTimeout, System.Resources.ResourceManager rm)
    {
      PluginSQLConn dbconn = null;

      // A null or empty string yields null rather than an exception. The connection is not opened
      // here.
      if (strConn != null && strConn.Length > 0)
      {
          dbconn = new PluginSQLConn(new SqlConnection(strConn), nCommandTimeout, rm);
      }
  
      return dbconn;
    }

    public static bool OpenSqlConnection(string strConn, int nCommandTimeout, System.Resources.ResourceManager rm,
                                          bool bThrowException, out PluginSQLConn conn, out Exception exGenerated)
    {
      bool bResult = false;
      conn = null;
      exGenerated = null;

      try
      {
        conn = CreateSqlConnection(strConn, nCommandTimeout, rm);
        // A null wrapper from an empty string returns false with no exception recorded.
        if (conn != null)
        {
          conn.OpenConn();
          bResult = true;
        }
      }
      catch (Exception ex)
      {
        // On failure the wrapper is closed and set to null, so the caller never gets a half-open
        // connection. The exception is handed back through exGenerated and rethrown only when
        // asked.
        if (conn != null)
        {
          conn.CloseConn();
          conn = null;
        }
        exGenerated = ex;
        if (bThrowException)
        {
          throw;
        }
      }

      return bResult;
    }

    public static bool OpenSqlConnection(string strConn, int nCommandTimeout, System.Resources.ResourceManager rm,
                                           out PluginSQLConn conn)
    {
      Exception myex = null;
      // Failures are never rethrown here, and only the boolean reports them.
      return OpenSqlConnection(strConn, nCommandTimeout, rm, false, out conn, out myex);
    }

    #region IDisposable Members

    public void Dispose()
    {
      Dispose(true);

      GC.SuppressFinalize(this);
    }

    private void Dispose(bool bDisposing)
    {
      if (!_bDisposed)
      {
        if (bDisposing)
        {
          lock (_memberLock)
          {
            CloseConn();

            _rm = null; 
          }
        }
        _bDisposed = true;
      }
    }
    #endregion
  }
}
