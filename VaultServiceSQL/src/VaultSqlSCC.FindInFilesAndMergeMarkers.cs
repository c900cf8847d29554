/*
 * Static data-access methods that each build a stored-procedure call through a VaultSqlConn, run
 * it, and turn the result into out parameters plus an integer status. Each method returns 1101
 * when the connection is null, holds a provisional failure code while it works, sets 0 on success,
 * and on a caught exception logs it and returns 1104 or its provisional code; start and finish
 * messages are written only when the log level is 1. FindInFiles folds a stream of matching-line
 * rows into one FindInFilesData per object version. The merge-marker readers fold rows into
 * MergeMarker objects that hold lists of version ranges, and SaveMergeMarker reads back the new
 * marker ID.
 */
using System;
using System.Text;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using VaultLib;
using VaultServiceBase;

namespace VaultServiceSQL
{
    /// <summary>
    /// Database-specific stored procedures for Source Control Component (SCC) activity
    /// </summary>
    public partial class VaultSqlSCC : VaultSqlBase
    {
        /// <summary>
        /// Returns 0 when the procedure's return value is zero or negative, 1215 when it is
        /// positive, 1104 on an exception and 1101 without a connection. The procedure name is a
        /// literal here rather than a resource lookup.
        /// </summary>
        public static int IsObjectUnderneathFolder(VaultSqlConn conn, long nRepID, long nFolderObjID, long nObjID)
        {
            string sCurMethodName = null;
            int nRet = 1101;

            if (conn != null)
            {
                nRet = 1;
                if (conn.GetLogLevel() == 1)
                {
                    sCurMethodName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.DebugHIGH, String.Format("DB: {0} started.", sCurMethodName));  // DEBUG INFO
                }

                SqlCommand cmd = conn.CreateSqlStoredProc("spisobjectunderneathfolder");
                SqlParameter prm;

                prm = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                prm.Value = nRepID;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter(conn.GetDbResource("FolderObjIDParam"), SqlDbType.BigInt);
                prm.Value = nFolderObjID;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                prm.Value = nObjID;
                cmd.Parameters.Add(prm);
                // prm is left pointing at this return-value parameter, which is the one read after
                // execution.
                prm = new SqlParameter(conn.GetDbResource("ErrorReturn"), SqlDbType.Int);
                prm.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(prm);

                SqlDataReader dr = null;
                try
                {
                    cmd.ExecuteNonQuery();
                    // Worked example: a procedure return of 1 gives 1215, while a return of 0
                    // gives 0.
                    if ((int)prm.Value <= 0)
                        nRet = 0;
                    else
                        nRet = 1215;
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nRet = 1104;
                }
                finally
                {
                    if (dr != null && dr.IsClosed == false)
                        dr.Close();
                }
            }
            // sCurMethodName is set only inside the non-null connection branch, so conn is never
            // null when this runs.
            if (sCurMethodName != null)
                conn.LogMessage(VaultLogEntryType.DebugHIGH, String.Format("DB: {0} finished.", sCurMethodName));  // DEBUG INFO
            return nRet;
        }

        /// <summary>
        /// Searches the given object versions and returns matches sorted by
        /// FindInFilesDataComparer. The lists inside hashObjVerIDFileNameAndPaths are modified for
        /// every matched version, so the caller's dictionary changes.
        /// </summary>
        public static int FindInFiles(VaultSqlConn conn, string strWordChars, FindInFilesQuery q,
                                      List<long> listObjVerIDs,
                                      ref Dictionary<long, List<string>> hashObjVerIDFileNameAndPaths,
                                      bool bCleanResultsForWebService,
                                      out SortedSet<FindInFilesData> setFIFData)
        {
            // Assigned first, so a null connection returns an empty set; after an exception
            // part-way through reading, the set keeps the entries already added.
            setFIFData = new SortedSet<FindInFilesData>(new FindInFilesDataComparer());

            string sCurMethodName = null;
            int nRet = 1101;

            if (conn != null)
            {
                nRet = 1;
                if (conn.GetLogLevel() == 1)
                {
                    sCurMethodName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.DebugHIGH, String.Format("DB: {0} started.", sCurMethodName));  // DEBUG INFO
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("FindInFiles"));

                // NOTE ***** SPECIAL STORED PROCEDURE - INCREASE THE COMMAND TIMEOUT BY AN ORDER OF MAGNITUDE *****
                cmd.CommandTimeout = Math.Min(int.MaxValue/10, cmd.CommandTimeout)*10;

                SqlParameter prm;

                prm = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                prm.Value = q.RepID;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter("@searchstring", SqlDbType.NVarChar, 800); // 400 * 2
                prm.Value = q.SearchString;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter("@matchcase", SqlDbType.Bit);
                prm.Value = q.MatchCase ? 1 : 0;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter("@matchword", SqlDbType.Bit);
                prm.Value = q.MatchWord ? 1 : 0;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter("@patternmatch", SqlDbType.Int);
                prm.Value = q.PatternMatch;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter("@wordchars", SqlDbType.NVarChar, 32);
                // Both null and empty word characters are sent as database NULL.
                if (!string.IsNullOrEmpty(strWordChars))
                {
                    prm.Value = strWordChars;
                }
                else
                {
                    prm.Value = DBNull.Value;
                }
                cmd.Parameters.Add(prm);

                // The version IDs travel as one XML text, for example IDs 5 and 9 give "<ROOT><o
                // v="5"/> <o v="9"/> </ROOT>", and an empty list gives "<ROOT></ROOT>".
                StringBuilder sb = new StringBuilder(); 
                sb.Append("<ROOT>");

                foreach (long objverid in listObjVerIDs)
                {
                    sb.AppendFormat("<o v=\"{0}\"/> ", objverid);
                }

                sb.Append("</ROOT>");
                prm = new SqlParameter("@xml", SqlDbType.NText);
                prm.Value = sb.ToString();
                cmd.Parameters.Add(prm);

                prm = new SqlParameter("@errval", SqlDbType.Int);
                prm.Direction = ParameterDirection.ReturnValue;
                cmd.Parameters.Add(prm);

                SqlDataReader dr = null;

                try
                {
                    nRet = 1;
                    // The value -1 makes the first row open a new file, unless that row's object
                    // version ID is itself -1.
                    long nPrevObjVerID = -1;
                    long nObjVerID = 0;
                    long nID = 0;
                    long nVersion = 0;
                    uint nLineNumber = 0;
                    uint nPrevLineNumber = 0;
                    // U+FFFF is not allowed in XML text, so results meant for the web service get
                    // the text of its numeric character reference instead.
                    string strEscapeChar = ((char)0xFFFF).ToString();
                    FindInFilesData fifdata = null;

                    List<FindInFilesLineData> listFIFLD = new List<FindInFilesLineData>();

                    // Columns are read as object version ID, ID, version, line number and line
                    // text. Grouping relies on the rows of one object version arriving together;
                    // if the same ID appears again later, a second FindInFilesData is created for
                    // it.
                    dr = cmd.ExecuteReader(CommandBehavior.SingleResult);

                    while (dr.Read())
                    {
                        nObjVerID = dr.GetInt64(0);
                        nID = dr.GetInt64(1);
                        nVersion = dr.GetInt64(2);
                        nLineNumber = (uint)dr.GetInt64(3);

                        if (nObjVerID != nPrevObjVerID) // it's a new file...
                        {
                            // Attaches the lines gathered for the previous file before a new one
                            // is started.
                            if (fifdata != null && listFIFLD.Count > 0)
                            {
                                fifdata.FindInFileLines = listFIFLD.ToArray();
                                listFIFLD.Clear();
                            }

                            fifdata = new FindInFilesData();
                            fifdata.ObjVerID = nObjVerID;
                            fifdata.ID = nID;
                            fifdata.Version = nVersion;

                            List<string> listFilenameAndPaths = null;

                            // The first entry of the list is taken as the file name and removed
                            // from the caller's list, and the rest become folder paths; a version
                            // missing from the dictionary keeps no file name or paths.
                            if (hashObjVerIDFileNameAndPaths.TryGetValue(nObjVerID, out listFilenameAndPaths))
                            {
                                fifdata.FileName = listFilenameAndPaths[0];
                                listFilenameAndPaths.RemoveAt(0); // don't want to give them the file name also - it's redundant - also, messes up IComparable results

                                // The list is sorted only when two or more folder paths remain.
                                if (listFilenameAndPaths.Count > 1)
                                    listFilenameAndPaths.Sort(); // since it's no longer the first element, sort 'em

                                fifdata.FolderPaths = listFilenameAndPaths.ToArray();
                            }
                        
                            // The object is added to the set before its lines are attached; the
                            // array is filled in later on this same object.
                            setFIFData.Add(fifdata);

                            listFIFLD = new List<FindInFilesLineData>();
                            nPrevObjVerID = nObjVerID;
                            // The reset makes line numbering start fresh for each file.
                            nPrevLineNumber = 0; // because we're on a new file now
                        }

                        // A row that repeats the previous line number of the same file is skipped,
                        // so each line appears once.
                        if (nPrevLineNumber != nLineNumber)
                        {
                            nPrevLineNumber = nLineNumber;

                            FindInFilesLineData FIFLD = new FindInFilesLineData();
                            FIFLD.LineNumber = nLineNumber;
                            // A NULL line text becomes an empty string.
                            if (dr.IsDBNull(4) == false)
                            {
                                if (bCleanResultsForWebService == true)
                                    FIFLD.LineData = dr.GetString(4).Replace(strEscapeChar, "&#65535;");
                                else
                                    FIFLD.LineData = dr.GetString(4);
                            }
                            else
                                FIFLD.LineData = string.Empty;

                            listFIFLD.Add(FIFLD);
                        }
                    }

                    // Flushes the last file's lines; with no rows the list is empty, so fifdata,
                    // still null, is never touched.
                    if (listFIFLD.Count > 0)
                        fifdata.FindInFileLines = listFIFLD.ToArray();

                    nRet = 0;
                }
                catch (Exception e)
                {
                    if (conn != null)
                        conn.LogException(e);

                    nRet = 1104;
                }
                finally
                {
                    if (dr != null && dr.IsClosed == false)
                        dr.Close();
                }
            }

            if (sCurMethodName != null)
                conn.LogMessage(VaultLogEntryType.DebugHIGH, String.Format("DB: {0} finished.", sCurMethodName));  // DEBUG INFO

            return nRet;
        }

        /// <summary>
        /// Looks up the version number and object version ID of an object's first version.
        /// </summary>
        public static int GetFirstVersionInfoByObjID(VaultSqlConn conn, long nObjID,
                        out long nGenesisVersion, out long nGenesisObjVerID)
        {
            // These defaults are returned with status 0 when the procedure yields no row.
            nGenesisVersion = 1; // Default, since sometimes there is no actual record in the database
            nGenesisObjVerID = -1; // Default, since sometimes there is no actual record in the database

            int nRet = 1101;

            if (conn != null)
            {
                nRet = 1;
                string sCurMethodName = null;
                if (conn.GetLogLevel() == 1)
                {
                    sCurMethodName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.DebugHIGH, String.Format("DB: {0} started.", sCurMethodName));  // DEBUG INFO
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetFirstVersion"));
                SqlParameter prm;
                prm = new SqlParameter(conn.GetDbResource("ObjIDParam"), SqlDbType.BigInt);
                prm.Value = nObjID;
                cmd.Parameters.Add(prm);

                SqlDataReader dr = null;

                try
                {
                    // SingleRow means only the first row is read; column 0 is ignored and columns
                    // 1 and 2 supply the values.
                    dr = cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
                    nRet = 0;

                    if (nRet == 0 && dr != null && dr.Read())
                    {
                        nGenesisVersion = dr.GetInt64(1);
                        nGenesisObjVerID = dr.GetInt64(2);
                    }
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nRet = 1104;
                }
                finally
                {
                    if (dr != null && dr.IsClosed == false)
                        dr.Close();

                    if (sCurMethodName != null)
                        conn.LogMessage(VaultLogEntryType.DebugHIGH, String.Format("DB: {0} finished.", sCurMethodName));  // DEBUG INFO
                }
            }

            return nRet;
        }

        /// <summary>
        /// Reads a user's most recent merge marker between two objects; when no rows come back, mm
        /// stays null and the status is still 0.
        /// </summary>
        public static int GetUserLastMergeMarker(VaultSqlConn conn, int nRepID,
                                            long nOrigObjID, long nDestObjID, int nUserID,
                                            out MergeMarker mm)
        {
            mm = null;

            int nRet = 1101;

            if (conn != null)
            {
                nRet = 1;
                string sCurMethodName = null;
                if (conn.GetLogLevel() == 1)
                {
                    sCurMethodName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.DebugHIGH, String.Format("DB: {0} started.", sCurMethodName));  // DEBUG INFO
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("GetUserLastMergeMarker"));
                SqlParameter prm;
                prm = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                prm.Value = nRepID;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter(conn.GetDbResource("BaseObjIDParam"), SqlDbType.BigInt);
                prm.Value = nOrigObjID;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter(conn.GetDbResource("TargetObjIDParam"), SqlDbType.BigInt);
                prm.Value = nDestObjID;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                prm.Value = nUserID;
                cmd.Parameters.Add(prm);

                SqlDataReader dr = null;

                try
                {
                    dr = cmd.ExecuteReader(CommandBehavior.SingleResult);
                    nRet = 0;

                    if (nRet == 0 && dr != null && dr.Read())
                    {
                        // The first row supplies the marker header. Every row, including the
                        // first, adds a range from columns 5 and 6, and the marker ID of later
                        // rows is not compared.
                        mm = new MergeMarker(dr.GetInt32(0), nRepID, nOrigObjID, nDestObjID);
                        mm.OrigItemPath = dr.GetString(1);
                        mm.DestItemPath = dr.GetString(2);
                        mm.UserID = dr.GetInt32(3);
                        // The reader's DateTime has Unspecified kind, which ToLocalTime treats as
                        // UTC, so the stored time is read as UTC and converted to local time.
                        mm.DateCreated = new VaultDateTime(dr.GetDateTime(4).ToLocalTime(), VaultDateTime.LocalKind);

                        do
                        {
                            mm.MarkerRanges.Add(new long[] { dr.GetInt64(5), dr.GetInt64(6) });

                        } while (dr.Read());
                    }
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nRet = 1104;
                }
                finally
                {
                    if (dr != null && dr.IsClosed == false)
                        dr.Close();

                    if (sCurMethodName != null)
                        conn.LogMessage(VaultLogEntryType.DebugHIGH, String.Format("DB: {0} finished.", sCurMethodName));  // DEBUG INFO
                }
            }

            return nRet;
        }

        /// <summary>
        /// Lists the merge markers between two objects, passing nMarkerFloor as the start-version
        /// parameter.
        /// </summary>
        public static int ListMergeMarkers(VaultSqlConn conn, int nRepID,
                                            long nOrigObjID, long nDestObjID, long nMarkerFloor,
                                            out List<MergeMarker> listMergeMarkers)
        {
            // Stays null when there is no connection or when execution throws before the reader
            // opens; it becomes an empty list when there are no rows.
            listMergeMarkers = null;

            int nRet = 1101;

            if (conn != null)
            {
                nRet = 1;
                string sCurMethodName = null;
                if (conn.GetLogLevel() == 1)
                {
                    sCurMethodName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.DebugHIGH, String.Format("DB: {0} started.", sCurMethodName));  // DEBUG INFO
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("ListMergeMarkers"));
                SqlParameter prm;
                prm = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                prm.Value = nRepID;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter(conn.GetDbResource("BaseObjIDParam"), SqlDbType.BigInt);
                prm.Value = nOrigObjID;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter(conn.GetDbResource("TargetObjIDParam"), SqlDbType.BigInt);
                prm.Value = nDestObjID;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter(conn.GetDbResource("StartVersionParam"), SqlDbType.BigInt);
                prm.Value = nMarkerFloor;
                cmd.Parameters.Add(prm);

                SqlDataReader dr = null;

                try
                {
                    dr = cmd.ExecuteReader(CommandBehavior.SingleResult);
                    nRet = 0;

                    if (nRet == 0 && dr != null)
                    {
                        listMergeMarkers = new List<MergeMarker>();
                        MergeMarker mm = null;

                        int nMarkerID = 0;
                        while (dr.Read())
                        {
                            nMarkerID = dr.GetInt32(0);
                            // Consecutive rows with the same marker ID share one MergeMarker. For
                            // example, marker IDs 7, 7 and 9 with ranges [1,3], [5,6] and [2,2]
                            // give marker 7 with two ranges and marker 9 with one, so the rows
                            // must be ordered by marker ID.
                            if (mm == null || mm.MarkerID != nMarkerID)
                            {
                                mm = new MergeMarker(nMarkerID, nRepID, nOrigObjID, nDestObjID);
                                mm.OrigItemPath = dr.GetString(1);
                                mm.DestItemPath = dr.GetString(2);
                                mm.UserID = dr.GetInt32(3);
                                // Unlike GetUserLastMergeMarker, these rows carry the user login
                                // in column 4, so the date and ranges sit one column later.
                                mm.UserLogin = dr.GetString(4);
                                mm.DateCreated = new VaultDateTime(dr.GetDateTime(5).ToLocalTime(), VaultDateTime.LocalKind);
                                listMergeMarkers.Add(mm);
                            }
                            mm.MarkerRanges.Add(new long[] { dr.GetInt64(6), dr.GetInt64(7) });
                        }
                    }
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                    nRet = 1104;
                }
                finally
                {
                    if (dr != null && dr.IsClosed == false)
                        dr.Close();

                    if (sCurMethodName != null)
                        conn.LogMessage(VaultLogEntryType.DebugHIGH, String.Format("DB: {0} finished.", sCurMethodName));  // DEBUG INFO
                }
            }

            return nRet;
        }

        /// <summary>
        /// Stores a merge marker covering versions nStartVersion to nEndVersion and returns its new
        /// ID in nMarkerID.
        /// </summary>
        public static int SaveMergeMarker(VaultSqlConn conn, int nRepID,
                            long nSrcObjID, string strSrcItemPath,
                            long nTgtObjID, string strTgtItemPath, int nUserID,
                            long nStartVersion, long nEndVersion,
                            out int nMarkerID)
        {
            nMarkerID = -1;
            int nRet = 1101;

            if (conn != null)
            {
                // The provisional code 1103 is returned both when the procedure reports an error
                // and when an exception is caught, because this method does not switch to 1104.
                nRet = 1103;

                string sCurMethodName = null;
                if (conn.GetLogLevel() == 1)
                {
                    sCurMethodName = MethodInfo.GetCurrentMethod().Name;
                    conn.LogMessage(VaultLogEntryType.DebugHIGH, String.Format("DB: {0} started.", sCurMethodName));  // DEBUG INFO
                }

                SqlCommand cmd = conn.CreateSqlStoredProc(conn.GetDbResource("SaveMergeMarker"));
                // The timeout is raised tenfold, for example 300 seconds to 3000.
                cmd.CommandTimeout *= 10;
                SqlParameter prm;
                prm = new SqlParameter(conn.GetDbResource("RepIDParam"), SqlDbType.Int);
                prm.Value = nRepID;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter(conn.GetDbResource("BaseObjIDParam"), SqlDbType.BigInt);
                prm.Value = nSrcObjID;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter(conn.GetDbResource("SrcFullPathParam"), SqlDbType.NVarChar, 1024);
                prm.Value = strSrcItemPath;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter(conn.GetDbResource("TargetObjIDParam"), SqlDbType.BigInt);
                prm.Value = nTgtObjID;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter(conn.GetDbResource("TgtFullPathParam"), SqlDbType.NVarChar, 1024);
                prm.Value = strTgtItemPath;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter(conn.GetDbResource("UserIDParam"), SqlDbType.Int);
                prm.Value = nUserID;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter(conn.GetDbResource("StartVersionParam"), SqlDbType.BigInt);
                prm.Value = nStartVersion;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter(conn.GetDbResource("EndVersionParam"), SqlDbType.BigInt);
                prm.Value = nEndVersion;
                cmd.Parameters.Add(prm);
                prm = new SqlParameter(conn.GetDbResource("MarkerIDParam"), SqlDbType.Int);
                prm.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(prm);
                // prm ends on this return-value parameter, which is the value tested after
                // execution.
                prm = new SqlParameter(conn.GetDbResource("ErrValReturn"), SqlDbType.Int);
                prm.Direction = ParameterDirection.ReturnValue;                
                cmd.Parameters.Add(prm);

                try
                {
                    cmd.ExecuteNonQuery();
                    if ((int)prm.Value == 0)
                    {
                        // The output parameter is found again by its resource name, because prm
                        // now refers to the return value.
                        nMarkerID = (int)cmd.Parameters[conn.GetDbResource("MarkerIDParam")].Value;
                        nRet = 0;
                    }
                }
                catch (Exception e)
                {
                    conn.LogException(e);
                }

                // The finish message is logged inside the connection branch, on both success and
                // failure.
                if (sCurMethodName != null)
                    conn.LogMessage(VaultLogEntryType.DebugHIGH, String.Format("DB: {0} finished.", sCurMethodName));  // DEBUG INFO
            }
            return nRet;
        }
    }
}
