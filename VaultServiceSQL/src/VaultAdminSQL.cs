/*
 * Wraps administration stored procedures of the sgmaster, sgvault and sgdragnet databases as
 * static methods. Each method takes a VaultSqlConn, builds a SqlCommand, runs it and turns the
 * outcome into an integer status or a bool. Readers copy result-set rows by column position into
 * library objects, while writers flatten objects into typed parameters, comma-joined lists or
 * small XML strings. Some methods chain calls on one connection: group and user edits rewrite
 * memberships after the main call, repository options load and save keyword extensions through
 * their own helpers, and backup and restore run between single-user and multi-user switches.
 * Failures come back as codes or as VaultDbException, depending on the method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Text;

using MantisLib;
using VaultLib;
using VaultServiceBase;



namespace VaultServiceSQL
{
  /// <summary>
  /// Static stored-procedure wrappers for administration; most return 0 on success or a numeric
  /// code, and many also throw VaultDbException.
  /// </summary>
  public class VaultAdminSQL : VaultSqlBase
  {
    /// <summary>
    /// The class holds no instance state of its own, and every method shown is static, so the
    /// constructor has nothing to set up.
    /// </summary>
    public VaultAdminSQL()
    {
    }

    /// <summary>
    /// Reads the single text value returned by spgetactivedirectorydomains into domains and returns
    /// 0. Any exception during execute or read is logged through the connection, domains is set to
    /// null and 1104 is returned, so the caller never sees an exception from the query itself. The
    /// finished message sits in the finally block and is therefore logged on both the success and
    /// the failure path.
    /// </summary>
    public static int GetActiveDirectoryDomains(VaultSqlConn connection, out string domains)
    {
      // GetCurrentMethod().Name supplies this method's name for the log text; the started message
      // and the matching finished message are both written only when the connection's log level is
      // exactly 1.
      if (connection != null && connection.GetLogLevel() == 1)
        connection.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      SqlCommand command;
      // The procedure name carries the database and schema, so it resolves in sgmaster whatever
      // database the connection currently uses.
      command = connection.CreateSqlStoredProc("sgmaster.dbo.spgetactivedirectorydomains");

      try
      {
        SqlDataReader reader;
        reader = command.ExecuteReader();
        // Exactly one row is expected; an empty result throws in GetString and returns 1104.
        reader.Read();
        // Column 0 is read with GetString, so a NULL value there throws as well and is reported
        // the same way as a missing row.
        domains = reader.GetString(0);
        reader.Close();
        return 0;
      }
      catch (System.Exception e)
      {
        // The out parameter must be assigned on this path too, which is why domains is set to null
        // before returning the code.
        connection.LogException(e);
        domains = null;
        return 1104;
      }
      finally
      {
        if (connection != null && connection.GetLogLevel() == 1)
          connection.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }

    }

    public static int SetActiveDirectoryDomains(VaultSqlConn connection, string domains)
    {
      if (connection != null && connection.GetLogLevel() == 1)
        connection.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      SqlCommand command;

      command = connection.CreateSqlStoredProc("sgmaster.dbo.spsetactivedirectorydomains");
      // The parameter is added before the try block, so only the execute call is covered by the
      // 1100 mapping.
      AddParam(command, "@domains", domains);
      try
      {
        command.ExecuteNonQuery();
        return 0;
      }
      catch (System.Exception e)
      {
        connection.LogException(e);
        return 1100;
      }
      finally
      {
        if (connection != null && connection.GetLogLevel() == 1)
          connection.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }
    }

    /// <summary>
    /// Builds a VaultServerEmailOptions from the first row of spgetemailsettings, reading ten
    /// columns strictly by position 0 to 9, so the procedure's column order must match these
    /// indexes. No row, a NULL in any column, or a column of another SQL type makes a typed getter
    /// throw; the exception is logged, emailOptions becomes null and 1104 is returned.
    /// </summary>
    public static int GetEmailSettings(VaultSqlConn connection, out VaultServerEmailOptions emailOptions)
    {
      if (connection != null && connection.GetLogLevel() == 1)
        connection.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      SqlCommand command;
      command = connection.CreateSqlStoredProc("sgmaster.dbo.spgetemailsettings");
      try
      {
        SqlDataReader reader;
        reader = command.ExecuteReader();
        reader.Read();

        // The options object is created only after Read, so a failure in ExecuteReader leaves
        // nothing half built.
        emailOptions = new VaultServerEmailOptions();
        emailOptions.ServerURL = reader.GetString(0);
        emailOptions.SMTPServer = reader.GetString(1);
        // Port and connection timeout are int columns, SSL a bit and the authentication type an
        // int; each getter requires exactly that SQL type.
        emailOptions.SMTPPort = reader.GetInt32(2);
        emailOptions.SMTPConnectionTimeout = reader.GetInt32(3);
        emailOptions.SMTPUseSSL = reader.GetBoolean(4);
        emailOptions.SMTPAuthType = reader.GetInt32(5);
        emailOptions.SMTPAuthUserName = reader.GetString(6);
        emailOptions.SMTPAuthPassWord = reader.GetString(7);
        emailOptions.SMTPFromAddress = reader.GetString(8);
        // The stored time is treated as UTC and converted to local; SetEmailSettings writes it
        // back as UTC.
        emailOptions.DigestSendTime = new VaultDateTime(reader.GetDateTime(9).ToLocalTime(), VaultDateTime.LocalKind);
        reader.Close();

        return 0;
      }
      catch (System.Exception e)
      {
        connection.LogException(e);
        emailOptions = null;
        return 1104;
      }
      finally
      {
        if (connection != null && connection.GetLogLevel() == 1)
          connection.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }
    }

    /// <summary>
    /// Writes every field of emailOptions as a named parameter to spsetemailsettings and returns 0,
    /// or 1100 if execution throws. emailOptions must not be null: its fields are read while the
    /// parameters are built, before the try block, so a null argument throws out of the method
    /// instead of becoming a code.
    /// </summary>
    public static int SetEmailSettings(VaultSqlConn connection, VaultServerEmailOptions emailOptions)
    {
      if (connection != null && connection.GetLogLevel() == 1)
        connection.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      SqlCommand command;

      command = connection.CreateSqlStoredProc("sgmaster.dbo.spsetemailsettings");
      // The ten parameters mirror the ten columns GetEmailSettings reads, in the same order, from
      // server URL through digest send time.
      AddParam(command, "serverurl", emailOptions.ServerURL);
      AddParam(command, "smtpserver", emailOptions.SMTPServer);
      AddParam(command, "smtpserverport", emailOptions.SMTPPort);
      AddParam(command, "smtpconnectiontimeout", emailOptions.SMTPConnectionTimeout);
      AddParam(command, "smtpusessl", emailOptions.SMTPUseSSL);
      AddParam(command, "smtpauthenticationtype", emailOptions.SMTPAuthType);
      AddParam(command, "smtpusername", emailOptions.SMTPAuthUserName);
      AddParam(command, "smtppassword", emailOptions.SMTPAuthPassWord);
      AddParam(command, "emailfromaddress", emailOptions.SMTPFromAddress);
      AddParam(command, "digestsendtime", emailOptions.DigestSendTime.ToUniversalTime());
      try
      {
        command.ExecuteNonQuery();
        return 0;
      }
      catch (System.Exception e)
      {
        connection.LogException(e);
        return 1100;
      }
      finally
      {
        if (connection != null && connection.GetLogLevel() == 1)
          connection.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }
    }

    /// <summary>
    /// Puts sgmaster and sgvault, and sgdragnet when Brander.IsVaultPro() is true, into single-user
    /// mode, runs the procedure named by the CreateBackup resource with a file name and
    /// description, and then puts each switched database back into multi-user mode in the finally
    /// block. It returns 0 on success, 1100 when a single-user switch fails and 1104 when the
    /// backup call fails; both early returns still pass through the finally block before leaving.
    /// </summary>
    public static int CreateBackup(VaultSqlConn conn, string filename, string description)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 2204;
      // Each flag records that its database was actually switched, so the finally block reverts
      // only those; for example, if the sgvault switch throws, only masterSetSingle is true and
      // only sgmaster is returned to multi-user mode.
      bool masterSetSingle = false;
      bool vaultSetSingle = false;
      bool dragnetSetSingle = false;
      
      try
      {
        // Set the databases to single user mode for the duration of the backup
        SqlCommand singleCmd = conn.CreateSqlStoredProc("sgmaster.dbo.spsetsingleuser");
        // All three switch commands are created up front, even on editions where the sgdragnet one
        // is never executed; only the ExecuteNonQuery calls depend on the edition.
        SqlCommand sinVaultCmd = conn.CreateSqlStoredProc("sgvault.dbo.spsetsingleuser");
        SqlCommand sinDragnetCmd = conn.CreateSqlStoredProc("sgdragnet.dbo.spsetsingleuser");

        try
        {
          // Each flag is set immediately after its own call succeeds, so the flags stay accurate
          // at whatever point an exception stops the sequence.
          singleCmd.ExecuteNonQuery();
          masterSetSingle = true;
          sinVaultCmd.ExecuteNonQuery();
          vaultSetSingle = true;
          if (Brander.IsVaultPro())
          {
            sinDragnetCmd.ExecuteNonQuery();
            dragnetSetSingle = true;
          }
        }
        catch (System.Exception e0)
        {
          // Switch to single user mode failed, abort the backup.
          conn.LogException(e0);
          // Returning here still runs the finally block, which restores multi-user mode on any
          // database already switched.
          return 1100;
        }

        // The procedure name and the parameter names for this call are looked up through
        // conn.GetDbResource rather than written here.
        SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("CreateBackup"));
        // The timeout is close to int.MaxValue, so long backups are not cut off.
        command.CommandTimeout = 2147483547;
        // File name and description are declared as NVarChar with size 256.
        SqlParameter pFilename = new SqlParameter(conn.GetDbResource("FileNameParam"),
                                                  SqlDbType.NVarChar, 256);
        pFilename.Value = filename;
        command.Parameters.Add(pFilename);
        SqlParameter pDescription = new SqlParameter(conn.GetDbResource("DescriptionParam"),
                                                     SqlDbType.NVarChar, 256);
        pDescription.Value = description;
        command.Parameters.Add(pDescription);
        try
        {
          command.ExecuteNonQuery();
          // ret becomes 0 only here; the other exits from the try block return their own codes
          // directly.
          ret = 0;
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          return 1104;
        }
      }
      finally
      {
        // We need to change back to multi-user operation so the service can run normally
        if (masterSetSingle)
        {
          // Each revert runs in its own try, so a failure on one database is logged and does not
          // stop the remaining databases from being switched back.
          SqlCommand cmdMulti = conn.CreateSqlStoredProc("sgmaster.dbo.spsetmultiuser");
          try
          {
            cmdMulti.ExecuteNonQuery();
          }
          catch (System.Exception e1)
          {
            conn.LogException(e1);
          }
        }
        if (vaultSetSingle)
        {
          SqlCommand vaultCmdMulti = conn.CreateSqlStoredProc("sgvault.dbo.spsetmultiuser");
          try
          {
            vaultCmdMulti.ExecuteNonQuery();
          }
          catch (System.Exception e2)
          {
            conn.LogException(e2);
          }
        }
        if (dragnetSetSingle)
        {
          SqlCommand cmdMulti = conn.CreateSqlStoredProc("sgdragnet.dbo.spsetmultiuser");
          try
          {
            cmdMulti.ExecuteNonQuery();
          }
          catch (System.Exception e3)
          {
            conn.LogException(e3);
          }
        }
      }

      // This finished message follows the finally block, so it is written only when the method
      // reaches its end; the 1100 and 1104 returns leave before it.
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    /// <summary>
    /// Deletes the backup named by filename through the DeleteBackup resource procedure, without
    /// any single-user switch. Unlike CreateBackup it has no failure code: an execution error is
    /// logged and rethrown unchanged with throw, so the caller receives the original exception and
    /// its stack trace, and the only value ever returned is 0.
    /// </summary>
    public static int DeleteBackup(VaultSqlConn conn, string filename)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      // ret starts at 1 but is either set to 0 after the call or bypassed by the rethrow.
      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteBackup"));
      command.CommandTimeout = 2147483547;
      SqlParameter pFilename = new SqlParameter(conn.GetDbResource("FileNameParam"),
                                                SqlDbType.NVarChar, 256);
      pFilename.Value = filename;
      command.Parameters.Add(pFilename);
      try
      {
        command.ExecuteNonQuery();
        ret = 0;
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        throw;
      }
      finally
      {
        if (conn != null && conn.GetLogLevel() == 1)
          conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }

      return ret;
    }

    /// <summary>
    /// Fills the caller's vOptions in place for vOptions.RepID from one reader with up to four
    /// result sets: the main settings row, then mergeable file extensions, file exclusions and
    /// folder exclusions, each a list of strings in column 0. After closing that reader it loads
    /// keyword expansion entries with a second query through GetKeywordExtensions. Any exception
    /// from either query is logged and replaced by VaultDbException(1104), so the caller receives
    /// either a status or that exception.
    /// </summary>
    public static int ListRepositoryOptions(VaultSqlConn conn, VaultRepositoryOptions vOptions)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      // vOptions must be non-null and carry the repository ID before the call, because its RepID
      // is read while the parameters are built.
      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("ListRepositoryOptions"));
      SqlParameter repidParm = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
      // The same object receives the results, so any field the result sets do not supply keeps the
      // value the caller put there.
      repidParm.Value = vOptions.RepID;
      command.Parameters.Add(repidParm);

      SqlDataReader reader = null;
      try
      {
        reader = command.ExecuteReader();
        if (reader != null)
        {
          // The result of Read is not examined; if the first set has no row, the typed getters
          // below throw and the method reports 1104.
          reader.Read();
          // First, get the settings from the main table
          vOptions.CheckInCommentReq = reader.GetBoolean(0);
          vOptions.ExclusiveLocksRequired = reader.GetBoolean(1);
          // Column 2 is a smallint, so it is read with GetInt16 and widened to int; GetInt32 on
          // that column type would throw.
          vOptions.DefaultEOL = (int)reader.GetInt16(2);
          // Columns 3, 4 and 8 may be NULL and are skipped when they are, leaving the caller's
          // values; columns 0, 1, 2, 5, 6 and 7 are read without a NULL check.
          if (!reader.IsDBNull(3))
            vOptions.ExpandKeywords = reader.GetBoolean(3);
          if (!reader.IsDBNull(4))
            vOptions.BugURL = reader.GetString(4);
          vOptions.BugTrackingApp = (int)reader.GetInt32(5);
          vOptions.RequireBugID = reader.GetBoolean(6);
          if (!reader.IsDBNull(8)) // BugTrackingAppExtraData;
            vOptions.BugTrackingAppExtraData = reader.GetString(8);

          // Column 7 is read after column 8; the order has no effect since the reader is not
          // sequential.
          vOptions.DefaultAccess = VaultLib.Misc.ParseRepositoryAccess(reader.GetString(7));
          
          // Next, get the mergeable file extensions
          if (reader.NextResult())
          {
            // Only non-null values are kept, and the array is assigned only when at least one
            // survives, so an empty set leaves MergeableFileExtensions exactly as the caller had
            // it, for example null.
            VaultStringColl vstrExtens = new VaultStringColl();
            while (reader.Read())
              if (!reader.IsDBNull(0))
                vstrExtens.Add(reader.GetString(0));
            int count = vstrExtens.Count;
            if (count > 0)
            {
              // The collected strings are copied into a new array of exactly count entries, in the
              // order the rows arrived.
              vOptions.MergeableFileExtensions = new string[count];
              for (int m = 0; m < count; m++)
                vOptions.MergeableFileExtensions[m] = vstrExtens[m];
            }
            ret = 0;
          }

          // Next, get the file exclusion list
          if (reader.NextResult())
          {
            // File exclusions follow the same rules as the extensions: NULL rows are dropped and
            // an empty set leaves FileExclusionList untouched.
            VaultStringColl vstrExcFiles = new VaultStringColl();
            while (reader.Read())
              if (!reader.IsDBNull(0))
                vstrExcFiles.Add(reader.GetString(0));
            int count = vstrExcFiles.Count;
            if (count > 0)
            {
              vOptions.FileExclusionList = new string[count];
              for (int m = 0; m < count; m++)
                vOptions.FileExclusionList[m] = vstrExcFiles[m];
            }
            ret = 0;
          }

          // Next, get the folder exclusion list
          if (reader.NextResult())
          {
            // Folder exclusions use the same pattern again for FolderExclusionList.
            VaultStringColl vstrExcFolders = new VaultStringColl();
            while (reader.Read())
              if (!reader.IsDBNull(0))
                vstrExcFolders.Add(reader.GetString(0));
            int count = vstrExcFolders.Count;
            if (count > 0)
            {
              vOptions.FolderExclusionList = new string[count];
              for (int m = 0; m < count; m++)
                vOptions.FolderExclusionList[m] = vstrExcFolders[m];
            }
            ret = 0;
          }
          // The reader is closed before GetKeywordExtensions, which runs a second command and
          // reader on the same connection.
          reader.Close();

          // Get the keyword expansion list
          ArrayList keywords = null;
          // This call replaces any earlier ret, so a missing list result set does not leave 1 when
          // keywords load.
          ret = GetKeywordExtensions(conn, vOptions.RepID, ref keywords);
          // GetKeywordExtensions creates a new ArrayList on its normal return, so keywords is not
          // null here; ToArray with typeof(KeywordFile) copies the entries into a typed array and
          // throws if any element has another type.
          vOptions.KeywordExpansionInfo = (KeywordFile[])keywords.ToArray(typeof(KeywordFile));
        }
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1104;
        // The thrown VaultDbException carries only the code 1104; the original exception is
        // recorded by LogException just before.
        throw new VaultDbException(ret);
      }
      finally
      {
        if (conn != null && conn.GetLogLevel() == 1)
          conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }
      
      return ret;
    }

    /// <summary>
    /// Writes vOptions for vOptions.RepID through the SetRepositoryOptions resource procedure and
    /// then, when KeywordExpansionInfo is non-null, replaces the repository's keyword extension
    /// list through SaveKeywordExtensions. The three string lists are flattened to comma-joined
    /// text. Any exception, including the VaultDbException that SaveKeywordExtensions throws, is
    /// logged and rethrown as VaultDbException(1103); success returns 0 or whatever
    /// SaveKeywordExtensions returned.
    /// </summary>
    public static int SetRepositoryOptions(VaultSqlConn conn, VaultRepositoryOptions vOptions)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      // Every parameter is built before the try block, so an exception while reading vOptions or
      // looking up a resource name leaves the method as it is rather than as code 1103.
      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("SetRepositoryOptions"));
      SqlParameter pRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
      pRepID.Value = vOptions.RepID;
      command.Parameters.Add(pRepID);
      SqlParameter pReqChkCmnt = new SqlParameter(conn.GetDbResource("ReqChkCmntParam"), SqlDbType.Bit);
      pReqChkCmnt.Value = vOptions.CheckInCommentReq;
      command.Parameters.Add(pReqChkCmnt);
      SqlParameter pReqBugID = new SqlParameter(conn.GetDbResource("ReqBugIDParam"), SqlDbType.Bit);
      pReqBugID.Value = vOptions.RequireBugID;
      command.Parameters.Add(pReqBugID);
      // ExpandKeywords goes through the AddParam helper, while the neighbouring flags are built as
      // explicit Bit parameters.
      AddParam(command, conn.GetDbResource("EnableKeywordParam"), vOptions.ExpandKeywords);
      SqlParameter pReqExcLoc = new SqlParameter(conn.GetDbResource("ReqExcLocksParam"), SqlDbType.Bit);
      pReqExcLoc.Value = vOptions.ExclusiveLocksRequired;
      command.Parameters.Add(pReqExcLoc);
      SqlParameter pEOL = new SqlParameter(conn.GetDbResource("DefaultEOLParam"), SqlDbType.SmallInt);
      pEOL.Value = vOptions.DefaultEOL;
      command.Parameters.Add(pEOL);
      SqlParameter pBugURL = new SqlParameter(conn.GetDbResource("BugURLParam"), SqlDbType.NVarChar, 256);
      // A null BugURL is sent as an empty string rather than as no value.
      pBugURL.Value = (vOptions.BugURL == null) ? "" : vOptions.BugURL;
      command.Parameters.Add(pBugURL);
      // The @repdefaultaccess name is written literally here, unlike the resource-based names
      // around it, and the value is whatever Misc.MapRepositoryAccess returns for DefaultAccess.
      AddParam(command, "@repdefaultaccess", Misc.MapRepositoryAccess(vOptions.DefaultAccess));
      SqlParameter pBugApp = new SqlParameter(conn.GetDbResource("BugTrackingAppParam"), SqlDbType.Int);
      pBugApp.Value = vOptions.BugTrackingApp;
      command.Parameters.Add(pBugApp);
      // The extra data parameter is sent only when it is non-empty; otherwise the procedure's
      // default applies.
      if (vOptions.BugTrackingAppExtraData != null && vOptions.BugTrackingAppExtraData.Length > 0)
      {
        SqlParameter pBugAppData = new SqlParameter(conn.GetDbResource("BugAppExtraDataParam"), SqlDbType.NVarChar, 256);
        pBugAppData.Value = vOptions.BugTrackingAppExtraData;
        command.Parameters.Add(pBugAppData);
      }
      // A null MergeableFileExtensions array sends no parameter at all, the same as an empty
      // array.
      if (vOptions.MergeableFileExtensions != null)
      {
        StringBuilder sb = new StringBuilder();
        // Join example: extensions {"cs", "txt"} build "cs,txt," and the trailing separator is cut
        // by taking sb.Length - 1 characters, leaving "cs,txt". A null element formats as empty
        // text, so {"a", null} gives "a,".
        foreach (string ext in vOptions.MergeableFileExtensions)
          sb.AppendFormat("{0}{1}", ext, ",");

        // An empty array leaves the parameter out instead of sending an empty string.
        if (sb.Length > 0)
        {
          SqlParameter pExt = new SqlParameter(conn.GetDbResource("FileExtParam"), SqlDbType.NVarChar, 2048);
          // The substring keeps all but the last separator; sb.Length is at least 1 here, because
          // a non-empty array always appends a separator per element.
          pExt.Value = sb.ToString(0, sb.Length - ",".Length);
          command.Parameters.Add(pExt);
        }
      }
      // File and folder exclusion lists use the same join and the same skip for null or empty
      // arrays, each into its own NVarChar(2048) parameter.
      if (vOptions.FileExclusionList != null)
      {
        StringBuilder sb = new StringBuilder();
        foreach (string ext in vOptions.FileExclusionList)
          sb.AppendFormat("{0}{1}", ext, ",");

        if (sb.Length > 0)
        {
          SqlParameter pExt = new SqlParameter(conn.GetDbResource("FileExclusionParam"), SqlDbType.NVarChar, 2048);
          pExt.Value = sb.ToString(0, sb.Length - ",".Length);
          command.Parameters.Add(pExt);
        }
      }
      if (vOptions.FolderExclusionList != null)
      {
        StringBuilder sb = new StringBuilder();
        foreach (string ext in vOptions.FolderExclusionList)
          sb.AppendFormat("{0}{1}", ext, ",");

        if (sb.Length > 0)
        {
          SqlParameter pExt = new SqlParameter(conn.GetDbResource("FolderExclusionParam"), SqlDbType.NVarChar, 2048);
          pExt.Value = sb.ToString(0, sb.Length - ",".Length);
          command.Parameters.Add(pExt);
        }
      }
      // The settings call and the keyword save run as separate statements, and the keyword save
      // starts only after the settings call returned.
      try
      {
        command.ExecuteNonQuery();

        // Next, save the file extensions for keyword expansion (options sent without the list leave it as it is)
        ret = (vOptions.KeywordExpansionInfo == null) ? 0 : SaveKeywordExtensions(conn, vOptions.RepID, vOptions.KeywordExpansionInfo);
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1103;
        throw new VaultDbException(ret);
      }
      finally
      {
        if (conn != null && conn.GetLogLevel() == 1)
          conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }

      return ret;
    }

    /// <summary>
    /// Returns every row of the ListBackups resource procedure as a VaultBackup holding file name,
    /// description and backup date. vbc is a new collection even when execution fails. An execute
    /// failure is logged and thrown as VaultDbException(1104); errors while reading the rows happen
    /// outside any try and reach the caller unchanged.
    /// </summary>
    public static int ListBackups(VaultSqlConn conn, out VaultBackupColl vbc)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      // vbc is assigned before the try so the out parameter has a value on every normal return.
      vbc = new VaultBackupColl();
      int ret = 1;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("ListBackups"));
      SqlDataReader reader = null;
      try
      {
        reader = command.ExecuteReader();
        ret = 0;
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1104;
        throw new VaultDbException(ret);
      }
      // ret is already 0 here, since any execute failure has thrown before this point.
      if (reader != null)
      {
        while (reader.Read())
        {
          VaultBackup backup = new VaultBackup();
          backup.FileName = reader.GetString(0);
          backup.Description = reader.GetString(1);
          // The stored date is treated as UTC and converted to local time; a DateTime of
          // unspecified kind is taken as UTC by ToLocalTime.
          backup.BackupDate = new VaultDateTime(reader.GetDateTime(2).ToLocalTime(),
                                                VaultDateTime.LocalKind);
          vbc.Add(backup);
        }
        reader.Close();
      }
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    /// <summary>
    /// Switches the databases to single-user mode as CreateBackup does, runs a restore command
    /// chosen by edition, then runs a user setup command, and finally switches each changed
    /// database back to multi-user mode. A failed single-user switch returns 1100; a failure in the
    /// restore or setup command is logged and thrown as VaultDbException(2205) after the finally
    /// block has reverted the databases. Success returns 0.
    /// </summary>
    public static int Restore(VaultSqlConn conn, VaultRestore vRestore)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      // ret starts at 2205 and is set to 0 only after the restore command succeeds; the setup step
      // leaves it at 0 when it also succeeds.
      int ret = 2205;

      // These flags work as in CreateBackup: only databases whose switch succeeded are switched
      // back.
      bool masterSetSingle = false;
      bool vaultSetSingle = false;
      bool dragnetSetSingle = false;

      try
      {
        // Set the databases to single user mode for the duration of the restore
        SqlCommand singleCmd = conn.CreateSqlStoredProc("sgmaster.dbo.spsetsingleuser");
        SqlCommand sinVaultCmd = conn.CreateSqlStoredProc("sgvault.dbo.spsetsingleuser");
        SqlCommand sinDragnetCmd = conn.CreateSqlStoredProc("sgdragnet.dbo.spsetsingleuser");

        try
        {
          singleCmd.ExecuteNonQuery();
          masterSetSingle = true;
          sinVaultCmd.ExecuteNonQuery();
          vaultSetSingle = true;
          if (Brander.IsVaultPro())
          {
            sinDragnetCmd.ExecuteNonQuery();
            dragnetSetSingle = true;
          }
        }
        catch (System.Exception e0)
        {
          // Switch to single user mode failed, abort the restore.
          conn.LogException(e0);
          return 1100;
        }

        SqlCommand command;
        // Brander.IsVaultStd() selects the RestoreVault resource and every other edition uses
        // RestoreFortress; both are built with CreateSqlCommand rather than CreateSqlStoredProc,
        // which the other calls in this class use.
        if (Brander.IsVaultStd())
          command = conn.CreateSqlCommand(conn.GetDbResource("RestoreVault"));
        else
          command = conn.CreateSqlCommand(conn.GetDbResource("RestoreFortress"));

        // Rebuild backup file name from the file name specified by the user
        AddParam(command, "sgmasterbackupfilename", "sgmaster_" + vRestore.FileName);
        // For a user file name of "nightly.bak" the parameters become "sgmaster_nightly.bak",
        // "sgvault_nightly.bak" and, on Pro, "sgdragnet_nightly.bak".
        AddParam(command, "sgvaultbackupfilename", "sgvault_" + vRestore.FileName);
        if (Brander.IsVaultPro())
          AddParam(command, "sgdragnetbackupfilename", "sgdragnet_" + vRestore.FileName);

        // The restore call has its own try so its failure can be logged and turned into code 2205
        // before the finally block runs.
        try
        {
          command.ExecuteNonQuery();
          ret = 0;
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          ret = 2205;
          throw new VaultDbException(ret);
        }
        // The user setup script runs only after a successful restore.
        SqlCommand userCommand;
        // The setup command is chosen by the same edition test as the restore command.
        if (Brander.IsVaultStd())
          userCommand = conn.CreateSqlCommand(conn.GetDbResource("VaultUserSetup"));
        else
          userCommand = conn.CreateSqlCommand(conn.GetDbResource("FortressUserSetup"));

        try
        {
          userCommand.ExecuteNonQuery();
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          ret = 2205;
          throw new VaultDbException(ret);
        }
      }
      finally
      {
        // We need to change back to multi-user operation so the service can run normally
        if (masterSetSingle)
        {
          // The revert blocks match CreateBackup's, but here the finished message is also logged
          // inside the finally block, so it appears on every exit, including the early 1100 return
          // and the thrown exceptions.
          SqlCommand cmdMulti = conn.CreateSqlStoredProc("sgmaster.dbo.spsetmultiuser");
          try
          {
            cmdMulti.ExecuteNonQuery();
          }
          catch (System.Exception e1)
          {
            conn.LogException(e1);
          }
        }
        if (vaultSetSingle)
        {
          SqlCommand cmdSVMulti = conn.CreateSqlStoredProc("sgvault.dbo.spsetmultiuser");
          try
          {
            cmdSVMulti.ExecuteNonQuery();
          }
          catch (System.Exception e2)
          {
            conn.LogException(e2);
          }
        }
        if (dragnetSetSingle)
        {
          SqlCommand cmdMulti = conn.CreateSqlStoredProc("sgdragnet.dbo.spsetmultiuser");
          try
          {
            cmdMulti.ExecuteNonQuery();
          }
          catch (System.Exception e3)
          {
            conn.LogException(e3);
          }
        }

        if (conn != null && conn.GetLogLevel() == 1)
          conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }
      return ret;
    }

    /// <summary>
    /// Runs the AddRights resource procedure once per item in vFolderRights, reusing one command
    /// and four parameter objects; each pass clears the collection and adds the same parameters
    /// back with the item's values. The first failure is logged and thrown as
    /// VaultDbException(1100), so earlier items stay applied and later items are not tried. An
    /// empty array returns 0 without any database call, and a null array throws from the foreach.
    /// </summary>
    public static int AddRights(VaultSqlConn conn, VaultFolderRightsItem[] vFolderRights)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 0;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("AddRights"));
      command.CommandTimeout = 2147483547;

      // The parameters are created once, outside the loop, and only their values change per item.
      SqlParameter pObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
      SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
      SqlParameter pGroupID = new SqlParameter(conn.GetDbResource("GroupIDParam"), SqlDbType.Int);
      SqlParameter pRights = new SqlParameter(conn.GetDbResource("RightsParam"), SqlDbType.Int);

      foreach(VaultFolderRightsItem folderRightsItem in vFolderRights)
      {
        // Clearing first matters because a SqlParameter already held by a collection cannot be
        // added again; without the Clear the second pass would throw.
        command.Parameters.Clear();

        pObjID.Value = folderRightsItem.FolderID;
        command.Parameters.Add(pObjID);
        pUserID.Value = folderRightsItem.UserID;
        command.Parameters.Add(pUserID);
        pGroupID.Value = folderRightsItem.GroupID;
        command.Parameters.Add(pGroupID);
        pRights.Value = folderRightsItem.FolderRights;
        command.Parameters.Add(pRights);
        try
        {
          command.ExecuteNonQuery();
          ret = 0;
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          ret = 1100;
          // The thrown exception stops the loop, so items after the failing one are never sent.
          throw new VaultDbException(ret);
        }
      }
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    /// <summary>
    /// Removes rights the same way AddRights adds them, one procedure call per item with the
    /// folder, user and group IDs and no rights value. The first failure is thrown as
    /// VaultDbException(1100), and an empty array makes no call and returns 0.
    /// </summary>
    public static int RemoveRights(VaultSqlConn conn, VaultFolderRightsItem[] vFolderRights)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 0;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("RemoveRights"));
      command.CommandTimeout = 2147483547;

      SqlParameter pObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
      SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
      SqlParameter pGroupID = new SqlParameter(conn.GetDbResource("GroupIDParam"), SqlDbType.Int);

      foreach(VaultFolderRightsItem folderRightsItem in vFolderRights)
      {
        // The same Clear-then-Add cycle as AddRights lets the three parameter objects be reused on
        // every pass.
        command.Parameters.Clear();

        pObjID.Value = folderRightsItem.FolderID;
        command.Parameters.Add(pObjID);
        pUserID.Value = folderRightsItem.UserID;
        command.Parameters.Add(pUserID);
        pGroupID.Value = folderRightsItem.GroupID;
        command.Parameters.Add(pGroupID);
        try
        {
          command.ExecuteNonQuery();
          ret = 0;
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          ret = 1100;
          throw new VaultDbException(ret);
        }
      }
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    /// <summary>
    /// Copies the rights of one user to another in a single call, passing nUserIDToCopyFrom as the
    /// member ID parameter and nUserIDToCopyTo as the new-user parameter. Unlike AddRights it does
    /// not throw: an execution failure is logged and 1100 is returned.
    /// </summary>
    public static int CopyRights(VaultSqlConn conn, int nUserIDToCopyFrom, int nUserIDToCopyTo)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("CopyRights"));
      // The source user travels in the MemberIDParam parameter and the target user in
      // NewUserIDParam.
      SqlParameter nMemberIDParam = new SqlParameter(conn.GetDbResource("MemberIDParam"), SqlDbType.Int);
      nMemberIDParam.Value = nUserIDToCopyFrom;
      command.Parameters.Add(nMemberIDParam);
      SqlParameter nNewUserIDParam = new SqlParameter(conn.GetDbResource("NewUserIDParam"), SqlDbType.Int);
      nNewUserIDParam.Value = nUserIDToCopyTo;
      command.Parameters.Add(nNewUserIDParam);
      try
      {
        command.ExecuteNonQuery();
        ret = 0;
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1100;
      }
      finally
      {
        if (conn != null && conn.GetLogLevel() == 1)
          conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }
      return ret;
    }

    /// <summary>Gets the default rights assigned to all users.</summary>
    /// <param name="conn">Database connection.</param>
    /// <param name="ht">Hashtable of (userID,rights) pairs.</param>
    public static int ListDefaultRights(VaultSqlConn conn, ref Hashtable ht)
    {
      // Each row becomes a VaultFolderRightsItem in the caller's ht, keyed by its user ID, with
      // FolderID and GroupID set to 0. ht must be non-null; a user ID that is already in the table
      // makes Hashtable.Add throw, which is logged and reported as VaultDbException(1104).
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      SqlCommand command = conn.CreateSqlCommand(conn.GetDbResource("ListDefaultRights"));
      try
      {
        SqlDataReader reader = null;
        reader = command.ExecuteReader();
        if (reader != null)
        {
          while (reader.Read())
          {
            VaultFolderRightsItem item = new VaultFolderRightsItem();
            item.FolderID = 0;
            // Columns are read out of order: column 2 holds the rights, column 0 the user ID and
            // column 1 the name. The int is cast to uint, so in the default unchecked context a
            // stored -1 becomes 4294967295.
            item.FolderRights = (uint)reader.GetInt32(2);
            item.GroupID = 0;
            item.UserID = reader.GetInt32(0);
            item.UserName = reader.GetString(1); 
            // The boxed user ID is the key, so the caller looks items up by the same int.
            ht.Add(item.UserID, item);
          }
          reader.Close();
        }
        ret = 0;
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1104;
        throw new VaultDbException(ret);
      }
      finally
      {
        if (conn != null && conn.GetLogLevel() == 1)
          conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }
      return ret;
    }

    /// <summary>
    /// Lists the rights assignments for one folder path in repository nRepID and sorts each row
    /// into one of three caller-supplied collections: group assignments, direct user assignments,
    /// and user rights that come through a group. The path is passed through
    /// VaultServiceSQLSystem.MakeCheckedPath, lower-cased and cut to 1024 characters before it is
    /// sent. Rows with neither a user nor a group are read but not added anywhere. Failures are
    /// logged and thrown as VaultDbException(1104).
    /// </summary>
    public static int ListRightsByFolder(VaultSqlConn conn, int nRepID, string strAbsolutePath,
                                         ref VaultFolderRightsItemColl groupRightAssignments,
                                         ref VaultFolderRightsItemColl userRightAssignments,
                                         ref VaultFolderRightsItemColl userAssignmentsFromGroups)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int nCode = 1;

      // The procedure is looked up under the ListRightsByFullPath resource name, which differs
      // from this method's name.
      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("ListRightsByFullPath"));

      SqlParameter nRepIDParam = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
      nRepIDParam.Value = nRepID;
      command.Parameters.Add(nRepIDParam);

      // Lower-casing here means paths that differ only in case are sent as the same value.
      strAbsolutePath = VaultServiceSQLSystem.MakeCheckedPath(strAbsolutePath).ToLower();
      // The path is cut to 1024 characters to fit the NVarChar(1024) parameter.
      strAbsolutePath = strAbsolutePath.Length <= 1024 ? strAbsolutePath : strAbsolutePath.Substring(0, 1024);
      SqlParameter nFullPathParam = new SqlParameter(conn.GetDbResource("FullPathParam"), SqlDbType.NVarChar, 1024);
      nFullPathParam.Value = strAbsolutePath;
      command.Parameters.Add(nFullPathParam);
      
      try
      {
        SqlDataReader reader = null;
        reader = command.ExecuteReader();
        if (reader != null)
        {
          nCode = 0;
          while (reader.Read())
          {
            VaultFolderRightsItem item = new VaultFolderRightsItem();
            item.FolderID = reader.GetInt64(0);
            item.RepID = reader.GetInt32(1);
            // NULL user or group columns become 0, which the classification below treats as
            // absent.
            item.UserID = !reader.IsDBNull(2) ? reader.GetInt32(2) : 0;
            item.GroupID = !reader.IsDBNull(3) ? reader.GetInt32(3) : 0;
            // A row with a group and no user is a group assignment; a row with both is a user's
            // right inherited through a group.
            if (item.UserID == 0 && item.GroupID != 0)
            {
              // A separate item is built for group rows instead of reusing item; it carries the
              // group name from column 7 and no user name.
              VaultFolderRightsItem groupItem = new VaultFolderRightsItem();
              groupItem.FolderID = reader.GetInt64(0);
              groupItem.RepID = reader.GetInt32(1);
              groupItem.UserID = 0;
              groupItem.GroupID = reader.GetInt32(3);
              groupItem.GroupName = reader.GetString(7);
              groupItem.Path = reader.GetString(4);
              groupItem.FolderRights = (uint)reader.GetInt32(5);
              groupRightAssignments.Add(groupItem);
            }
            else
            {
              item.Path = reader.GetString(4);
              item.FolderRights = (uint)reader.GetInt32(5);
              // User and group names are read only for the IDs that are present, so a NULL name
              // column is not touched for an absent ID.
              if (item.UserID != 0)
                item.UserName = reader.GetString(6);
              if (item.GroupID != 0)
                item.GroupName = reader.GetString(7);
              // Example: UserID 5 with GroupID 0 goes to userRightAssignments, and UserID 5 with
              // GroupID 3 goes to userAssignmentsFromGroups.
              if (item.UserID != 0 && item.GroupID != 0)
                userAssignmentsFromGroups.Add(item);
              else if (item.UserID != 0)
                userRightAssignments.Add(item);
            }
          }
          reader.Close();
        }
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        nCode = 1104;
        throw new VaultDbException(nCode);
      }
      finally
      {
        if (conn != null && conn.GetLogLevel() == 1)
          conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }
      return nCode;
    }

    /// <summary>
    /// Appends each of nUserID's folder rights rows to vRights and tags every item with nUserID,
    /// because the rows carry no user column; a group name is read only when the group ID in column
    /// 2 is nonzero. A null reader raises VaultDbException(1104); every exception, including that
    /// one, is logged and rethrown unchanged by the catch.
    /// </summary>
    public static int ListRightsByUser(VaultSqlConn conn, int nUserID, ref VaultFolderRightsItemColl vRights)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;
      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("ListRights"));
      SqlParameter nUserIDParam = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
      nUserIDParam.Value = nUserID;
      command.Parameters.Add(nUserIDParam);
      try
      {
        SqlDataReader reader = null;
        reader = command.ExecuteReader();
        if (reader != null)
        {
          ret = 0;
          // One variable is reused, but a new item is created on each pass, so every row adds a
          // distinct object.
          VaultFolderRightsItem vfri = null;
          while (reader.Read())
          {
            vfri = new VaultFolderRightsItem();
            vfri.FolderID = reader.GetInt64(0);
            vfri.RepID = reader.GetInt32(1);
            // Column 2 is read with GetInt32 and no NULL check, so the procedure must return 0
            // rather than NULL for rights held directly by the user.
            vfri.GroupID = reader.GetInt32(2);
            vfri.UserID = nUserID;
            vfri.Path = reader.GetString(3);
            vfri.FolderRights = (uint)reader.GetInt32(4);
            // A GroupID of 0 marks a direct right; only a nonzero ID has a group name in column 5.
            if (vfri.GroupID != 0)
              vfri.GroupName = reader.GetString(5);

            vRights.Add(vfri);
          }
          reader.Close();
        }
        else
        {
          ret = 1104;
          throw new VaultDbException(ret);
        }
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        throw;
      }
      finally
      {
        if (conn != null && conn.GetLogLevel() == 1)
          conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }
      return ret;
    }

    /// <summary>
    /// Appends folder rights for group nGroupID to vRights, passing nUserID to the procedure as
    /// well. Unlike ListRightsByUser, the items get no user ID and no group name. Error handling
    /// matches ListRightsByUser: a null reader raises VaultDbException(1104) and every exception is
    /// logged and rethrown unchanged.
    /// </summary>
    public static int ListRightsByGroup(VaultSqlConn conn, int nUserID, int nGroupID, ref VaultFolderRightsItemColl vRights)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("ListRightsByGroup"));
      SqlParameter nUserIDParam = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
      nUserIDParam.Value = nUserID;
      command.Parameters.Add(nUserIDParam);
      SqlParameter nGroupIDParam = new SqlParameter(conn.GetDbResource("GroupIDParam"), SqlDbType.Int);
      nGroupIDParam.Value = nGroupID;
      command.Parameters.Add(nGroupIDParam);
      try
      {
        SqlDataReader reader = null;
        reader = command.ExecuteReader();
        if (reader != null)
        {
          ret = 0;
          VaultFolderRightsItem vfri = null;
          while (reader.Read())
          {
            vfri = new VaultFolderRightsItem();
            vfri.FolderID = reader.GetInt64(0);
            vfri.RepID = reader.GetInt32(1);
            // The group ID is taken from each row rather than from nGroupID.
            vfri.GroupID = reader.GetInt32(2);
            vfri.Path = reader.GetString(3);
            vfri.FolderRights = (uint)reader.GetInt32(4);
            vRights.Add(vfri);
          }
          reader.Close();
        }
        else
        {
          ret = 1104;
          throw new VaultDbException(ret);
        }
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        throw;
      }
      finally
      {
        if (conn != null && conn.GetLogLevel() == 1)
          conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }
      return ret;
    }

    /// <summary>
    /// Returns one VaultAccessInfo per repository row for groupid, mapping the level letter in
    /// column 1 and the access-type letter in column 2. Failures are logged and returned as 1104;
    /// repositories then keeps whatever items were already added, and no exception leaves the
    /// method from the query.
    /// </summary>
    public static int ListRepAccessByGroup(VaultSqlConn connection, System.Int32 groupid, out System.Collections.ArrayList repositories)
    {
      if (connection != null && connection.GetLogLevel() == 1)
        connection.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      // repositories is created before the query, so it is non-null on every return.
      repositories = new ArrayList();

      // The procedure name has no database prefix, so it is resolved in the connection's current
      // database.
      SqlCommand command = connection.CreateSqlStoredProc("splistrepaccessbygroup");
      AddParam(command, "@groupid", groupid);
      SqlDataReader reader;
      try
      {
        // Letters F and U are cast straight to the access enum; any other letter means no access.
        reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
        // With SequentialAccess the columns must be read in increasing order, and the loop does
        // read 0, then 1, then 2.
        while (reader.Read())
        {
          VaultAccessInfo access = new VaultAccessInfo();
          access.ID = reader.GetInt32(0);
          access.InfoType = VaultAccessInfo.VaultAccessSettingType.RepositoriesOrProjects;

          switch (reader.GetString(1))
          {
            case "F":
              // The character value itself is the enum value for this level.
              access.AccessLevel = (VaultRepositoryAccess)'F';
              break;
            case "U":
              access.AccessLevel = (VaultRepositoryAccess)'U';
              break;
            default:
              access.AccessLevel = VaultRepositoryAccess.NoAccess;
              break;
          }

          // Only "G" marks access granted through a group; every other value, including an
          // unexpected letter, is treated as granted to the user directly.
          string sAccessType = reader.GetString(2);
          switch (sAccessType)
          {
            case "G":
              access.AccessType = VaultAccessType.AllowedByGroup;
              break;
            default:
              access.AccessType = VaultAccessType.AllowedByUser;
              break;
          }
          repositories.Add(access);
        }
        reader.Close();

        return 0;
      }
      catch (System.Exception e)
      {
        connection.LogException(e);

        return 1104;
      }
      finally
      {
        if (connection != null && connection.GetLogLevel() == 1)
          connection.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }
    }

    /// <summary>
    /// Project form of ListRepAccessByGroup, querying the sgdragnet database. The level and type
    /// letters are parsed by MantisLib.WorkItemProjectAccessInfo and stored as ints in the
    /// WorkItemProject fields instead of AccessLevel and AccessType, and each entry is marked as a
    /// project. Errors return 1104 without throwing, with projects holding the items read so far.
    /// </summary>
    public static int ListProjectAccessByGroup(VaultSqlConn connection, System.Int32 groupid, out System.Collections.ArrayList projects)
    {
      if (connection != null && connection.GetLogLevel() == 1)
        connection.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      projects = new ArrayList();

      SqlCommand command = connection.CreateSqlStoredProc("[sgdragnet].dbo.splistprojectaccessbygroup");
      AddParam(command, "@groupid", groupid);
      try
      {
        SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
        while (reader.Read())
        {
          VaultAccessInfo access = new VaultAccessInfo();
          access.ID = reader.GetInt32(0);
          access.RepOrProj = VaultAccessInfo.VaultAccessInfoType.Project;
          access.InfoType = VaultAccessInfo.VaultAccessSettingType.RepositoriesOrProjects;
          // The parsed enum values are cast to int because the access info stores the project
          // level and type as ints.
          access.WorkItemProjectAccessLevel = (int)MantisLib.WorkItemProjectAccessInfo.ParseProjectAccess(reader.GetString(1));
          access.WorkItemProjectAccessType = (int)MantisLib.WorkItemProjectAccessInfo.ParseAccessType(reader.GetString(2));
          projects.Add(access);
        }
        reader.Close();

        return 0;
      }
      catch (System.Exception e)
      {
        connection.LogException(e);

        return 1104;
      }
      finally
      {
        if (connection != null && connection.GetLogLevel() == 1)
          connection.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }
    }
    
    /// <summary>
    /// Creates a group owned by ownerid, marked 'R' when bIsRep is true and 'P' otherwise, and then
    /// adds each user in vGroupMembers through the AddGroupMember procedure. The new group ID comes
    /// back in the output parameter pGroupID, which is then reused as input for every member call.
    /// A procedure return of -1 gives 2200, a failed create call gives 1103, and a failed member
    /// insert throws VaultDbException(1104) after the earlier members were already added. strName
    /// and strDescription must be non-null, since their lengths are read.
    /// </summary>
    public static int AddGroup(VaultSqlConn conn, int ownerid, bool bIsRep, string strName, string strDescription, VaultUser[] vGroupMembers,
                               VaultGroupShare[] groupShares)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("AddGroup"));
      AddParam(command, "@ownerid", ownerid);
      // This AddParam overload takes an explicit SqlDbType.NChar for the single-character owner
      // type.
      AddParam(command, "@ownertype", SqlDbType.NChar, bIsRep ? 'R' : 'P');
      SqlParameter pName = new SqlParameter(conn.GetDbResource("NameParam"), SqlDbType.NVarChar, 32);
      // The name is cut to 32 characters to fit the parameter, so longer names are stored
      // truncated.
      pName.Value = (strName.Length <= 32) ? strName : strName.Substring(0, 32);
      command.Parameters.Add(pName);
      SqlParameter pDescription = new SqlParameter(conn.GetDbResource("DescriptionParam"), SqlDbType.NVarChar, 256);
      pDescription.Value = (strDescription.Length <= 256) ? strDescription : strDescription.Substring(0, 256);
      command.Parameters.Add(pDescription);
      SqlParameter pGroupID = new SqlParameter(conn.GetDbResource("GroupIDParam"), SqlDbType.Int);
      // The group ID parameter starts as output-only, so no value is set before execution.
      pGroupID.Direction = ParameterDirection.Output;
      command.Parameters.Add(pGroupID);

      // Add the shares
      if (groupShares != null)
      {
        // Shares are sent as one XML string, and only User and Manager permissions are written, so
        // shares with any other permission are left out. For example, a share with ID 7, ShareType
        // 'a' and Manager permission gives <s sid="7" st="a" sp="M" />.
        StringBuilder xmlParam = new StringBuilder();
        xmlParam.Append("<ROOT>");
        string fmt = "<s sid=\"{0}\" st=\"{1}\" sp=\"{2}\" />";
        // With groupShares null the @xmlshares parameter is omitted, while an array with no User
        // or Manager entries still sends "<ROOT></ROOT>".
        foreach (VaultGroupShare gs in groupShares)
        {
          if (gs.SharePermission == VaultGroupSharePermission.User || gs.SharePermission == VaultGroupSharePermission.Manager)
          {
            xmlParam.AppendFormat(fmt, gs.ShareID, gs.ShareType, ((gs.SharePermission == VaultGroupSharePermission.User) ? 'U' : 'M'));
          }

        }
        xmlParam.Append("</ROOT>");

        // The XML is sent as NText, so its length is not bound by the sizes used for the other
        // string parameters.
        SqlParameter pGroupShares = new SqlParameter("@xmlshares", SqlDbType.NText);
        pGroupShares.Value = xmlParam.ToString();
        command.Parameters.Add(pGroupShares);
      }

      // The return-value parameter is read after ExecuteNonQuery; its name comes from the
      // ErrValReturn resource.
      SqlParameter pErrVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
      pErrVal.Direction = ParameterDirection.ReturnValue;
      command.Parameters.Add(pErrVal);

      try
      {
        command.ExecuteNonQuery();
        // A return value of -1 comes from the procedure's trigger error and is reported as 2200
        // without an exception.
        if ((int)pErrVal.Value == -1)      // Trigger error
        {
          ret = 2200;
          return ret;
        }
        else
        {
          int nRepId = (int)pGroupID.Value;   // Won't be 0 if no error from SPROC
          ret = 0;
        }
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1103;
        return ret;
      }
      if (ret == 0)
      {
        // Clean everything up
        command.Parameters.Clear();
        // A SqlParameter can belong to only one command, so the old command's parameters are
        // cleared before pGroupID is added to the new one.
        command.Dispose();
        // And start adding each member (have to loop over all group members)
        command = conn.CreateSqlStoredProc(conn.GetDbResource("AddGroupMember"));
        // Let's be sure to set the param back to "in" instead of "out"
        pGroupID.Direction = ParameterDirection.Input;
        // The same parameter object that received the new group ID as output is reused as input,
        // so it carries the new ID into each AddGroupMember call.
        command.Parameters.Add(pGroupID);
        // Member calls find the user parameter by name through command.Parameters[nUserIDParam],
        // so the lookup uses the same resource name as the parameter's creation.
        string nUserIDParam = conn.GetDbResource("UserIDParam");
        SqlParameter pUserID = new SqlParameter(nUserIDParam, SqlDbType.Int);
        command.Parameters.Add(pUserID);
        // vGroupMembers must not be null; an empty array adds no members and the method returns 0.
        // Members are inserted one call per user, in array order.
        foreach (VaultUser user in vGroupMembers)
        {
          command.Parameters[nUserIDParam].Value = user.UserID;
          try
          {
            command.ExecuteNonQuery();
            ret = 0;
          }
          catch (System.Exception e)
          {
            conn.LogException(e);
            ret = 1104;
            throw new VaultDbException(ret);
          }
        }
      }
      else
      {
        ret = 1103;
        throw new VaultDbException(ret);
      }
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    /// <summary>
    /// Updates a group's name, description, owner and shares, then rewrites its membership by
    /// deleting every member and adding back each user in vGroup.GroupMembers. Group 1 skips the
    /// update call but still has its members rewritten. A procedure return of -1 gives 2200 and an
    /// update failure gives 1100, both before any membership changes; a failure in the delete or
    /// add steps throws VaultDbException with 1100 or 1104.
    /// </summary>
    public static int EditGroup(VaultSqlConn conn, int nUserID, VaultGroupDetails vGroup)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("EditGroup"));
      SqlParameter pGroupID = new SqlParameter(conn.GetDbResource("GroupIDParam"), SqlDbType.Int);
      pGroupID.Value = vGroup.GroupID;
      command.Parameters.Add(pGroupID);
      SqlParameter pName = new SqlParameter(conn.GetDbResource("NameParam"), SqlDbType.NVarChar, 32);
      pName.Value = vGroup.Name;
      command.Parameters.Add(pName);
      SqlParameter pDescription = new SqlParameter(conn.GetDbResource("DescriptionParam"), SqlDbType.NVarChar, 256);
      pDescription.Value = vGroup.Description;
      command.Parameters.Add(pDescription);
      // Owner ID and the char OwnerType are sent as they stand in vGroup; AddGroup instead derives
      // the type from a bool.
      AddParam(command, "@ownerid", vGroup.OwnerID);
      AddParam(command, "@ownertype", SqlDbType.NChar, vGroup.OwnerType);

      // Add the shares
      if (vGroup.Shares != null)
      {
        StringBuilder xmlParam = new StringBuilder();
        xmlParam.Append("<ROOT>");
        string fmt = "<s sid=\"{0}\" st=\"{1}\" sp=\"{2}\" />";
        foreach (VaultGroupShare gs in vGroup.Shares)
        {
          if (gs.SharePermission == VaultGroupSharePermission.User || gs.SharePermission == VaultGroupSharePermission.Manager)
          {
            xmlParam.AppendFormat(fmt, gs.ShareID, gs.ShareType, ((gs.SharePermission == VaultGroupSharePermission.User) ? 'U' : 'M'));
          }
        }
        xmlParam.Append("</ROOT>");

        SqlParameter pGroupShares = new SqlParameter("@xmlshares", SqlDbType.NText);
        pGroupShares.Value = xmlParam.ToString();
        command.Parameters.Add(pGroupShares);
      }

      SqlParameter pErrVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
      pErrVal.Direction = ParameterDirection.ReturnValue;
      command.Parameters.Add(pErrVal);

      try
      {
        // Group 1 is never edited by the procedure, but its membership is still rewritten below.
        if (vGroup.GroupID != 1)
        {
          command.ExecuteNonQuery();
          if ((int)pErrVal.Value == -1)      // Trigger error
          {
            ret = 2200;
            return ret;
          }
        }
        ret = 0;
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1100;
        return ret;
      }
      if (ret == 0)
      {
        // Clean everything up
        command.Parameters.Clear();
        // The parameters are cleared first so pGroupID can be attached to the next command.
        command.Dispose();
        // And delete all group members
        command = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteGroupMembers"));
        // pGroupID still holds vGroup.GroupID from the update command and serves as input for both
        // following procedures.
        command.Parameters.Add(pGroupID);
        string nUserIDParam = conn.GetDbResource("UserIDParam");
        SqlParameter pUserID = new SqlParameter(nUserIDParam, SqlDbType.Int);
        // A user ID of -1 asks the procedure to remove every member of the group before they are
        // added back below.
        pUserID.Value = -1;    // Zap'em all
        command.Parameters.Add(pUserID);

        try
        {
          // The delete call runs even for group 1, whose update call was skipped.
          command.ExecuteNonQuery();
          ret = 0;
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          ret = 1100;
          throw new VaultDbException(ret);
        }

        if (ret == 0)
        {
          // Clean everything up
          command.Parameters.Clear();
          // The parameters are cleared again so pGroupID and pUserID can be moved to the
          // AddGroupMember command.
          command.Dispose();
          // And add'em all back again
          command = conn.CreateSqlStoredProc(conn.GetDbResource("AddGroupMember"));
          // pUserID carries -1 from the delete call until the loop overwrites it with the first
          // member's ID; with an empty GroupMembers array no add call runs and the group is left
          // with no members.
          command.Parameters.Add(pGroupID);
          command.Parameters.Add(pUserID);
          foreach (VaultUser user in vGroup.GroupMembers)
          {
            command.Parameters[nUserIDParam].Value = user.UserID;
            try
            {
              command.ExecuteNonQuery();
              ret = 0;
            }
            catch (System.Exception e)
            {
              conn.LogException(e);
              ret = 1104;
              throw new VaultDbException(ret);
            }
          }
        }
      }
      else
      {
        throw new VaultDbException(ret);
      }
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    /// <summary>
    /// Deletes group nGroupID, passing nUserID to the procedure as well. Success returns 0; any
    /// failure is logged and thrown as VaultDbException(1106).
    /// </summary>
    public static int DeleteGroup(VaultSqlConn conn, int nUserID, int nGroupID)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteGroup"));
      SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
      pUserID.Value = nUserID;
      command.Parameters.Add(pUserID);
      SqlParameter pGroupID = new SqlParameter(conn.GetDbResource("GroupIDParam"), SqlDbType.Int);
      pGroupID.Value = nGroupID;
      command.Parameters.Add(pGroupID);
      try
      {
        command.ExecuteNonQuery();
        ret = 0;
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1106;
        throw new VaultDbException(ret);
      }
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    /// <summary>
    /// Reads one group's details and members from the first result set and its shares from every
    /// later set. Rows in the first set repeat the group columns, and columns 7 to 9 hold one
    /// member each, NULL when the group has none. vGroup is a new object once execution succeeds;
    /// ret becomes 0 only when at least one group row arrives, so an unknown group returns 1 with
    /// an empty VaultGroupDetails whose arrays are empty.
    /// </summary>
    public static int GetGroupDetails(VaultSqlConn conn, int nUserID, int nGroupID, out VaultGroupDetails vGroup)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("GetGroupDetails"));
      SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
      pUserID.Value = nUserID;
      command.Parameters.Add(pUserID);
      SqlParameter pGroupID = new SqlParameter(conn.GetDbResource("GroupIDParam"), SqlDbType.Int);
      pGroupID.Value = nGroupID;
      command.Parameters.Add(pGroupID);

      SqlDataReader reader = null;
      try
      {
        // Only the execute call is guarded; an error while reading rows reaches the caller
        // unchanged.
        reader = command.ExecuteReader();
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1104;
        throw new VaultDbException(ret);
      }
      // vGroup is assigned after a successful execute; if execute fails, the method throws and the
      // out parameter needs no value.
      vGroup = new VaultGroupDetails();
      if (reader != null)
      {
        // vGroup is created before the loop, so the null checks always pass and the members of
        // each group overwrite the previous ones.
        int nOldGrpID = -1;
        VaultUserColl vUsers = new VaultUserColl();
        while (reader.Read())
        {
          VaultUser user = new VaultUser();

          // Rows are grouped by the ID in column 0, so all rows for one group must arrive
          // together.
          if (reader.GetInt32(0) != nOldGrpID)
          {
            if (vGroup != null)
            {
              vGroup.GroupMembers = (VaultUser[])vUsers.ToArray(typeof(VaultUser));
            }
            ret = 0;
            vUsers.Clear();
            vGroup.GroupID = reader.GetInt32(0);
            vGroup.Name = reader.GetString(1);
            vGroup.Description = reader.GetString(2);
            nOldGrpID = reader.GetInt32(0);
            vGroup.OwnerID = reader.GetInt32(4);
            // OwnerType keeps only the first character of column 5, so an empty string there would
            // throw IndexOutOfRangeException.
            vGroup.OwnerType = reader.GetString(5)[0];
            vGroup.OwnerName = reader.GetString(6);
            if (!reader.IsDBNull(7))
            {
              user.UserID = reader.GetInt32(7);
              user.Login = reader.GetString(8);
              user.isActive = reader.GetBoolean(9);
              vUsers.Add(user);
            }
          }
          else
          {
            // Later rows of the same group are read without a NULL check, so only a group's first
            // row may lack a member.
            user.UserID = reader.GetInt32(7);
            user.Login = reader.GetString(8);
            user.isActive = reader.GetBoolean(9);
            vUsers.Add(user);
            nOldGrpID = reader.GetInt32(0);
          }
        }
        if (vGroup != null)
        {
          vGroup.GroupMembers = (VaultUser[])vUsers.ToArray(typeof(VaultUser));
        }

        // Get all shares
        ArrayList arGroupShares = new ArrayList();

        // Further result sets hold the shares; every remaining set is read with the same column
        // layout.
        while (reader.NextResult())
        {
          while (reader.Read())
          {
            VaultGroupShare gs = new VaultGroupShare();
            gs.ShareID = reader.GetInt32(0);
            // ShareType is the first character of column 1; permission letters U and M map to User
            // and Manager, the same letters AddGroup and EditGroup write, and anything else maps
            // to Disabled.
            gs.ShareType = reader.GetString(1).ToCharArray()[0];
            string temp = reader.GetString(2);
            if (temp == "U")
              gs.SharePermission = VaultGroupSharePermission.User;
            else if (temp == "M")
              gs.SharePermission = VaultGroupSharePermission.Manager;
            else
              gs.SharePermission = VaultGroupSharePermission.Disabled;
            gs.ShareName = reader.GetString(3);
            // Display is true for any nonzero value in column 4.
            gs.Display = (reader.GetInt32(4) != 0);

            arGroupShares.Add(gs);
          }
        }
        // Shares from all later result sets end up in one array, even when there are none, in
        // which case the array is empty.
        vGroup.Shares = (VaultGroupShare[])arGroupShares.ToArray(typeof(VaultGroupShare));
        reader.Close();
      }
      else
      {
        ret = 1104;
        throw new VaultDbException(ret);
      }
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    /// <summary>
    /// Appends the groups for nUserID to vGroups, each with its member array, from one result set
    /// whose rows repeat the group ID, name and description and carry one member in columns 3 to 5.
    /// A group is added only when the next group starts or the rows end. ret becomes 0 once any row
    /// is read and stays 1 when there are none; execute failures throw VaultDbException(1104).
    /// </summary>
    public static int GetGroupList(VaultSqlConn conn, int nUserID, ref VaultGroupColl vGroups)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;
      // group stays null until the first row, so the flush on the first ID change is skipped.
      VaultGroup group = null;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("GetGroupList"));
      SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
      pUserID.Value = nUserID;
      command.Parameters.Add(pUserID);
      SqlDataReader reader = null;
      try
      {
        reader = command.ExecuteReader();
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1104;
        throw new VaultDbException(ret);
      }
      if (reader != null)
      {
        // -1 is used as the starting ID so the first row always counts as a new group, assuming no
        // group has ID -1.
        int nOldGrpID = -1;
        VaultUserColl vUsers = new VaultUserColl();
        while (reader.Read())
        {
          VaultUser user = new VaultUser();

          // Rows must be ordered by group ID; each change of ID finishes the previous group and
          // starts a new one.
          if (reader.GetInt32(0) != nOldGrpID)
          {
            if (group != null)
            {
              group.GroupMembers = (VaultUser[])vUsers.ToArray(typeof(VaultUser));
              vGroups.Add(group);
            }
            ret = 0;
            vUsers.Clear();
            group = new VaultGroup(reader.GetInt32(0), reader.GetString(1), reader.GetString(2));
            nOldGrpID = reader.GetInt32(0);
            if (!reader.IsDBNull(3))
            {
              user.UserID = reader.GetInt32(3);
              user.Login = reader.GetString(4);
              user.isActive = reader.GetBoolean(5);
              vUsers.Add(user);
            }
          }
          else
          {
            // Follow-up rows of a group are read without a NULL check on column 3, so only the
            // first row of a group may carry no member.
            user.UserID = reader.GetInt32(3);
            user.Login = reader.GetString(4);
            user.isActive = reader.GetBoolean(5);
            vUsers.Add(user);
            nOldGrpID = reader.GetInt32(0);
          }
        }
        if (group != null)
        {
          group.GroupMembers = (VaultUser[])vUsers.ToArray(typeof(VaultUser));
          vGroups.Add(group);
        }
        reader.Close();
      }
      else
      {
        ret = 1104;
        throw new VaultDbException(ret);
      }
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    /// <summary>
    /// Returns the groups attached to a repository (join type "R") or a project (join type "P")
    /// with ID nRepID as VaultGroupSummary entries, reading every result set with the same six
    /// columns into one array. A failed execute throws VaultDbException(1104); otherwise 0 is
    /// returned, with an empty array when no rows arrive.
    /// </summary>
    public static int GetGroupsForRepOrProj(VaultSqlConn conn, int nRepID, bool bIsRep, out VaultGroupSummary[] vGroups)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      SqlCommand command = conn.CreateSqlStoredProc("[sgmaster].dbo.spgetgroupsforreporproj");
      AddParam(command, "@id", nRepID);
      // The same @id parameter carries either a repository or a project ID; only @jointype tells
      // them apart.
      AddParam(command, "@jointype", (bIsRep) ? "R" : "P");
      
      SqlDataReader reader = null;
      try
      {
        reader = command.ExecuteReader();
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1104;
        throw new VaultDbException(ret);
      }
      if (reader != null)
      {
        ArrayList Groups = new ArrayList();
        // A do-while is used because the reader already sits on the first result set, and
        // NextResult moves to each further one.
        do
        {
          while (reader.Read())
          {
            VaultGroupSummary group = new VaultGroupSummary();
            group.GroupID = reader.GetInt32(0);
            group.Name = reader.GetString(1);
            group.Description = reader.GetString(2);
            group.OwnerID = reader.GetInt32(3);
            group.OwnerType = reader.GetString(4);
            group.OwnerName = reader.GetString(5);
            
            Groups.Add(group);
          }
        } while (reader.NextResult());
        reader.Close();
        // Every result set is read with the same layout into one array.
        vGroups = (VaultGroupSummary[])Groups.ToArray(typeof(VaultGroupSummary));
        ret = 0;
      }
      else
      {
        ret = 1104;
        throw new VaultDbException(ret);
      }
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    /// <summary>
    /// Works like GetGroupsForRepOrProj for one repository, but each row also carries the group's
    /// access level and type in columns 6 and 7. These are parsed by Misc into a VaultAccessInfo
    /// with the group's ID and attached to the summary. A failed execute throws
    /// VaultDbException(1104).
    /// </summary>
    public static int GetGroupsWithAssignmentsForRep(VaultSqlConn conn, int nRepID, out VaultGroupSummary[] vGroups)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      // The procedure name has no database prefix and resolves in the connection's current
      // database.
      SqlCommand command = conn.CreateSqlStoredProc("spgetgroupswithrepaccessassignments");
      AddParam(command, "@repid", nRepID);

      SqlDataReader reader = null;
      try
      {
        reader = command.ExecuteReader();
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1104;
        throw new VaultDbException(ret);
      }
      if (reader != null)
      {
        ArrayList Groups = new ArrayList();
        do
        {
          while (reader.Read())
          {
            VaultGroupSummary group = new VaultGroupSummary();
            group.GroupID = reader.GetInt32(0);
            group.Name = reader.GetString(1);
            group.Description = reader.GetString(2);
            group.OwnerID = reader.GetInt32(3);
            group.OwnerType = reader.GetString(4);
            group.OwnerName = reader.GetString(5);

            // Each summary gets its own VaultAccessInfo, keyed by the group ID read from column 0.
            VaultAccessInfo access = new VaultAccessInfo();
            access.ID = group.GroupID;
            access.InfoType = VaultAccessInfo.VaultAccessSettingType.RepositoriesOrProjects;
            access.AccessLevel = Misc.ParseRepositoryAccess(reader.GetString(6));
            access.AccessType = Misc.ParseAccessType(reader.GetString(7));
            access.GroupName = null; /* no need for group name */
            group.AccessInfo = access;

            Groups.Add(group);
          }
        } while (reader.NextResult());
        reader.Close();
        vGroups = (VaultGroupSummary[])Groups.ToArray(typeof(VaultGroupSummary));
        ret = 0;
      }
      else
      {
        ret = 1104;
        throw new VaultDbException(ret);
      }
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    public static int GetGroupsWithAssignmentsForProject(VaultSqlConn conn, int nProjectID, out VaultGroupSummary[] vGroups)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      SqlCommand command = conn.CreateSqlStoredProc("[sgdragnet].dbo.spgetgroupswithprojectaccessassignments");
      AddParam(command, "@projectid", nProjectID);

      SqlDataReader reader = null;
      try
      {
        reader = command.ExecuteReader();
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1104;
        throw new VaultDbException(ret);
      }
      if (reader != null)
      {
        ArrayList Groups = new ArrayList();
        do
        {
          while (reader.Read())
          {
            VaultGroupSummary group = new VaultGroupSummary();
            group.GroupID = reader.GetInt32(0);
            group.Name = reader.GetString(1);
            group.Description = reader.GetString(2);
            group.OwnerID = reader.GetInt32(3);
            group.OwnerType = reader.GetString(4);
            group.OwnerName = reader.GetString(5);

            VaultAccessInfo access = new VaultAccessInfo();
            access.ID = group.GroupID;
            // Marking RepOrProj as Project tells consumers of the info to read the WorkItemProject
            // fields.
            access.RepOrProj = VaultAccessInfo.VaultAccessInfoType.Project;
            access.InfoType = VaultAccessInfo.VaultAccessSettingType.RepositoriesOrProjects;
            access.WorkItemProjectAccessLevel = (int)MantisLib.WorkItemProjectAccessInfo.ParseProjectAccess(reader.GetString(6));
            access.WorkItemProjectAccessType = (int)MantisLib.WorkItemProjectAccessInfo.ParseAccessType(reader.GetString(7));
            access.GroupName = null; /* no need for group name */
            group.AccessInfo = access;

            Groups.Add(group);
          }
        } while (reader.NextResult());
        reader.Close();
        vGroups = (VaultGroupSummary[])Groups.ToArray(typeof(VaultGroupSummary));
        ret = 0;
      }
      else
      {
        ret = 1104;
        throw new VaultDbException(ret);
      }
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    /// <summary>
    /// Creates a user, writes the new ID back into vUser.UserID, adds the user to each group in
    /// vUser.BelongToGroups, and then compares the value from VaultServiceMisc.countem with
    /// VaultSqlSystem.CountActiveUsers. It returns 0, 2201 on a procedure return of -1, or 2207
    /// from the final comparison. Other failures throw VaultDbException: 1111 for a duplicate-key
    /// error on the create call and 1100 otherwise.
    /// </summary>
    public static int AddUser(VaultSqlConn conn, VaultUser vUser)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("AddUser"));
      SqlParameter pLogin = new SqlParameter(conn.GetDbResource("LoginParam"), SqlDbType.NVarChar, 64);
      // Each text field is cut to its parameter size; Login, Password and Name must not be null
      // here.
      pLogin.Value = (vUser.Login.Length <= 64) ? vUser.Login : vUser.Login.Substring(0, 64);
      command.Parameters.Add(pLogin);
      SqlParameter pPassword = new SqlParameter(conn.GetDbResource("PasswordParam"), SqlDbType.NVarChar, 512);
      pPassword.Value = (vUser.Password.Length <= 512) ? vUser.Password : vUser.Password.Substring(0, 512);
      command.Parameters.Add(pPassword);
      SqlParameter pName = new SqlParameter(conn.GetDbResource("NameParam"), SqlDbType.NVarChar, 64);
      pName.Value = (vUser.Name.Length <= 64) ? vUser.Name : vUser.Name.Substring(0, 64);
      command.Parameters.Add(pName);
      SqlParameter pEmail = new SqlParameter(conn.GetDbResource("EmailParam"), SqlDbType.NVarChar, 256);
      // A null Email leaves the parameter value null rather than DBNull.Value, so SqlClient sends
      // no value and the procedure's default for it applies.
      if (vUser.Email == null)
      {
        pEmail.Value = null;
      }
      else
      {
        pEmail.Value = (vUser.Email.Length <= 256) ? vUser.Email : vUser.Email.Substring(0, 256);
      }
      command.Parameters.Add(pEmail);
      SqlParameter pDescription = new SqlParameter(conn.GetDbResource("DescriptionParam"), SqlDbType.NVarChar, 256);
      // Description follows the same null rule as Email and the same 256-character cut.
      if (vUser.Description == null)
      {
        pDescription.Value = null;
      }
      else
      {
        pDescription.Value = (vUser.Description.Length <= 256) ? vUser.Description : vUser.Description.Substring(0, 256);
      }
      command.Parameters.Add(pDescription);
      SqlParameter pDefRights = new SqlParameter(conn.GetDbResource("DefaultRightsParam"), SqlDbType.Int);
      pDefRights.Value = vUser.DefaultRights;
      command.Parameters.Add(pDefRights);
      SqlParameter pActive = new SqlParameter(conn.GetDbResource("ActiveParam"), SqlDbType.Bit);
      pActive.Value = (vUser.isActive) ? 1 : 0;
      command.Parameters.Add(pActive);
      SqlParameter pAuthType = new SqlParameter(conn.GetDbResource("AuthTypeParam"), SqlDbType.SmallInt);
      pAuthType.Value = vUser.AuthType;
      command.Parameters.Add(pAuthType);
      SqlParameter pAuthDomain = new SqlParameter(conn.GetDbResource("AuthDomainParam"), SqlDbType.NVarChar, 256);
      pAuthDomain.Value = vUser.AuthDomain;
      command.Parameters.Add(pAuthDomain);
      // UserType is cast to int, so the enum's numeric value is what is sent.
      AddParam(command, "@usertype", (int)vUser.UserType);
      SqlParameter pUserID = new SqlParameter(conn.GetDbResource("NewUserIDParam"), SqlDbType.Int);
      pUserID.Direction = ParameterDirection.Output;
      command.Parameters.Add(pUserID);
      SqlParameter pErrVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
      pErrVal.Direction = ParameterDirection.ReturnValue;
      command.Parameters.Add(pErrVal);

      try
      {
        command.ExecuteNonQuery();
        // A return value of -1 is reported as 2201 and the method returns before the group
        // memberships are added.
        if ((int)pErrVal.Value == -1)      // Trigger error
        {
          ret = 2201;
          return ret;
        }
        else
        {
          ret = 0;
        }
        // The output ID is read only after the -1 check, on the path where the create call
        // succeeded.
        vUser.UserID = (int)pUserID.Value;
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        // SQL Server error 2601 is a duplicate key on a unique index, which is mapped to 1111.
        if (e is SqlException && ((SqlException)e).Number == 2601)
        {
          ret = 1111;
        }
        else
        {
          ret = 1100;
        }
        throw new VaultDbException(ret);
      }

      if (ret == 0)
      {
        // The new user ID is copied before the parameters are cleared and disposed along with the
        // command.
        int nUserId = (int)pUserID.Value;
        // Clean everything up
        command.Parameters.Clear();
        command.Dispose();
        // And start adding each group this user will belong to (have to loop over all groups)
        command = conn.CreateSqlStoredProc(conn.GetDbResource("AddGroupMember"));
        string nGrpIDParam = conn.GetDbResource("GroupIDParam");
        SqlParameter pGrpID = new SqlParameter(nGrpIDParam, SqlDbType.Int);
        pGrpID.Value = -1;      // Let everyone know this is not set!
        command.Parameters.Add(pGrpID);
        SqlParameter pUserIDCommand = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
        pUserIDCommand.Value = nUserId;
        command.Parameters.Add(pUserIDCommand);
        // BelongToGroups must not be null here; each group is added with one call, and the first
        // failure throws VaultDbException(1100) after the user already exists.
        foreach (VaultGroup group in vUser.BelongToGroups)
        {
          command.Parameters[nGrpIDParam].Value = group.GroupID;
          try
          {
            command.ExecuteNonQuery();
            ret = 0;
          }
          catch (System.Exception e)
          {
            conn.LogException(e);
            ret = 1100;
            throw new VaultDbException(ret);
          }
        }
      }
      else
      {
        ret = 1100;
        throw new VaultDbException(ret);
      }

      if (ret == 0)
      {
        // Check active user count
        int nOldCount = 0;
        int nNewCount = 0;

        try
        {
          // CountActiveUsers runs after the user and its memberships are stored, so a new active
          // user is already included in nOldCount.
          nOldCount = VaultSqlSystem.CountActiveUsers(conn, false);
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          ret = 1100;
          throw new VaultDbException(ret);
        }

        DateTime expTime = DateTime.MinValue;
        // A license count below the active users now in the database sets 2207, while the user and
        // memberships stay saved.
        nNewCount = VaultServiceMisc.countem(false, ref expTime);
        if (nNewCount < nOldCount)
        {
          // Everything else worked, but we're over the limit
          ret = 2207;
        }
      }

      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    /// <summary>
    /// Updates the user row, then, when BelongToGroups is non-null, removes the user from every
    /// group and adds back the listed ones. Finally it repeats AddUser's count comparison. Null
    /// Login, Password, Email or Description values leave their parameters without a value. It
    /// returns 0, 2201 on a procedure return of -1, or 2207; other failures throw
    /// VaultDbException(1100).
    /// </summary>
    public static int EditUser(VaultSqlConn conn, VaultUser vUser)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("EditUser"));
      SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
      pUserID.Value = vUser.UserID;
      command.Parameters.Add(pUserID);
      SqlParameter pLogin = new SqlParameter(conn.GetDbResource("LoginParam"), SqlDbType.NVarChar, 64);
      // Setting Value to null sends no value for the parameter, the same as for Email in AddUser.
      if (vUser.Login != null)
        pLogin.Value = vUser.Login;
      else
        pLogin.Value = null;
      command.Parameters.Add(pLogin);
      SqlParameter pPassword = new SqlParameter(conn.GetDbResource("PasswordParam"), SqlDbType.NVarChar, 512);
      if (vUser.Password != null)
        pPassword.Value = vUser.Password;
      else
        pPassword.Value = null;
      command.Parameters.Add(pPassword);
      SqlParameter pName = new SqlParameter(conn.GetDbResource("NameParam"), SqlDbType.NVarChar, 64);
      pName.Value = vUser.Name;
      command.Parameters.Add(pName);
      SqlParameter pEmail = new SqlParameter(conn.GetDbResource("EmailParam"), SqlDbType.NVarChar, 256);
      if (vUser.Email == null)
        pEmail.Value = null;
      else
        pEmail.Value = vUser.Email;
      command.Parameters.Add(pEmail);
      SqlParameter pDescription = new SqlParameter(conn.GetDbResource("DescriptionParam"), SqlDbType.NVarChar, 256);
      if (vUser.Description == null)
        pDescription.Value = null;
      else
        pDescription.Value = vUser.Description;
      command.Parameters.Add(pDescription);
      SqlParameter pDefRights = new SqlParameter(conn.GetDbResource("DefaultRightsParam"), SqlDbType.Int);
      pDefRights.Value = vUser.DefaultRights;
      command.Parameters.Add(pDefRights);
      SqlParameter pActive = new SqlParameter(conn.GetDbResource("ActiveParam"), SqlDbType.Bit);
      if (vUser.isActive)
        pActive.Value = 1;
      else
        pActive.Value = 0;
      command.Parameters.Add(pActive);
      SqlParameter pAuthType = new SqlParameter(conn.GetDbResource("AuthTypeParam"), SqlDbType.SmallInt);
      pAuthType.Value = vUser.AuthType;
      command.Parameters.Add(pAuthType);
      SqlParameter pAuthDomain = new SqlParameter(conn.GetDbResource("AuthDomainParam"), SqlDbType.NVarChar, 256);
      pAuthDomain.Value = vUser.AuthDomain;
      command.Parameters.Add(pAuthDomain);
      AddParam(command, "@usertype", (int)vUser.UserType);
      SqlParameter pErrVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
      pErrVal.Direction = ParameterDirection.ReturnValue;
      command.Parameters.Add(pErrVal);

      try
      {
        command.ExecuteNonQuery();
        if ((int)pErrVal.Value == -1)      // Trigger error
        {
          ret = 2201;
          return ret;
        }
        else
        {
          ret = 0;
        }
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1100;
        throw new VaultDbException(ret);
      }
      if (ret == 0 && vUser.BelongToGroups != null)      // no groups sent (null): the memberships stay
      {
        // Clean everything up
        command.Parameters.Clear();
        command.Dispose();
        // First, delete'em all
        command = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteGroupMembers"));
        // The group parameter is looked up by name again in the add loop, so both commands use the
        // GroupIDParam resource name.
        string nGrpIDParam = conn.GetDbResource("GroupIDParam");
        SqlParameter pGrpID = new SqlParameter(nGrpIDParam, SqlDbType.Int);
        // A group ID of -1 asks the procedure to remove this user from every group before the
        // memberships are added back.
        pGrpID.Value = -1;      // Let everyone know we're deleting for this user
        command.Parameters.Add(pGrpID);
        SqlParameter pUserIDCommand = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
        pUserIDCommand.Value = vUser.UserID;
        command.Parameters.Add(pUserIDCommand);
        try
        {
          command.ExecuteNonQuery();
          ret = 0;
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          ret = 1100;
          throw new VaultDbException(ret);
        }
        // An empty BelongToGroups array still runs the delete above, so the user ends with no
        // group memberships; only null keeps them.
        if (vUser.BelongToGroups.Length != 0)
        {
          // Clean everything up
          command.Parameters.Clear();
          command.Dispose();
          // And start adding each group this user will belong to (have to loop over all groups)
          command = conn.CreateSqlStoredProc(conn.GetDbResource("AddGroupMember"));
          // pGrpID and pUserIDCommand come from the delete command and are reused here, now that
          // the previous command has released them.
          command.Parameters.Add(pGrpID);
          command.Parameters.Add(pUserIDCommand);
          foreach (VaultGroup group in vUser.BelongToGroups)
          {
            command.Parameters[nGrpIDParam].Value = group.GroupID;
            try
            {
              command.ExecuteNonQuery();
              ret = 0;
            }
            catch (System.Exception e)
            {
              conn.LogException(e);
              ret = 1100;
              throw new VaultDbException(ret);
            }
          }
        }
      }
      else if (ret != 0)
      {
        ret = 1100;
        throw new VaultDbException(ret);
      }

      if (ret == 0)
      {
        // Check active user count
        int nOldCount = 0;
        int nNewCount = 0;

        try
        {
          nOldCount = VaultSqlSystem.CountActiveUsers(conn, false);
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          ret = 1100;
          throw new VaultDbException(ret);
        }

        DateTime expTime = DateTime.MinValue;
        // The same license check as in AddUser, run after the edit has been saved.
        nNewCount = VaultServiceMisc.countem(false, ref expTime);
        if (nNewCount < nOldCount)
        {
          // Everything else worked, but we're over the limit
          ret = 2207;
        }
      }

      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    /// <summary>
    /// Appends every user to vUsers with the groups each belongs to, from one result set in which
    /// rows for one user are adjacent and each row carries one group in columns 6 and 7. A user is
    /// added only when the next user starts or the rows end. ret is 0 once any row is read and
    /// stays 1 for an empty result; execute failures throw VaultDbException(1104).
    /// </summary>
    public static int GetUserList(VaultSqlConn conn, int nUserID, ref VaultUserColl vUsers)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;
      VaultUser user = null;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("GetUserList"));
      SqlDataReader reader = null;
      try
      {
        reader = command.ExecuteReader();
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1104;
        throw new VaultDbException(ret);
      }
      if (reader != null)
      {
        // -1 is the starting value, so the first row always begins a new user.
        int nOldUserID = -1;
        VaultGroupColl vGroups = new VaultGroupColl();
        while (reader.Read())
        {
          VaultGroup group = new VaultGroup();

          // Rows must be ordered by user ID; each change of ID finishes the previous user and
          // starts a new one.
          if (reader.GetInt32(0) != nOldUserID)
          {
            if (user != null)
            {
              user.BelongToGroups = (VaultGroup[])vGroups.ToArray(typeof(VaultGroup));
              vUsers.Add(user);
            }
            ret = 0;
            vGroups.Clear();
            // The constructor receives the ID, login, column 4 cast to uint and the raw column 5
            // value; column 5 also sets isActive below.
            user = new VaultUser(reader.GetInt32(0), reader.GetString(1), (uint)reader.GetInt32(4), reader.GetInt32(5));
            // A value of -1 in column 5 marks the user inactive; any other value marks it active.
            if (reader.GetInt32(5) == -1)
              user.isActive = false;
            else
              user.isActive = true;
            if (!reader.IsDBNull(3))
              user.Email = reader.GetString(3);
            user.Name = reader.GetString(2);
            // AuthType and UserType are smallint columns read with GetInt16 and cast to their
            // enums.
            user.AuthType = (UserAuthType)reader.GetInt16(8);
            user.AuthDomain = reader.GetString(9);
            user.UserType = (VaultUserType)reader.GetInt16(10);
            nOldUserID = reader.GetInt32(0);
            if (!reader.IsDBNull(6))
            {
              group.GroupID = reader.GetInt32(6);
              group.Name = reader.GetString(7);
              vGroups.Add(group);
            }
          }
          else
          {
            // Later rows of one user are read without a NULL check on column 6, so only a user's
            // first row may lack a group.
            group.GroupID = reader.GetInt32(6);
            group.Name = reader.GetString(7);
            vGroups.Add(group);
          }
        }
        if (user != null)
        {
          user.BelongToGroups = (VaultGroup[])vGroups.ToArray(typeof(VaultGroup));
          vUsers.Add(user);
        }
        reader.Close();
      }
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    /// <summary>
    /// Returns true when the CheckAdminGroup procedure reports a positive count in the first column
    /// of its first row, and also for user ID 1 once the query has run. With a null connection it
    /// returns false without a query. A failed execute logs the error, closes the connection and
    /// throws VaultDbException(1104).
    /// </summary>
    public static bool CheckAdmin(VaultSqlConn vsConn, int nUserID)
    {
      if (vsConn != null && vsConn.GetLogLevel() == 1)
        vsConn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      bool bAdmin = false;
      int nErrorCode = 1101;

      // Everything that touches the database sits inside this null check, so the method works as a
      // plain "not admin" answer when no connection is given.
      if (vsConn != null)
      {
        SqlCommand command = vsConn.CreateSqlStoredProc(vsConn.GetDbResource("CheckAdminGroup"));
        SqlParameter pUserID = new SqlParameter(vsConn.GetDbResource("UserIDParam"), SqlDbType.Int);
        pUserID.Value = nUserID;
        command.Parameters.Add(pUserID);
        SqlDataReader reader = null;
        try
        {
          reader = command.ExecuteReader();
        }
        catch (System.Exception e)
        {
          vsConn.LogException(e);
          // The connection is closed before the exception is thrown.
          vsConn.CloseConn();
          nErrorCode = 1104;
          throw new VaultDbException(nErrorCode);
        }
        if (reader != null)
        {
          // An empty result makes GetInt32 throw outside the try, and that exception reaches the
          // caller unchanged.
          reader.Read();
          int nRightCount = reader.GetInt32(0);
          if (nRightCount > 0)
            bAdmin = true;
          reader.Close();
        }
        // User ID 1 counts as an admin even when the query finds no admin rights.
        if (!bAdmin && nUserID == 1)      // Admin is always an admin
          bAdmin = true;
      }
      if (vsConn != null && vsConn.GetLogLevel() == 1)
        vsConn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return bAdmin;
    }

    /// <summary>
    /// Releases the lock on object nObjID in repository nRepID for strHostname through the
    /// AdminReleaseLock procedure and copies the RetCoListID output into nCOListID. A null
    /// connection returns 1101 with nCOListID -1. With a connection, every failure throws
    /// VaultDbException: 1601 when the procedure's return value is nonzero and 1100 when execution
    /// itself throws.
    /// </summary>
    public static int ReleaseLock(VaultSqlConn conn, int nRepID, string strHostname, long nObjID, out int nCOListID)
    {
      // nCOListID is set to -1 first, so it has that value on every path that does not reach a
      // successful call.
      nCOListID = -1;
      int nRetVal = 1101;

      // Check for NULL connection
      if (conn != null)
      { 
        nRetVal = 1100;
        string strName = null;

        // The log level is read once and reused, unlike the methods above that call GetLogLevel
        // twice.
        int nLogLevel = conn.GetLogLevel();
        if (nLogLevel == 1)
        {
          strName = System.Reflection.MethodBase.GetCurrentMethod().Name;
          conn.LogMessage(VaultLogEntryType.Verbose, string.Format("DB: {0} started.", strName));
        }

        SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("AdminReleaseLock"));
        SqlParameter pRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
        pRepID.Value = nRepID;
        command.Parameters.Add(pRepID);
        SqlParameter pHostname = new SqlParameter(conn.GetDbResource("HostnameParam"), SqlDbType.NVarChar, 256);
        pHostname.Value = strHostname;
        command.Parameters.Add(pHostname);
        SqlParameter pObjID = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
        pObjID.Value = nObjID;
        command.Parameters.Add(pObjID);
        SqlParameter pErrVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
        pErrVal.Direction = ParameterDirection.ReturnValue;
        command.Parameters.Add(pErrVal);
        // The output parameter is read only when the return value is 0.
        SqlParameter pCOListID = new SqlParameter(conn.GetDbResource("RetCoListID"), SqlDbType.Int);
        pCOListID.Direction = ParameterDirection.Output;
        command.Parameters.Add(pCOListID);
        
        try
        {
          command.ExecuteNonQuery();
          // Any nonzero procedure result becomes 1601; the catch below then rethrows it as a new
          // VaultDbException with that code.
          if ((int)pErrVal.Value == 0)
          {
            nCOListID = (int)pCOListID.Value;
            nRetVal = 0;
          }
          else
          {
            nRetVal = 1601;
            throw new VaultDbException(nRetVal);
          }

        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          throw new VaultDbException(nRetVal);
        }
        finally
        {
          // The finished message is logged only when the started message was, because strName is
          // set only at log level 1.
          if (strName != null)
            conn.LogMessage(VaultLogEntryType.Verbose, string.Format("DB: {0} finished.", strName));
        }
      }

      return nRetVal;
    }

    /// <summary>
    /// Batch form of ReleaseLock: all object IDs go into one XML parameter and are released in one
    /// call, together with the host name and nUserID. Return values and exceptions map as in
    /// ReleaseLock: 0 with nCOListID set, 1601 for a nonzero procedure return, 1100 for execution
    /// errors and 1101 without a connection.
    /// </summary>
    public static int ReleaseLocks(VaultSqlConn conn, int nRepID, string strHostname, int nUserID, List<long> listObjIDs, out int nCOListID)
    {
      nCOListID = -1;
      // An empty or null list returns 0 without touching the database.
      if (listObjIDs == null || listObjIDs.Count == 0)
        return 0;

      int nRetVal = 1101;

      // Check for NULL connection
      if (conn != null)
      { 
        // 1100 is the code thrown if ExecuteNonQuery itself fails; it becomes 1601 only when the
        // procedure returns a nonzero value.
        nRetVal = 1100;
        string strName = null;

        int nLogLevel = conn.GetLogLevel();
        if (nLogLevel == 1)
        {
          strName = System.Reflection.MethodBase.GetCurrentMethod().Name;
          conn.LogMessage(VaultLogEntryType.Verbose, string.Format("DB: {0} started.", strName));
        }

        SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("AdminReleaseLocks"));
        SqlParameter pRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
        pRepID.Value = nRepID;
        command.Parameters.Add(pRepID);

        StringBuilder sbXml = new StringBuilder();
        foreach (long nObjID in listObjIDs)
        {
          // Each object ID becomes one element, e.g. IDs 5 and 9 give "<ROOT><o oid=\"5\"/><o
          // oid=\"9\"/></ROOT>".
          sbXml.AppendFormat("<o oid=\"{0}\"/>", nObjID);
        }

        // The XML is sent as NText, so the number of object IDs is not limited by the string sizes
        // used elsewhere in this class.
        SqlParameter pXml = new SqlParameter(conn.GetDbResource("XmlParam"), SqlDbType.NText);
        pXml.Value = string.Format("<ROOT>{0}</ROOT>", sbXml.ToString());
        command.Parameters.Add(pXml);

        SqlParameter pHostname = new SqlParameter(conn.GetDbResource("HostnameParam"), SqlDbType.NVarChar, 256);
        pHostname.Value = strHostname;
        command.Parameters.Add(pHostname);

        // The user ID parameter is sent here but not in ReleaseLock.
        SqlParameter pUserID = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
        pUserID.Value = nUserID;
        command.Parameters.Add(pUserID);

        SqlParameter pErrVal = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
        pErrVal.Direction = ParameterDirection.ReturnValue;
        command.Parameters.Add(pErrVal);

        SqlParameter pCOListID = new SqlParameter(conn.GetDbResource("RetCoListID"), SqlDbType.Int);
        pCOListID.Direction = ParameterDirection.Output;
        command.Parameters.Add(pCOListID);
        
        try
        {
          command.ExecuteNonQuery();
          if ((int)pErrVal.Value == 0)
          {
            nCOListID = (int)pCOListID.Value;
            nRetVal = 0;
          }
          else
          {
            nRetVal = 1601;
            throw new VaultDbException(nRetVal);
          }

        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          throw new VaultDbException(nRetVal);
        }
        finally
        {
          if (strName != null)
            conn.LogMessage(VaultLogEntryType.Verbose, string.Format("DB: {0} finished.", strName));
        }
      }

      return nRetVal;
    }


    /// <summary>
    /// Replaces SNs with a new collection of trimmed values from column 1 of the GetSerialNums
    /// procedure, keeping only rows whose column 0 byte equals 4. Execute failures throw
    /// VaultDbException(1104); otherwise 0 is returned, even when no row matches and SNs is empty.
    /// </summary>
    public static int GetSerialNums(VaultSqlConn conn, ref VaultStringColl SNs)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("GetSerialNums"));
      SqlDataReader reader = null;
      try
      {
        reader = command.ExecuteReader();
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1104;
        throw new VaultDbException(ret);
      }
      if (reader != null)
      {
        // SNs is replaced, not appended to, so entries the caller put in before the call are
        // dropped.
        SNs = new VaultStringColl();
        while (reader.Read())
        {
          // GetByte requires column 0 to be a tinyint; another integer type would throw.
          byte licType = reader.GetByte(0);
          // Only rows of licence type 4 are returned here; GetOldSerialNums reads type 1 from the
          // same procedure.
          if (licType == 4)
          {
            // Trim removes leading and trailing white space, for example from a padded fixed-width
            // column.
            SNs.Add(reader.GetString(1).Trim());
          }
        }
        reader.Close();
        ret = 0;
      }
      else
      {
        ret = 1104;
        throw new VaultDbException(ret);
      }
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    /// <summary>
    /// Same query and handling as GetSerialNums, keeping rows whose type byte is 1 instead of 4.
    /// </summary>
    public static int GetOldSerialNums(VaultSqlConn conn, ref VaultStringColl SNs)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("GetSerialNums"));
      SqlDataReader reader = null;
      try
      {
        reader = command.ExecuteReader();
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1104;
        throw new VaultDbException(ret);
      }
      if (reader != null)
      {
        SNs = new VaultStringColl();
        while (reader.Read())
        {
          byte licType = reader.GetByte(0);
          if (licType == 1)
          {
            SNs.Add(reader.GetString(1).Trim());
          }
        }
        reader.Close();
        ret = 0;
      }
      else
      {
        ret = 1104;
        throw new VaultDbException(ret);
      }
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    /// <summary>
    /// Stores SN with type SNType after passing SN through vs.slic.clean. SNType is sent as TinyInt
    /// and so must fit 0 to 255. Any execution failure is logged and thrown as
    /// VaultDbException(1111); success returns 0.
    /// </summary>
    public static int AddSerialNum(VaultSqlConn conn, int SNType, string SN)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      // Be sure that nobody has put a "space" character in the thing to cause things to break
      // Don't want to get into a SNSubError if that's the only problem
      SN = vs.slic.clean(SN);

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("AddSerialNum"));
      // The cleaned SN, not the caller's original string, is what the parameter receives.
      SqlParameter pSNType = new SqlParameter(conn.GetDbResource("SNTypeParam"), SqlDbType.TinyInt);
      pSNType.Value = SNType;
      command.Parameters.Add(pSNType);
      SqlParameter psN = new SqlParameter(conn.GetDbResource("SNParam"), SqlDbType.NVarChar, 256);
      psN.Value = SN;
      command.Parameters.Add(psN);
      try
      {
        command.ExecuteNonQuery();
        ret = 0;
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1111;
        throw new VaultDbException(ret);
      }
      finally
      {
        if (conn != null && conn.GetLogLevel() == 1)
          conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }

      return ret;
    }

    /// <summary>
    /// Deletes the entry matching SN as given; unlike AddSerialNum, the value is not passed through
    /// vs.slic.clean first. Failures are logged and thrown as VaultDbException(1106).
    /// </summary>
    public static int DeleteSerialNum(VaultSqlConn conn, string SN)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteSerialNum"));
      SqlParameter psN = new SqlParameter(conn.GetDbResource("SNParam"), SqlDbType.NVarChar, 256);
      psN.Value = SN;
      command.Parameters.Add(psN);
      try
      {
        command.ExecuteNonQuery();
        ret = 0;
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1106;
        throw new VaultDbException(ret);
      }
      finally
      {
        if (conn != null && conn.GetLogLevel() == 1)
          conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }

      return ret;
    }

    /// <summary>
    /// Runs the DeleteLicenseKey procedure with no parameters; a failure is logged and thrown as
    /// VaultDbException(1106), and success returns 0.
    /// </summary>
    public static int DeleteLicenseKey(VaultSqlConn conn)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteLicenseKey"));
      try
      {
        command.ExecuteNonQuery();
        ret = 0;
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1106;
        throw new VaultDbException(ret);
      }
      finally
      {
        if (conn != null && conn.GetLogLevel() == 1)
          conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }

      return ret;
    }

    /// <summary>
    /// Replaces KeywordList with a new ArrayList of KeywordFile entries for repository RepID, one
    /// per row: the extension from column 0, and comment start and end from columns 1 and 2, with
    /// NULL mapped to an empty string. An execute failure throws VaultDbException(1104).
    /// ListRepositoryOptions relies on the list being non-null after a normal return.
    /// </summary>
    public static int GetKeywordExtensions(VaultSqlConn conn, int RepID, ref ArrayList KeywordList)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("GetKeywordExtensions"));
      SqlParameter pRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
      pRepID.Value = RepID;
      command.Parameters.Add(pRepID);
      SqlDataReader reader = null;
      try
      {
        reader = command.ExecuteReader();
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1104;
        throw new VaultDbException(ret);
      }
      if (reader != null)
      {
        // The list is created only after a successful execute, so on failure the caller's
        // reference is left as it was.
        KeywordList = new ArrayList();
        while (reader.Read())
        {
          string Extension = reader.GetString(0);
          // Only the comment markers are NULL-checked; column 0 must always hold an extension.
          string CommentStart = (reader.IsDBNull(1)) ? "" : reader.GetString(1);
          string CommentEnd = (reader.IsDBNull(2)) ? "" : reader.GetString(2);
          KeywordList.Add(new KeywordFile(Extension, CommentStart, CommentEnd));
        }
        reader.Close();
        ret = 0;
      }
      else
      {
        ret = 1104;
        throw new VaultDbException(ret);
      }

      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return ret;
    }

    /// <summary>
    /// Replaces the keyword extension list of repository RepID with KeywordList: one call to
    /// RemoveKeywordExtensions, then one AddKeywordExtension call per item, in array order. A
    /// failure anywhere is logged and thrown as VaultDbException(1103). An empty array runs only
    /// the removal; a null array throws inside the try and is reported as 1103.
    /// </summary>
    public static int SaveKeywordExtensions(VaultSqlConn conn, int RepID, KeywordFile[] KeywordList)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int ret = 1;

      try
      {
        SqlCommand command;
        SqlParameter paramBuilder;
        // The removal must run before the adds, so the list sent replaces the stored one instead
        // of adding to it.
        command = conn.CreateSqlStoredProc(conn.GetDbResource("RemoveKeywordExtensions"));
        paramBuilder = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
        paramBuilder.Value = RepID;
        command.Parameters.Add(paramBuilder);
        // All keyword extensions for the repository are removed first and then re-added one by
        // one, so the list replaces what was there.
        command.ExecuteNonQuery();

        foreach (KeywordFile kw in KeywordList)
        {
          // A new command and new parameters are built for every item, so no parameter object is
          // moved between commands.
          command = conn.CreateSqlStoredProc(conn.GetDbResource("AddKeywordExtension"));
          paramBuilder = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
          paramBuilder.Value = RepID;
          command.Parameters.Add(paramBuilder);
          // Extensions are limited to 10 characters and comment markers to 25.
          paramBuilder = new SqlParameter(conn.GetDbResource("KeywordExtParam"), SqlDbType.NVarChar, 10);
          paramBuilder.Value = kw.Extension;
          command.Parameters.Add(paramBuilder);
          paramBuilder = new SqlParameter(conn.GetDbResource("KeywordCSParam"), SqlDbType.NVarChar, 25);
          paramBuilder.Value = kw.CommentStart;
          command.Parameters.Add(paramBuilder);
          paramBuilder = new SqlParameter(conn.GetDbResource("KeywordCEParam"), SqlDbType.NVarChar, 25);
          paramBuilder.Value = kw.CommentEnd;
          command.Parameters.Add(paramBuilder);
          command.ExecuteNonQuery();
        }
        ret = 0;
      }
      catch (System.Exception e)
      {
        conn.LogException(e);
        ret = 1103;
        throw new VaultDbException(ret);
      }
      finally
      {
        if (conn != null && conn.GetLogLevel() == 1)
          conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      }

      return ret;
    }

    /// <summary>
    /// Returns true when the return value of spisuserglobaladmin is nonzero, read through
    /// AddReturnParam and GetReturnValue. A null connection or any exception gives false;
    /// exceptions are logged first.
    /// </summary>
    public static bool IsUserGlobalAdmin(VaultSqlConn conn, Int32 userid)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      if (conn != null)
      {
        SqlCommand command = conn.CreateSqlStoredProc("spisuserglobaladmin");
        AddParam(command, conn.GetDbResource("UserIDParam"), userid);
        // The return-value parameter must be attached before execution for GetReturnValue to read
        // it afterwards.
        AddReturnParam(command);

        try
        {
          command.ExecuteNonQuery();
          return ((int)GetReturnValue(command) != 0);
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          // Returning false on error means a failed check is indistinguishable from a user who is
          // not a global admin.
          return false;
        }
        finally
        {
          if (conn != null && conn.GetLogLevel() == 1)
            conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
        }
      }

      return false;
    }

    /// <summary>
    /// Forwards to the three-argument form with a repository ID of -1, so both forms share one
    /// query path.
    /// </summary>
    public static bool IsUserRepositoryAdmin(VaultSqlConn conn, Int32 userid)
    {
      return IsUserRepositoryAdmin(conn, userid, -1);
    }

    /// <summary>
    /// Same pattern as IsUserGlobalAdmin with an added repository ID parameter; a null connection
    /// or any exception gives false.
    /// </summary>
    public static bool IsUserRepositoryAdmin(VaultSqlConn conn, Int32 userid, Int32 repid)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      if (conn != null)
      {
        SqlCommand command = conn.CreateSqlStoredProc("spisuserrepositoryadmin");
        AddParam(command, conn.GetDbResource("UserIDParam"), userid);
        AddParam(command, conn.GetDbResource("RepIDParam"), repid);
        AddReturnParam(command);

        try
        {
          command.ExecuteNonQuery();
          return ((int)GetReturnValue(command) != 0);
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          return false;
        }
        finally
        {
          if (conn != null && conn.GetLogLevel() == 1)
            conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
        }
      }

      return false;
    }

    /// <summary>
    /// Lists users of repository nRepID with their access info, dropping rows whose parsed level is
    /// NoAccess when bExcludeUsersWithoutAccess is true. A null connection returns 1101 with vUsers
    /// null. An execute failure is logged but not thrown and also leaves vUsers null, with 1104
    /// returned.
    /// </summary>
    public static int GetRepositoryUsers(VaultSqlConn conn,
                                         int nRepID,
                                         bool bExcludeInactiveUsers,
                                         bool bExcludeUsersWithoutAccess,
                                         out VaultUserColl vUsers)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      // nRetval becomes 1104 once a connection is present, so 1104 is the result unless the
      // procedure's return value later maps it to 0 or 1110.
      vUsers = null;
      int nRetval = 1101;

      if (conn != null)
      {
        nRetval = 1104;
        SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("GetRepositoryUsers"));
        SqlParameter repIDParam = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
        repIDParam.Value = nRepID;
        command.Parameters.Add(repIDParam);
        SqlParameter includeInactiveUsersParam = new SqlParameter(conn.GetDbResource("ActiveParam"), SqlDbType.Bit);
        // The flag is passed as is despite the parameter's name: true excludes inactive users.
        includeInactiveUsersParam.Value = bExcludeInactiveUsers;
        command.Parameters.Add(includeInactiveUsersParam);
        SqlParameter acError = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
        acError.Direction = ParameterDirection.ReturnValue;
        command.Parameters.Add(acError);

        SqlDataReader reader = null;
        try
        {
          // SequentialAccess requires the columns to be read in increasing order; the loop reads
          // all nine, 0 to 8, before deciding whether to keep the row.
          reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
        }
        
        if (reader != null)
        {
          vUsers = new VaultUserColl();
          VaultUser vu = null;
          
          int userid = 0;
          int default_rights;
          string login = null;
          string name = null;
          bool active = false;
          VaultRepositoryAccess access_level = VaultRepositoryAccess.NoAccess;
          VaultAccessType access_type = VaultAccessType.AllowedByUser;
          string access_group = null;
          int          group_id = 0;

          while (reader.Read())
          {
            // Columns 0 to 8 are read with typed getters and no NULL checks, so each must hold a
            // value of the expected type.
            userid = reader.GetInt32(0);
            login = reader.GetString(1);
            default_rights = reader.GetInt32(2);
            name = reader.GetString(3);
            active = reader.GetBoolean(4);
            access_level = VaultLib.Misc.ParseRepositoryAccess(reader.GetString(5));
            access_type = VaultLib.Misc.ParseAccessType(reader.GetString(6));
            access_group = reader.GetString(7);
            group_id = reader.GetInt32(8);

            // Rows without access are kept unless the caller asked to exclude them.
            if (access_level != VaultRepositoryAccess.NoAccess || !bExcludeUsersWithoutAccess)
            {
              // Every kept row creates a separate VaultUser, so a user who appears in several
              // rows, for example through two groups, is listed more than once.
              vu = new VaultUser(userid, login, 0, ((active) ? 1 : 0));
              vu.Name = name;
              vu.DefaultRights = (uint)default_rights;
              vu.isActive = active;
              vUsers.Add(vu);

              VaultAccessInfo access = new VaultAccessInfo();
              access.ID = userid;
              access.InfoType = VaultAccessInfo.VaultAccessSettingType.UsersOrGroups;
              access.AccessLevel = access_level;
              access.AccessType = access_type;
              access.GroupName = access_group;
              access.GroupID = group_id;
              vu.AccessInfo = access;
            }
          }
          reader.Close();

          // The return value is read only after the reader is closed, since output and return
          // values arrive then; 1 becomes 1110 and any other nonzero value leaves 1104.
          int nCountCode = (int)acError.Value;
          if (nCountCode == 0)
          {
            nRetval = 0;
          }
          else if (nCountCode == 1)
          {
            nRetval = 1110;
          }
        }
      }
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return nRetval;
    }

    /// <summary>
    /// Project form of GetRepositoryUsers, querying sgdragnet with the project ID. Column layout,
    /// filtering and return-value mapping are the same; levels and types are MantisLib permission
    /// values stored as ints, and each access info is marked as a project entry.
    /// </summary>
    public static int GetProjectUsers(VaultSqlConn conn,
                                      int nProjID,
                                      bool bExcludeInactiveUsers,
                                      bool bExcludeUsersWithoutAccess,
                                      out VaultUserColl vUsers)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      vUsers = null;
      int nRetval = 1101;

      if (conn != null)
      {
        nRetval = 1104;
        // The ProjIDParam resource supplies the parameter name, even though the local variable is
        // named for a repository.
        SqlCommand command = conn.CreateSqlStoredProc("[sgdragnet].dbo.spgetprojectusers");
        SqlParameter repIDParam = new SqlParameter(conn.GetDbResource("ProjIDParam"), SqlDbType.Int);
        repIDParam.Value = nProjID;
        command.Parameters.Add(repIDParam);
        SqlParameter includeInactiveUsersParam = new SqlParameter(conn.GetDbResource("ActiveParam"), SqlDbType.Bit);
        includeInactiveUsersParam.Value = bExcludeInactiveUsers;
        command.Parameters.Add(includeInactiveUsersParam);
        SqlParameter acError = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
        acError.Direction = ParameterDirection.ReturnValue;
        command.Parameters.Add(acError);

        SqlDataReader reader = null;
        try
        {
          reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
        }
        
        if (reader != null)
        {
          vUsers = new VaultUserColl();
          VaultUser vu = null;
          
          int userid = 0;
          int default_rights;
          string login = null;
          string name = null;
          bool active = false;
          // The NoAccess comparison uses MantisLib.PermissionVal here instead of
          // VaultRepositoryAccess.
          MantisLib.PermissionVal access_level = MantisLib.PermissionVal.NoAccess;
          MantisLib.PermissionType access_type = MantisLib.PermissionType.AllowedByUser;
          string access_group = null;
          int          group_id = 0;

          while (reader.Read())
          {
            userid = reader.GetInt32(0);
            login = reader.GetString(1);
            default_rights = reader.GetInt32(2);
            name = reader.GetString(3);
            active = reader.GetBoolean(4);
            access_level = MantisLib.WorkItemProjectAccessInfo.ParseProjectAccess(reader.GetString(5));
            access_type = MantisLib.WorkItemProjectAccessInfo.ParseAccessType(reader.GetString(6));
            access_group = reader.GetString(7);
            group_id = reader.GetInt32(8);

            if (access_level != MantisLib.PermissionVal.NoAccess || !bExcludeUsersWithoutAccess)
            {
              vu = new VaultUser(userid, login, 0, ((active) ? 1 : 0));
              vu.Name = name;
              vu.DefaultRights = (uint)default_rights;
              vu.isActive = active;
              vUsers.Add(vu);

              VaultAccessInfo access = new VaultAccessInfo();
              access.ID = userid;
              access.InfoType = VaultAccessInfo.VaultAccessSettingType.UsersOrGroups;
              access.WorkItemProjectAccessLevel = (int)access_level;
              access.WorkItemProjectAccessType = (int)access_type;
              access.GroupName = access_group;
              access.GroupID = group_id;
              access.RepOrProj = VaultAccessInfo.VaultAccessInfoType.Project;
              vu.AccessInfo = access;
            }
          }
          reader.Close();

          int nCountCode = (int)acError.Value;
          if (nCountCode == 0)
          {
            nRetval = 0;
          }
          else if (nCountCode == 1)
          {
            nRetval = 1110;
          }
        }
      }
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return nRetval;
    }

    public static int GetUserRepositories(VaultSqlConn conn, int nUserID, bool adminOnly, out VaultRepositoryInfoColl vric)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      vric = null;
      int nRetval = 1101;

      if (conn != null)
      {
        SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("GetUserRepositories"));

        SqlParameter userIDParam = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
        userIDParam.Value = nUserID;
        command.Parameters.Add(userIDParam);

        // The adminOnly filter is applied by the procedure; this method does not filter rows
        // itself.
        AddParam(command, "@adminonly", adminOnly);

        SqlDataReader reader = null;
        try
        {
          reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
        }
        
        if (reader != null)
        {
          // vric is created only after a successful execute, so a null vric tells the caller that
          // no list was read.
          vric = new VaultRepositoryInfoColl();
          VaultRepositoryInfo vri = null;
          while (reader.Read())
          {
            vri = new VaultRepositoryInfo();
            vri.RepID = reader.GetInt32(0);
            vri.RepName = reader.GetString(1);
            // A nonzero value in column 2 means folder security is on.
            vri.FolderSecurityEnabled = (reader.GetInt32(2) == 0) ? false : true;
            vric.Add(vri);
          }
          // Any read failure leaves vric null and returns 1104 without throwing.
          reader.Close();
          nRetval = 0;
        }
        else
        {
          nRetval = 1104;
        }
      }
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
      return nRetval;
    }

    /// <summary>
    /// Returns false straight away unless Brander.IsVaultPro() is true; otherwise it calls
    /// spisuserprojectadmin in sgdragnet with user and project IDs and returns true for a nonzero
    /// return value. Exceptions are logged and give false.
    /// </summary>
    public static bool IsUserProjectAdmin(VaultSqlConn conn, Int32 userid, Int32 projid)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      if (conn != null && Brander.IsVaultPro())
      {
        SqlCommand command = conn.CreateSqlStoredProc("[sgdragnet].dbo.spisuserprojectadmin");
        AddParam(command, conn.GetDbResource("UserIDParam"), userid);
        AddParam(command, conn.GetDbResource("ProjIDParam"), projid);
        AddReturnParam(command);

        try
        {
          command.ExecuteNonQuery();
          return ((int)GetReturnValue(command) != 0);
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          return false;
        }
        finally
        {
          if (conn != null && conn.GetLogLevel() == 1)
            conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
        }
      }

      return false;
    }

    public static int GetUserProjects(VaultSqlConn conn, int nUserID, bool adminOnly, out MantisProjectColl mProjects)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int nRetval = 1101;

      mProjects = new MantisProjectColl();

      SqlCommand command = conn.CreateSqlStoredProc("[sgdragnet].dbo.splistprojects");
      AddParam(command, "@authuid", nUserID);
      AddParam(command, "@adminonly", adminOnly);

      SqlDataReader reader = null;
      try
      {
        // SingleResult tells the provider only the first result set is needed.
        reader = command.ExecuteReader(CommandBehavior.SingleResult);
        while (reader.Read())
        {
          // Rows with project ID 0 are skipped.
          if (reader.GetInt32(0) != 0)
          {
            // NULL in column 3 is tested through the indexer against DBNull.Value, which works for
            // any column type.
            MantisProject mProj = new MantisProject(reader.GetInt32(0), reader.GetString(1),
                                                    (reader[3] != System.DBNull.Value ? reader.GetString(3) : string.Empty),
                                                    global::MantisLib.BitAndIntConverter.ConvertToBool(reader.GetInt32(4)),
                                                    global::MantisLib.BitAndIntConverter.ConvertToBool(reader.GetInt32(5)),
                                                    global::MantisLib.BitAndIntConverter.ConvertToBool(reader.GetInt32(6)));
            mProjects.Add(mProj);
          }
        }
        nRetval = 0;
      }
      finally {
        // The reader is closed here whether the loop finished or threw, and only if it is still
        // open.
        if (reader != null && !reader.IsClosed)
        {
          reader.Close();
        }
      }

      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return nRetval;
    }

    public static int AddRepositoryAccess(VaultSqlConn conn, int nRepID, int nUserIDorGroupID, bool isGroup,
                                          VaultRepositoryAccess accessLevel)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int nErrorCode = 1101;
      if (conn != null)
      {
        SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("AddRepositoryAccess"));
        SqlParameter repIDParam = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
        repIDParam.Value = nRepID;
        command.Parameters.Add(repIDParam);
        // The same @xid parameter carries either a user ID or a group ID, depending on isGroup.
        SqlParameter nIDParam = new SqlParameter("@xid", SqlDbType.Int);
        nIDParam.Value = nUserIDorGroupID;
        command.Parameters.Add(nIDParam);

        AddParam(command, "@jointype", (isGroup) ? "G" : "U");
        
        // The level is converted by Misc.MapRepositoryAccess before sending; the value sent is
        // whatever that mapping returns.
        AddParam(command, "@accesslevel", Misc.MapRepositoryAccess(accessLevel));

        SqlParameter returnParam = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
        returnParam.Direction = ParameterDirection.ReturnValue;
        command.Parameters.Add(returnParam);

        try
        {
          command.ExecuteNonQuery();
          // The procedure signals failure through its return value as well as by raising errors,
          // so both paths map to 1103.
          if ((int)returnParam.Value == 0)
          {
            nErrorCode = 0;
          }
          else
          {
            nErrorCode = 1103;
          }
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          nErrorCode = 1103;
        }
        finally
        {
          if (conn != null && conn.GetLogLevel() == 1)
            conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
        }
      }
      return nErrorCode;
    }

    /// <summary>
    /// Removes the access entry of a user or group on repository nRepID, with the same parameters
    /// as AddRepositoryAccess minus the level. A nonzero return or any exception gives 1103 and a
    /// null connection gives 1101.
    /// </summary>
    public static int RemoveRepositoryAccess(VaultSqlConn conn, int nRepID, int nUserIDorGroupID, bool isGroup)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int nErrorCode = 1101;
      if (conn != null)
      {
        SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("RemoveRepositoryAccess"));
        SqlParameter repIDParam = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
        repIDParam.Value = nRepID;
        command.Parameters.Add(repIDParam);
        SqlParameter nIDParam = new SqlParameter("@xid", SqlDbType.Int);
        nIDParam.Value = nUserIDorGroupID;
        command.Parameters.Add(nIDParam);

        AddParam(command, "@jointype", (isGroup) ? "G" : "U");

        SqlParameter returnParam = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
        returnParam.Direction = ParameterDirection.ReturnValue;
        command.Parameters.Add(returnParam);

        try
        {
          command.ExecuteNonQuery();
          if ((int)returnParam.Value == 0)
          {
            nErrorCode = 0;
          }
          else
          {
            nErrorCode = 1103;
          }
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          nErrorCode = 1103;
        }
        finally
        {
          if (conn != null && conn.GetLogLevel() == 1)
            conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
        }
      }
      return nErrorCode;
    }

    /// <summary>
    /// Project form of AddRepositoryAccess against sgdragnet, with the level converted by
    /// WorkItemProjectAccessInfo.MapProjectAccess. Result codes match: 0, 1103 or 1101.
    /// </summary>
    public static int AddProjectAccess(VaultSqlConn conn, int nProjID, int nUserIDorGroupID, bool isGroup,
                                       MantisLib.PermissionVal accessLevel)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int nErrorCode = 1101;
      if (conn != null)
      {
        SqlCommand command = conn.CreateSqlStoredProc("[sgdragnet].dbo.spaddprojectaccess");
        SqlParameter repIDParam = new SqlParameter(conn.GetDbResource("ProjIDParam"), SqlDbType.Int);
        repIDParam.Value = nProjID;
        command.Parameters.Add(repIDParam);
        SqlParameter nIDParam = new SqlParameter("@xid", SqlDbType.Int);
        nIDParam.Value = nUserIDorGroupID;
        command.Parameters.Add(nIDParam);

        AddParam(command, "@jointype", (isGroup) ? "G" : "U");

        // MapProjectAccess turns the MantisLib permission value into the form the procedure
        // expects for @accesslevel.
        AddParam(command, "@accesslevel", MantisLib.WorkItemProjectAccessInfo.MapProjectAccess(accessLevel));

        SqlParameter returnParam = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
        returnParam.Direction = ParameterDirection.ReturnValue;
        command.Parameters.Add(returnParam);

        try
        {
          command.ExecuteNonQuery();
          if ((int)returnParam.Value == 0)
          {
            nErrorCode = 0;
          }
          else
          {
            nErrorCode = 1103;
          }
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          nErrorCode = 1103;
        }
        finally
        {
          if (conn != null && conn.GetLogLevel() == 1)
            conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
        }
      }
      return nErrorCode;
    }

    /// <summary>
    /// Project form of RemoveRepositoryAccess against sgdragnet; result codes are 0, 1103 or 1101.
    /// </summary>
    public static int RemoveProjectAccess(VaultSqlConn conn, int nProjID, int nUserIDorGroupID, bool isGroup)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int nErrorCode = 1101;
      if (conn != null)
      {
        SqlCommand command = conn.CreateSqlStoredProc("[sgdragnet].dbo.spremoveprojectaccess");
        SqlParameter repIDParam = new SqlParameter(conn.GetDbResource("ProjIDParam"), SqlDbType.Int);
        repIDParam.Value = nProjID;
        command.Parameters.Add(repIDParam);
        SqlParameter nIDParam = new SqlParameter("@xid", SqlDbType.Int);
        nIDParam.Value = nUserIDorGroupID;
        command.Parameters.Add(nIDParam);

        AddParam(command, "@jointype", (isGroup) ? "G" : "U");

        SqlParameter returnParam = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
        returnParam.Direction = ParameterDirection.ReturnValue;
        command.Parameters.Add(returnParam);

        try
        {
          command.ExecuteNonQuery();
          if ((int)returnParam.Value == 0)
          {
            nErrorCode = 0;
          }
          else
          {
            nErrorCode = 1103;
          }
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          nErrorCode = 1103;
        }
        finally
        {
          if (conn != null && conn.GetLogLevel() == 1)
            conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
        }
      }
      return nErrorCode;
    }

    public static int RegisterPluginNotification(VaultSqlConn conn, string strPluginServerCallbackURL, string strName, ulong[] arTriggerEvents)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int nRetVal = 1100;

      if (conn != null)
      {
        // The URL must be 1 to 511 characters and the name 1 to 63; otherwise 1208 is returned
        // without calling the database.
        if (strPluginServerCallbackURL != null && strPluginServerCallbackURL.Length > 0 && strPluginServerCallbackURL.Length < 512
            && strName != null && strName.Length > 0 && strName.Length < 64)
        {
          SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("AddPluginInfo"));
          // true here, against false in AddSystemPlugin, is the one difference in how the two
          // methods call the same procedure.
          SqlParameter checkkeyParam = new SqlParameter("@checkandupdateonkey", SqlDbType.Bit);
          checkkeyParam.Value = true;
          command.Parameters.Add(checkkeyParam);
          // The URL parameter is NVarChar(512), matching the upper length bound checked above.
          SqlParameter urlParam = new SqlParameter(conn.GetDbResource("URLParam"), SqlDbType.NVarChar, 512);
          urlParam.Value = strPluginServerCallbackURL;
          command.Parameters.Add(urlParam);
          SqlParameter nameParam = new SqlParameter(conn.GetDbResource("NameParam"), SqlDbType.NVarChar, 64);
          nameParam.Value = strName;
          command.Parameters.Add(nameParam);
          SqlParameter urlHashParam = new SqlParameter(conn.GetDbResource("URLHashParam"), SqlDbType.Binary, 16);
          // The URL is lower-cased before hashing, so URLs that differ only in case give the same
          // 16-byte key.
          urlHashParam.Value = Misc.GetStringMD5HashCode(strPluginServerCallbackURL.ToLower());
          command.Parameters.Add(urlHashParam);

          // Mask all of the trigger events based on registered settings
          ulong ulResults = 0;
          foreach (ulong ul in arTriggerEvents)
          {
            // Values above 2^63 are dropped, so the mask still fits the signed BigInt after the
            // cast to long; 2^63 itself passes and becomes long.MinValue.
            if (ul <= 9223372036854775808UL)
              ulResults = ulResults | ul;
          }
          // arTriggerEvents must not be null; an empty array gives a mask of 0. Example: events
          // {1, 4, 16} OR together to 21, which is sent as the BigInt 21.
          SqlParameter triggerEventsParam = new SqlParameter(conn.GetDbResource("TriggerEventsParam"), SqlDbType.BigInt);
          triggerEventsParam.Value = (long)ulResults;
          command.Parameters.Add(triggerEventsParam);

          try
          {
            command.ExecuteNonQuery();
            nRetVal = 0;
          }
          catch (System.Exception e)
          {
            conn.LogException(e);
            nRetVal = 1103;
          }
        }
        else
        {
          nRetVal = 1208;
        }
      }

      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return nRetVal;
    }

    /// <summary>
    /// Updates only the trigger mask of the plugin identified by name and lower-cased URL hash,
    /// using the same filtering and OR as RegisterPluginNotification. A null or empty URL or name
    /// returns 1223, execution failures return 1103 and a null connection returns 1100.
    /// </summary>
    public static int SetPluginNotificationTriggers(VaultSqlConn conn, string strPluginServerCallbackURL, string strName, ulong[] arTriggerEvents)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int nRetVal = 1100;

      if (conn != null)
      {
        // Only emptiness is checked here; the lengths are limited by the parameter sizes.
        if (strPluginServerCallbackURL != null && strPluginServerCallbackURL.Length > 0
            && strName != null && strName.Length > 0)
        {
          // Only name, hash and mask are sent; the URL text itself is not passed to this
          // procedure.
          SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("SetPluginTriggerEvents"));
          SqlParameter nameParam = new SqlParameter(conn.GetDbResource("NameParam"), SqlDbType.NVarChar, 64);
          nameParam.Value = strName;
          command.Parameters.Add(nameParam);
          SqlParameter urlHashParam = new SqlParameter(conn.GetDbResource("URLHashParam"), SqlDbType.Binary, 16);
          // The URL is lower-cased before hashing, matching the key that
          // RegisterPluginNotification and AddSystemPlugin store.
          urlHashParam.Value = Misc.GetStringMD5HashCode(strPluginServerCallbackURL.ToLower());
          command.Parameters.Add(urlHashParam);

          // Mask all of the trigger events based on registered settings
          ulong ulResults = 0;
          foreach (ulong ul in arTriggerEvents)
          {
            if (ul <= 9223372036854775808UL)
              ulResults = ulResults | ul;
          }
          SqlParameter triggerEventsParam = new SqlParameter(conn.GetDbResource("TriggerEventsParam"), SqlDbType.BigInt);
          triggerEventsParam.Value = (long)ulResults;
          command.Parameters.Add(triggerEventsParam);

          try
          {
            command.ExecuteNonQuery();
            nRetVal = 0;
          }
          catch (System.Exception e)
          {
            conn.LogException(e);
            nRetVal = 1103;
          }
        }
        else
        {
          nRetVal = 1223;
        }
      }

      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return nRetVal;
    }

    /// <summary>
    /// Removes the plugin entry matching strName and bufURLHash from the master table when dbo is
    /// DatabaseMasterTable, or otherwise from the sgdragnet table. A null hash or an empty name
    /// returns 1208, execution failures return 1106 and a null connection returns 1101.
    /// </summary>
    public static int RemoveSystemPlugin( VaultSqlConn conn, VaultPluginDatabaseInfo.DatabaseOrigins dbo, byte[] bufURLHash,
                                          string strName )
    {
      int nRetVal = 1101;

      // Check for NULL connection
      if ( conn != null )
      { 
        nRetVal = 1100;
        // strMethodName stays null unless the log level is 1, so it also serves as the flag for
        // writing the finished message.
        string strMethodName = null;

        int nLogLevel = conn.GetLogLevel( );
        if ( nLogLevel == 1 )
        {
          strMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
          conn.LogMessage( VaultLogEntryType.Verbose, string.Format( "DB: {0} started.", strMethodName ) );
        }

        // The input check sits inside the connection check, so a null connection gives 1101 even
        // when the other arguments are invalid.
        if ( bufURLHash != null && !string.IsNullOrEmpty( strName ) )
        {
          // The master table uses the resource name as is; otherwise the same procedure name is
          // qualified with the sgdragnet database.
          string strSpName = dbo == VaultPluginDatabaseInfo.DatabaseOrigins.DatabaseMasterTable ?
                                conn.GetDbResource( "RemovePluginInfo" ) :
                                string.Format( "[sgdragnet].{0}", conn.GetDbResource( "RemovePluginInfo" ) );
          
          SqlCommand command = conn.CreateSqlStoredProc( strSpName );
          SqlParameter nameParam = new SqlParameter( conn.GetDbResource( "NameParam" ), SqlDbType.NVarChar, 64 );
          nameParam.Value = strName;
          command.Parameters.Add( nameParam );
          // The caller's hash buffer is sent as it is, without recomputing it from a URL.
          SqlParameter urlHashParam = new SqlParameter( conn.GetDbResource( "URLHashParam" ), SqlDbType.Binary, 16 );
          urlHashParam.Value = bufURLHash;
          command.Parameters.Add( urlHashParam );

          try
          {
            command.ExecuteNonQuery( );
            nRetVal = 0;
          }
          catch ( System.Exception e )
          {
            conn.LogException( e );
            nRetVal = 1106;
          }
        }
        else
        {
          nRetVal = 1208;
        }

        if ( strMethodName != null )
          conn.LogMessage( VaultLogEntryType.Verbose, string.Format( "DB: {0} finished.", strMethodName ) );
      }

      return nRetVal;
    }

    /// <summary>
    /// Removes a plugin from the master table, computing its key as the MD5 hash of the lower-cased
    /// URL, the same key RegisterPluginNotification stores.
    /// </summary>
    public static int UnregisterPluginNotification( VaultSqlConn conn, string strPluginServerCallbackURL, string strName )
    {
      // Any non-null URL is hashed, so the hash check in RemoveSystemPlugin only rejects a null
      // name; a null URL throws on ToLower.
      return RemoveSystemPlugin( conn, VaultPluginDatabaseInfo.DatabaseOrigins.DatabaseMasterTable,
        Misc.GetStringMD5HashCode( strPluginServerCallbackURL.ToLower() ),
        strName );
    }

    public static int AddSystemPlugin(VaultSqlConn conn, VaultPluginDatabaseInfo.DatabaseOrigins dbo, string strPluginServerCallbackURL, string strName,
                                      ulong nPluginEventMask, bool bActive)
    {
      int nRetVal = 1101;

      // Check for NULL connection
      if (conn != null)
      { 
        nRetVal = 1100;
        string strMethodName = null;

        int nLogLevel = conn.GetLogLevel();
        if (nLogLevel == 1)
        {
          strMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
          conn.LogMessage(VaultLogEntryType.Verbose, string.Format("DB: {0} started.", strMethodName));
        }

        if (!string.IsNullOrEmpty(strPluginServerCallbackURL) && strPluginServerCallbackURL.Length < 512
            && !string.IsNullOrEmpty(strName) && strName.Length < 64)
        {
          string strSpName = dbo == VaultPluginDatabaseInfo.DatabaseOrigins.DatabaseMasterTable ? conn.GetDbResource("AddPluginInfo") :
                                  string.Format("[sgdragnet].{0}", conn.GetDbResource("AddPluginInfo"));

          SqlCommand command = conn.CreateSqlStoredProc(strSpName);
          // false here, against true in RegisterPluginNotification, is the difference in how the
          // two methods call the AddPluginInfo procedure.
          SqlParameter checkkeyParam = new SqlParameter("@checkandupdateonkey", SqlDbType.Bit);
          checkkeyParam.Value = false;
          command.Parameters.Add(checkkeyParam);
          SqlParameter urlParam = new SqlParameter(conn.GetDbResource("URLParam"), SqlDbType.NVarChar, 512);
          urlParam.Value = strPluginServerCallbackURL;
          command.Parameters.Add(urlParam);
          SqlParameter nameParam = new SqlParameter(conn.GetDbResource("NameParam"), SqlDbType.NVarChar, 64);
          nameParam.Value = strName;
          command.Parameters.Add(nameParam);
          SqlParameter urlHashParam = new SqlParameter(conn.GetDbResource("URLHashParam"), SqlDbType.Binary, 16);
          urlHashParam.Value = Misc.GetStringMD5HashCode(strPluginServerCallbackURL.ToLower());
          command.Parameters.Add(urlHashParam);
          // The mask is sent in full, unlike RegisterPluginNotification, which drops values above
          // 2^63 before the OR.
          SqlParameter triggerEventsParam = new SqlParameter(conn.GetDbResource("TriggerEventsParam"), SqlDbType.BigInt);
          triggerEventsParam.Value = (long)nPluginEventMask;
          command.Parameters.Add(triggerEventsParam);
          SqlParameter activeParam = new SqlParameter(conn.GetDbResource("ActiveParam"), SqlDbType.Bit);
          activeParam.Value = bActive;
          command.Parameters.Add(activeParam);

          SqlParameter pErrValParam = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
          pErrValParam.Direction = ParameterDirection.ReturnValue;
          command.Parameters.Add(pErrValParam);

          try
          {
            command.ExecuteNonQuery();

            // The return value is read after ExecuteNonQuery; it is an int, so the cast unboxes it
            // directly.
            switch ((int)pErrValParam.Value)
            {
              case 0:
                nRetVal = 0;
                break;
              // A procedure result of 10 is reported as 1207; any other nonzero value as 1103.
              case 10:
                nRetVal = 1207;
                break;
              default:
                nRetVal = 1103;
                break;
            }
          }
          catch (System.Exception e)
          {
            conn.LogException(e);
            nRetVal = 1103;
          }
        }
        else
        {
          nRetVal = 1208;
        }

        if (strMethodName != null)
        {
          conn.LogMessage(VaultLogEntryType.Verbose, string.Format("DB: {0} finished.", strMethodName));
        }
      }

      return nRetVal;
    }

    /// <summary>
    /// Updates a plugin entry from vpdi, recomputing the URL hash from vpdi.URL and choosing the
    /// table by vpdi.DatabaseOrigin. Validation matches AddSystemPlugin but also rejects a null
    /// vpdi. Results: 0, 1207 for procedure result 10, 1109 for any other result or exception, 1208
    /// for invalid input and 1101 without a connection.
    /// </summary>
    public static int EditSystemPlugin(VaultSqlConn conn, byte[] bufOldUrlHash, string strOldName, VaultPluginDatabaseInfo vpdi)
    {
      int nRetVal = 1101;

      // Check for NULL connection
      if (conn != null)
      {
        nRetVal = 1100;
        string strMethodName = null;

        int nLogLevel = conn.GetLogLevel();
        if (nLogLevel == 1)
        {
          strMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
          conn.LogMessage(VaultLogEntryType.Verbose, string.Format("DB: {0} started.", strMethodName));
        }

        if (vpdi != null && !string.IsNullOrEmpty(vpdi.URL) && vpdi.URL.Length < 512 && !string.IsNullOrEmpty(vpdi.Name) &&
            vpdi.Name.Length < 64)
        {
          // Table choice follows the entry's own origin rather than a separate argument, unlike
          // AddSystemPlugin and RemoveSystemPlugin.
          string spName = vpdi.DatabaseOrigin == VaultPluginDatabaseInfo.DatabaseOrigins.DatabaseMasterTable ?
                              conn.GetDbResource("EditPluginInfo") :
                              string.Format("[sgdragnet].{0}", conn.GetDbResource("EditPluginInfo"));
          SqlCommand command = conn.CreateSqlStoredProc(spName);
          SqlParameter urlParam = new SqlParameter(conn.GetDbResource("URLParam"), SqlDbType.NVarChar, 512);
          urlParam.Value = vpdi.URL;
          command.Parameters.Add(urlParam);
          SqlParameter nameParam = new SqlParameter(conn.GetDbResource("NameParam"), SqlDbType.NVarChar, 64);
          nameParam.Value = vpdi.Name;
          command.Parameters.Add(nameParam);
          SqlParameter urlHashParam = new SqlParameter(conn.GetDbResource("URLHashParam"), SqlDbType.Binary, 16);
          // The new hash is computed the same way as in AddSystemPlugin, so a changed URL also
          // changes the stored key.
          urlHashParam.Value = Misc.GetStringMD5HashCode(vpdi.URL.ToLower());
          command.Parameters.Add(urlHashParam);
          SqlParameter triggerEventsParam = new SqlParameter(conn.GetDbResource("TriggerEventsParam"), SqlDbType.BigInt);
          triggerEventsParam.Value = (long)vpdi.RegisteredEventMask;
          command.Parameters.Add(triggerEventsParam);
          SqlParameter activeParam = new SqlParameter(conn.GetDbResource("ActiveParam"), SqlDbType.Bit);
          activeParam.Value = vpdi.Active;
          command.Parameters.Add(activeParam);
          // The old keys are sent only when both are given, so the procedure can locate the row to
          // update.
          if (strOldName != null && bufOldUrlHash != null)
          {
            // We need to query the database to update the appropriate line
            SqlParameter urlHashOldParam = new SqlParameter(conn.GetDbResource("URLHashOldParam"), SqlDbType.Binary, 16);
            urlHashOldParam.Value = bufOldUrlHash;
            command.Parameters.Add(urlHashOldParam);
            SqlParameter nameOldParam = new SqlParameter(conn.GetDbResource("NameOldParam"), SqlDbType.NVarChar, 64);
            nameOldParam.Value = strOldName;
            command.Parameters.Add(nameOldParam);
          }

          SqlParameter pErrValParam = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
          pErrValParam.Direction = ParameterDirection.ReturnValue;
          command.Parameters.Add(pErrValParam);

          try
          {
            command.ExecuteNonQuery();
            // Unlike AddSystemPlugin, the default failure code here is 1109 instead of 1103.
            switch ((int)pErrValParam.Value)
            {
              case 0:
                nRetVal = 0;
                break;
              case 10:
                nRetVal = 1207;
                break;
              default:
                nRetVal = 1109;
                break;
            }
          }
          catch (System.Exception e)
          {
            conn.LogException(e);
            nRetVal = 1109;
          }
        }
        else
        {
          nRetVal = 1208;
        }

        if (strMethodName != null)
          conn.LogMessage(VaultLogEntryType.Verbose, string.Format("DB: {0} finished.", strMethodName));
      }

      return nRetVal;
    }

    /// <summary>
    /// Collects plugin entries from the master ListPlugins procedure and then, on Pro and only if
    /// that succeeded, from the same procedure in sgdragnet, tagging each entry with its origin.
    /// listPlugins is created first and is non-null on every return; when a step fails it keeps
    /// whatever was read before, and 1104 is returned.
    /// </summary>
    public static int ListSystemPlugins(VaultSqlConn conn, out System.Collections.Generic.List<VaultPluginDatabaseInfo> listPlugins)
    {
      listPlugins = new System.Collections.Generic.List<VaultPluginDatabaseInfo>();
      int nRetVal = 1101;

      if (conn != null)
      {
        // 1 stands until a reader has been read through; it changes to 0 on success or 1104 on an
        // exception.
        nRetVal = 1;
        string strMethodName = null;

        int nLogLevel = conn.GetLogLevel();
        if (nLogLevel == 1)
        {
          strMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
          conn.LogMessage(VaultLogEntryType.Verbose, string.Format("DB: {0} started.", strMethodName));
        }

        SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("ListPlugins"));
        SqlDataReader reader = null;

        try
        {
          reader = command.ExecuteReader();
          if (reader != null)
          {
            // Each plugin entry gets its own URL hash buffer.
            while (reader.Read())
            {
              // GetBytes copies up to 16 bytes of column 0 into the new buffer; columns 1 to 4
              // hold two strings, a bigint mask cast to ulong and the active flag.
              byte[] bufUrlHash = new byte[16];
              reader.GetBytes(0, 0, bufUrlHash, 0, 16);
              VaultPluginDatabaseInfo vpdi = new VaultPluginDatabaseInfo(VaultPluginDatabaseInfo.DatabaseOrigins.DatabaseMasterTable,
                                                                         bufUrlHash, reader.GetString(1), reader.GetString(2), (ulong)(reader.GetInt64(3)), reader.GetBoolean(4));
              listPlugins.Add(vpdi);
            }
            nRetVal = 0;
          }
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          nRetVal = 1104;
        }
        finally
        {
          if (reader != null && !reader.IsClosed)
          {
            reader.Close();
            reader = null;
          }
        }

        // The project-database plugins are read only on Pro and only if the master list succeeded.
        if (nRetVal == 0 && Brander.IsVaultPro())
        {
          // The same resource procedure name is prefixed with the sgdragnet database for the
          // project table.
          command = conn.CreateSqlStoredProc(string.Format("[sgdragnet].{0}", conn.GetDbResource("ListPlugins")));
          reader = null;
          try
          {
            reader = command.ExecuteReader();
            if (reader != null)
            {
              while (reader.Read())
              {
                byte[] bufUrlHash = new byte[16];
                reader.GetBytes(0, 0, bufUrlHash, 0, 16);
                VaultPluginDatabaseInfo vpdi = new VaultPluginDatabaseInfo(VaultPluginDatabaseInfo.DatabaseOrigins.DatabaseProjectTable,
                                                                            bufUrlHash, reader.GetString(1), reader.GetString(2), (ulong)(reader.GetInt64(3)), reader.GetBoolean(4));
                listPlugins.Add(vpdi);
              }
              nRetVal = 0;
            }
          }
          catch (System.Exception e)
          {
            conn.LogException(e);
            nRetVal = 1104;
          }
          finally
          {
            if (reader != null && !reader.IsClosed)
            {
              reader.Close();
              reader = null;
            }
          }
        }

        if (strMethodName != null)
          conn.LogMessage(VaultLogEntryType.Verbose, string.Format("DB: {0} finished.", strMethodName));
      }
      return nRetVal;
    }

    public static int ListUserPermissions(VaultSqlConn conn, int nUID, MantisLib.UserPermissions up)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int nCurProj = -1;
      int nRowProj = -1;
      MantisLib.UserProjectPermissions ups = null;
      MantisLib.PermissionVal pv = MantisLib.PermissionVal.NoAccess;
      int nRetval = 1101;

      SqlCommand command = conn.CreateSqlStoredProc("[sgdragnet].dbo.splistuserpermissions");
      AddParam(command, "@uid", nUID);
      // AddOutputParam returns the parameter so its value can be read after the reader is closed.
      SqlParameter pAdminGroup = AddOutputParam(command, "@admingroup");
      
      SqlDataReader reader = null;
      try
      {
        reader = command.ExecuteReader(CommandBehavior.Default);

        while (reader.Read())
        {
          // Rows must arrive grouped by project ID in column 0.
          nRowProj = reader.GetInt32(0);
          // Rows must be grouped by project; a new project ID starts a new permissions entry keyed
          // by that ID.
          if (nRowProj != nCurProj)
          {
            nCurProj = nRowProj;
            ups = new MantisLib.UserProjectPermissions(nCurProj);
            up.ProjectPermissions[nCurProj] = ups;
          }
          // EffectivePermission is overwritten for each row of a project, so the last row of a run
          // of rows sets the stored value.
          pv = (MantisLib.PermissionVal)reader.GetInt32(1);
          ups.EffectivePermission = pv;
        }

        // Get Group permissions without user-specific ones
        if (reader.NextResult())
        {
          while (reader.Read())
          {
            // The second result set lists projects reached through groups; each must already be in
            // the dictionary from the first set.
            MantisLib.UserProjectPermissions upsRow = (MantisLib.UserProjectPermissions)up.ProjectPermissions[reader.GetInt32(0)];
            // Only PublicAccessOnly changes for rows of the second set; their effective permission
            // from the first set is kept.
            upsRow.PublicAccessOnly = false;
          }
        }

        nRetval = 0;
      }
      catch (System.Exception)
      {
      } finally {
        if (reader != null && !reader.IsClosed)
        {
          reader.Close();
        }
      }

      // The output parameter is read only after the reader has closed, when SQL Server has sent
      // it.
      if ( nRetval == 0 )
      {
        up.AdminGroupMember = global::MantisLib.BitAndIntConverter.ConvertToBool((int)pAdminGroup.Value); 
      }
      
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return nRetval;
    }

    public static bool CheckRepositoryAdmin(VaultSqlConn vsConn, int userid, int repid)
    {
      if (vsConn != null && vsConn.GetLogLevel() == 1)
        vsConn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      bool bAdmin = false;
      int nErrorCode = 1101;

      if (vsConn != null)
      {
        // The procedure name has no database prefix and resolves in the connection's current
        // database.
        SqlCommand command = vsConn.CreateSqlStoredProc("spcheckrepositoryadmin");
        SqlParameter pUserID = new SqlParameter(vsConn.GetDbResource("UserIDParam"), SqlDbType.Int);
        pUserID.Value = userid;
        command.Parameters.Add(pUserID);
        AddParam(command, "@repid", repid);
        SqlDataReader reader = null;
        try
        {
          reader = command.ExecuteReader();
        }
        catch (System.Exception e)
        {
          vsConn.LogException(e);
          vsConn.CloseConn();
          nErrorCode = 1104;
          throw new VaultDbException(nErrorCode);
        }
        if (reader != null)
        {
          reader.Read();
          int nRightCount = reader.GetInt32(0);
          if (nRightCount > 0)
            bAdmin = true;
          reader.Close();
        }
        // User ID 1 counts as a repository admin even when the query finds no rights.
        if (!bAdmin && userid == 1)      // Admin is always an admin
          bAdmin = true;
      }
      if (vsConn != null && vsConn.GetLogLevel() == 1)
        vsConn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");

      return bAdmin;
    }

    /// <summary>
    /// Creates an integration record of type nTypeID on repository nRepID and returns its new ID in
    /// nIntegID when the procedure's return value is 0. A nonzero return or an exception gives 1103
    /// with nIntegID left at -1; a null connection gives 1101.
    /// </summary>
    public static int AddIntegration(VaultSqlConn conn, int nTypeID, int nRepID, string strConnectString,
                                     bool bActive, bool bReadOnly, out int nIntegID)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int nRetVal = 1101;
      nIntegID = -1;

      if (conn != null)
      {
        SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("AddIntegration"));

        SqlParameter pTypeID = new SqlParameter(conn.GetDbResource("TypeIDParam"), SqlDbType.Int);
        pTypeID.Value = nTypeID;
        command.Parameters.Add(pTypeID);

        SqlParameter pRepID = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
        pRepID.Value = nRepID;
        command.Parameters.Add(pRepID);

        SqlParameter pConnStr = new SqlParameter(conn.GetDbResource("ConnStrParam"), SqlDbType.NText);
        pConnStr.Value = strConnectString;
        command.Parameters.Add(pConnStr);

        SqlParameter pActive = new SqlParameter(conn.GetDbResource("ActiveParam"), SqlDbType.Bit);
        pActive.Value = bActive;
        command.Parameters.Add(pActive);

        SqlParameter pReadOnly = new SqlParameter(conn.GetDbResource("ReadOnlyParam"), SqlDbType.Bit);
        pReadOnly.Value = bReadOnly;
        command.Parameters.Add(pReadOnly);

        // The new ID comes back through this output parameter and is read only on success.
        SqlParameter pIntegID = new SqlParameter(conn.GetDbResource("IntegIDParam"), SqlDbType.Int);
        pIntegID.Direction = ParameterDirection.Output;
        command.Parameters.Add(pIntegID);

        SqlParameter returnParam = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
        returnParam.Direction = ParameterDirection.ReturnValue;
        command.Parameters.Add(returnParam);

        try
        {
          command.ExecuteNonQuery();
          if ((int)returnParam.Value == 0)
          {
            // A NULL output value would make this cast throw, and that exception is reported as
            // 1103 with nIntegID still -1.
            nIntegID = (int)pIntegID.Value;
            nRetVal = 0;
          }
          else
          {
            nRetVal = 1103;
          }
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          nRetVal = 1103;
        }
        finally
        {
          if (conn != null && conn.GetLogLevel() == 1)
            conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
        }
      }

      return nRetVal;
    }

    /// <summary>
    /// Updates the connect string and flags of integration nIntegID. bSuccess is taken from the
    /// procedure's output bit only when its return value is 0 and stays false otherwise; a nonzero
    /// return or an exception gives 1103 and a null connection gives 1101.
    /// </summary>
    public static int EditIntegration(VaultSqlConn conn, int nIntegID, string strConnectString,
                                      bool bActive, bool bReadOnly, out bool bSuccess)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int nRetVal = 1101;
      bSuccess = false;

      if (conn != null)
      {
        SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("EditIntegration"));

        SqlParameter pIntegID = new SqlParameter(conn.GetDbResource("IntegIDParam"), SqlDbType.Int);
        pIntegID.Value = nIntegID;
        command.Parameters.Add(pIntegID);

        SqlParameter pConnStr = new SqlParameter(conn.GetDbResource("ConnStrParam"), SqlDbType.NText);
        pConnStr.Value = strConnectString;
        command.Parameters.Add(pConnStr);

        SqlParameter pActive = new SqlParameter(conn.GetDbResource("ActiveParam"), SqlDbType.Bit);
        pActive.Value = bActive;
        command.Parameters.Add(pActive);

        SqlParameter pReadOnly = new SqlParameter(conn.GetDbResource("ReadOnlyParam"), SqlDbType.Bit);
        pReadOnly.Value = bReadOnly;
        command.Parameters.Add(pReadOnly);

        SqlParameter pSuccess = new SqlParameter(conn.GetDbResource("SuccessParam"), SqlDbType.Bit);
        pSuccess.Direction = ParameterDirection.Output;
        command.Parameters.Add(pSuccess);

        SqlParameter returnParam = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
        returnParam.Direction = ParameterDirection.ReturnValue;
        command.Parameters.Add(returnParam);

        try
        {
          command.ExecuteNonQuery();
          if ((int)returnParam.Value == 0)
          {
            // A NULL output bit makes the cast to bool throw, which the catch reports as 1103.
            bSuccess = (bool)pSuccess.Value;
            nRetVal = 0;
          }
          else
          {
            nRetVal = 1103;
          }
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          nRetVal = 1103;
        }
        finally
        {
          if (conn != null && conn.GetLogLevel() == 1)
            conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
        }
      }

      return nRetVal;
    }

    /// <summary>
    /// Deletes integration nIntegID with the same output-bit and return-value handling as
    /// EditIntegration: bSuccess is set only on a zero return, failures give 1103 and a null
    /// connection gives 1101.
    /// </summary>
    public static int DeleteIntegration(VaultSqlConn conn, int nIntegID, out bool bSuccess)
    {
      if (conn != null && conn.GetLogLevel() == 1)
        conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      int nRetVal = 1101;
      bSuccess = false;

      if (conn != null)
      {
        SqlCommand command = conn.CreateSqlStoredProc(conn.GetDbResource("DeleteIntegration"));

        SqlParameter pIntegID = new SqlParameter(conn.GetDbResource("IntegIDParam"), SqlDbType.Int);
        pIntegID.Value = nIntegID;
        command.Parameters.Add(pIntegID);

        SqlParameter pSuccess = new SqlParameter(conn.GetDbResource("SuccessParam"), SqlDbType.Bit);
        pSuccess.Direction = ParameterDirection.Output;
        command.Parameters.Add(pSuccess);

        SqlParameter returnParam = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
        returnParam.Direction = ParameterDirection.ReturnValue;
        command.Parameters.Add(returnParam);

        try
        {
          command.ExecuteNonQuery();
          if ((int)returnParam.Value == 0)
          {
            bSuccess = (bool)pSuccess.Value;
            nRetVal = 0;
          }
          else
          {
            nRetVal = 1103;
          }
        }
        catch (System.Exception e)
        {
          conn.LogException(e);
          nRetVal = 1103;
        }
        finally
        {
          if (conn != null && conn.GetLogLevel() == 1)
            conn.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " finished.");
        }
      }

      return nRetVal;
    }

    /// <summary>
    /// Reads the index status row for repository nRepID into a new RepositoryIndexInfo, opening its
    /// own transaction when the connection has none and committing it on success or rolling it back
    /// on failure. Failures are logged at Error level with the repository ID and message, and
    /// return 1104; rii may then already hold a partly filled object if the failure came while
    /// reading columns.
    /// </summary>
    public static int GetRepositoryIndexInfo(VaultSqlConn connIdx, int nRepID, out VaultLib.RepositoryIndexInfo rii)
    {
      if (connIdx != null && connIdx.GetLogLevel() == 1)
        connIdx.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      // Check for NULL connection
      int nRetVal = 1101;
      // rii is set to null first so it has a value when no connection is given.
      rii = null;

      if (connIdx != null)
      {
        bool bLocalTrans = false;

        // A transaction is opened only when none is active, and only that local transaction is
        // committed or rolled back here.
        if (connIdx.Transaction == null)
        {
          connIdx.BeginTransaction();
          bLocalTrans = true;
        }

        // The procedure runs on the same connection as the transaction opened above.
        SqlCommand command = connIdx.CreateSqlStoredProc(connIdx.GetDbResource("GetRepositoryIndexInfo"));
        SqlParameter pRepID = new SqlParameter(connIdx.GetDbResource("RepIDParam"), SqlDbType.Int);
        pRepID.Value = nRepID;
        command.Parameters.Add(pRepID);

        SqlDataReader reader = null;
        try
        {
          // Only the first row is read; a missing row raises in GetInt32 and gives 1104.
          reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
          reader.Read();

          // rii is assigned before its columns are read, so a getter that throws leaves it partly
          // filled.
          rii = new RepositoryIndexInfo();
          rii.RepID = reader.GetInt32(0);
          rii.IndexStatus = (RepositoryIndexInfo.RepositoryIndexStatus)reader.GetInt32(1);
          rii.ErrorStatus = reader.GetInt32(2);
          // Column 3 is an int flag: 0 means false and any other value true.
          rii.DBDataExists = reader.GetInt32(3) == 0 ? false : true;
          rii.LastTxID = reader.GetInt64(4);
          rii.PercentComplete = reader.GetInt32(5);
          // The last update time is stored as raw DateTime ticks with no time-zone conversion,
          // unlike the dates read in ListBackups.
          if (!reader.IsDBNull(6))
            rii.LastUpdateTicks = reader.GetDateTime(6).Ticks;
          if (!reader.IsDBNull(7))
            rii.LastStatusMessage = reader.GetString(7);
          nRetVal = 0;
        }
        catch (Exception ex)
        {

          // This method logs through LogMessage at Error level rather than through LogException.
          connIdx.LogMessage(VaultLogEntryType.Error, string.Format("Failed to retrieve Repository Index Settings for repository {0}. {1}", nRepID, ex.Message));
          nRetVal = 1104;
        }
        finally
        {
          if (reader != null)
          {
            reader.Close();
          }

          // A transaction opened by the caller is left for the caller to finish.
          if (bLocalTrans)
          {
            if (nRetVal == 0)
              connIdx.CommitTransaction();
            else
              connIdx.RollbackTransaction();
          }
        }
      }

      return nRetVal;
    }
    
    /// <summary>
    /// Builds a dictionary from repository ID to a RepositoryIndexInfo holding status, percent
    /// complete, last update time and last message, for the rows matching strIndexStatusFilter. An
    /// execute failure leaves hashIndexInfo null; a later failure keeps the entries read so far.
    /// Both return 1104 after an Error-level log message; a null connection returns 1101.
    /// </summary>
    public static int ListRepositoryIndexInfoByStatus(VaultSqlConn connIdx, string strIndexStatusFilter, out Dictionary<int, RepositoryIndexInfo> hashIndexInfo)
    {
      if (connIdx != null && connIdx.GetLogLevel() == 1)
        connIdx.LogMessage(VaultLogEntryType.Verbose, "DB: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " started.");

      // Check for NULL connection
      int nRetVal = 1101;
      hashIndexInfo = null;

      if (connIdx != null)
      {
        SqlCommand command = connIdx.CreateSqlStoredProc(connIdx.GetDbResource("ListRepositoryIndexInfoByStatus"));
        // The filter is one NVarChar(64) string handed to the procedure as it is.
        SqlParameter pStatusList = new SqlParameter(connIdx.GetDbResource("StatusListParam"), SqlDbType.NVarChar, 64);

        // A null or empty filter is sent as DBNull so the procedure applies no status filter.
        if (!string.IsNullOrEmpty(strIndexStatusFilter))
          pStatusList.Value = strIndexStatusFilter;
        else
          pStatusList.Value = DBNull.Value;
        command.Parameters.Add(pStatusList);

        SqlDataReader reader = null;
        try
        {
          // nRetVal is set to 0 right after execute, so a later failure must explicitly replace it
          // with 1104.
          reader = command.ExecuteReader(CommandBehavior.SingleResult);
          nRetVal = 0;
          // The dictionary is created only after a successful execute.
          hashIndexInfo = new Dictionary<int, RepositoryIndexInfo>();
          while (reader.Read())
          {
            RepositoryIndexInfo rii = new RepositoryIndexInfo();
            rii.RepID = reader.GetInt32(0);
            rii.IndexStatus = (RepositoryIndexInfo.RepositoryIndexStatus)reader.GetInt32(1);
            rii.PercentComplete = reader.GetInt32(2);
            if (!reader.IsDBNull(3))
              rii.LastUpdateTicks = reader.GetDateTime(3).Ticks;
            if (!reader.IsDBNull(4))
              rii.LastStatusMessage = reader.GetString(4);

            // A repeated repository ID throws in Add, which is caught and turns the result into
            // 1104.
            hashIndexInfo.Add(rii.RepID, rii);
          }
        }
        catch (Exception ex)
        {
          connIdx.LogMessage(VaultLogEntryType.Error, string.Format("Failed to get Repository Index Settings. {0}", ex.Message));
          nRetVal = 1104;
        }
        finally
        {
          if (reader != null)
          {
            reader.Close();
          }
        }
      }

      return nRetVal;
    }

    /// <summary>
    /// Returns in strURL column 0 of the first row of GetPluginsByName for strPluginName. No row, a
    /// NULL value or any other error is logged and gives 1104 with strURL null; a null connection
    /// gives 1101 without logging.
    /// </summary>
    public static int GetPluginURLByName(VaultSqlConn connection, string strPluginName, out string strURL)
    {
      int nLogLevel;
      int nStatusCode = 1101;
      // The method name is fetched once up front and reused for both log messages.
      string strMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
      strURL = null;
      if (connection != null)
      {
        nLogLevel = connection.GetLogLevel();
        if (nLogLevel == 1)
          connection.LogMessage(VaultLogEntryType.Verbose, "DB: " + strMethodName + " started.");
        // The plugin name is passed to the procedure as the name parameter.
        SqlCommand command = connection.CreateSqlStoredProc(connection.GetDbResource("GetPluginsByName"));
        // The parameter size comes from VaultStrings.MAX_PLUGIN_NAME_SIZE rather than a literal.
        SqlParameter nameParam = new SqlParameter(connection.GetDbResource("NameParam"), SqlDbType.NVarChar, VaultStrings.MAX_PLUGIN_NAME_SIZE);
        nameParam.Value = strPluginName;
        command.Parameters.Add(nameParam);
        try
        {
          SqlDataReader reader = command.ExecuteReader();
          // The result of Read is not checked; with no row, GetString throws and the method
          // returns 1104.
          reader.Read();
          strURL = reader.GetString(0);
          reader.Close();
          nStatusCode = 0;
        }
        catch (System.Exception e)
        {
          connection.LogException(e);
          strURL = null;
          nStatusCode = 1104;
        }
        finally
        {
          if (nLogLevel == 1)
            connection.LogMessage(VaultLogEntryType.Verbose, "DB: " + strMethodName + " finished.");
        }
      }
      return nStatusCode;
    }

    /// <summary>
    /// Looks up one plugin entry by name and URL hash in the table chosen by dbo. It returns 0 with
    /// vpdi set when a row is found, 1 when no row matches, 1104 on an exception, 1208 for an empty
    /// name or a null hash and 1101 without a connection. The entry keeps the caller's hash buffer
    /// instead of reading column 0.
    /// </summary>
    public static int GetPluginInfoByNameAndHash(VaultSqlConn conn, VaultPluginDatabaseInfo.DatabaseOrigins dbo, string strPluginName,
                                                 byte[] bufPluginURLHash, out VaultPluginDatabaseInfo vpdi)
    {
      vpdi = null;
      int nRetVal = 1101;

      // Check for NULL connection
      if (conn != null)
      {
        string strMethodName = null;

        int nLogLevel = conn.GetLogLevel();
        if (nLogLevel == 1)
        {
          strMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
          conn.LogMessage(VaultLogEntryType.Verbose, string.Format("DB: {0} started.", strMethodName));
        }

        // Input is checked only after the connection, so a null connection gives 1101 whatever the
        // other arguments are.
        if (!string.IsNullOrEmpty(strPluginName) && bufPluginURLHash != null)
        {
          // 1 remains the result when the query succeeds but returns no row.
          nRetVal = 1;
          string strSpName = dbo == VaultPluginDatabaseInfo.DatabaseOrigins.DatabaseMasterTable ? conn.GetDbResource("GetPluginByNameAndHash") :
                                         string.Format("[sgdragnet].{0}", conn.GetDbResource("GetPluginByNameAndHash"));
          SqlCommand command = conn.CreateSqlStoredProc(strSpName);
          SqlParameter nameParam = new SqlParameter(conn.GetDbResource("NameParam"), SqlDbType.NVarChar, 64);
          nameParam.Value = strPluginName;
          command.Parameters.Add(nameParam);
          SqlParameter urlHashParam = new SqlParameter(conn.GetDbResource("URLHashParam"), SqlDbType.Binary, 16);
          urlHashParam.Value = bufPluginURLHash;
          command.Parameters.Add(urlHashParam);

          SqlDataReader reader = null;

          try
          {
            // SingleRow tells the provider only the first row is wanted, matching the single Read
            // below.
            reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
            if (reader.Read())
            {
              // The entry is marked with the database that was queried.
              vpdi = new VaultPluginDatabaseInfo(dbo,
                                                  bufPluginURLHash, reader.GetString(1), reader.GetString(2), (ulong)(reader.GetInt64(3)), reader.GetBoolean(4));
              nRetVal = 0;
            }
          }
          catch (System.Exception e)
          {
            conn.LogException(e);
            nRetVal = 1104;
          }
          finally
          {
            if (reader != null && !reader.IsClosed)
            {
              reader.Close();
            }
          }
        }
        else
        {
          nRetVal = 1208;
        }
      }

      return nRetVal;
    }
  }
}
