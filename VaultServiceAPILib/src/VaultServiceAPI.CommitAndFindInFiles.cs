/*
 * Prepares and commits check-in requests, authenticates clients with a notification service, reads
 * notification and work-item settings, saves merge markers, and runs Find in Files searches over a
 * repository's current tree. Check-in preparation resolves a repository path, records the new
 * file's CRC and length, writes VCDiff deltas to temporary files and deletes the two input files.
 * CommitRequests then wraps the prepared requests in one BeginTx/EndTx commit. The two public
 * FindInFiles overloads check access, load the tree and the user's permissions, and collect
 * object-version IDs with a map from each ID to its file name and folder paths. The private
 * FindinFiles checks index status and queries the index database inside one transaction. Most
 * database helpers open their own connection and close it before returning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Data;
using System.Text.RegularExpressions;
using System.Diagnostics;

using VCDiff;

using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;
using VaultPluginLib;
using static VaultServiceAPILib.VSSOperations;


using System.IO;

namespace VaultServiceAPILib
{
    public partial class VaultServiceAPI
    {
        #region CheckIn

        /// <summary>
        /// Resolves a VSS pin request to a Vault object version. It finds the pinned item, lists
        /// its versions, and sets PinToObjVerID to the first version whose entry in
        /// hashTableForPins equals request.VSSVersion. It returns false only when the item was
        /// found but no version matched. A null repository or a failed path lookup both return
        /// true, leaving the request untouched.
        /// </summary>
        static bool CorrectPinRequest(int nUserID, VaultRepository repCurrent, VaultRequestVSSPin request)
        {
            if (repCurrent != null)
            {
                VaultFSObjects foChildEntries = null;
                int nNewBad = 0;
                // GetObjectsByPath returns the chain of objects along the path, so the item itself
                // is the last entry.
                int nRet = repCurrent.GetObjectsByPath(request.ItemPath, out foChildEntries, out nNewBad);
                if (nRet == VaultError.Success)
                {
                    VaultFSObject fo = foChildEntries[foChildEntries.Count - 1];
                    VaultObjectVersionInfoColl objVersionInfos = new VaultObjectVersionInfoColl();
                    GetObjectVersionList(nUserID, fo.ID, 1, false, VaultFileType.UNKNOWN, ref objVersionInfos);

                    foreach (VaultObjectVersionInfo ovi in objVersionInfos)
                    {
                        // hashTableForPins is keyed by object-version ID and holds the VSS version
                        // number recorded for it; the value is unboxed to int for the comparison.
                        if ((int)hashTableForPins[ovi.ObjVerID] == request.VSSVersion)
                        {
                            request.PinToObjVerID = ovi.ObjVerID;
                            break;
                        }
                    }

                    // Zero means the loop found no version with the requested VSS version, so the
                    // pin cannot be honoured and is logged.
                    if (request.PinToObjVerID == 0)
                    {
                        VaultServiceAPISystem.LogMessage(VaultLogEntryType.VAULT_LOG_ERROR,
                            "Pin could not be verified: " + request.ItemPath + " being pinned to VSS version " + request.VSSVersion);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a check-in request for one repository file from two disk copies: the baseline and
        /// the new version. It returns null when either disk path is null, but only after the
        /// repository lookup has run. A failed lookup throws VaultSoapException instead. Both input
        /// files are deleted on success, and the caller becomes responsible for the two temporary
        /// delta files named in the request.
        /// </summary>
        public static VaultRequestCheckIn CreateRequestCheckIn(int repid, string repositoryPath, string diskFileBaseLine, string diskFileNewVersion)
        {
            VaultRequestCheckIn vrci = new VaultRequestCheckIn();
            vrci.ItemPath = repositoryPath;
            // The repository is reloaded so the path lookup sees current object IDs and versions.
            VaultRepository repCurrent = ReloadRepository(repid);

            VaultFSObjects childEntries = null;
            int nNewBad = 0;
            int ret = repCurrent.GetObjectsByPath(repositoryPath, out childEntries, out nNewBad);
            if (ret != VaultError.Success)
            {
                throw new VaultSoapException(ret);
            }

            Debug.Assert(VaultFSObject.Check(childEntries));

            // The last object in the path chain is the file being checked in, and its current
            // version becomes the base version of the request.
            vrci.ObjVerID = childEntries[childEntries.Count - 1].ObjVerID;
            vrci.ID = childEntries[childEntries.Count - 1].ID;

            if (repositoryPath != null && diskFileBaseLine != null && diskFileNewVersion != null)
            {
                FileCRC32 fileCRC = new FileCRC32();
                // CRC and length describe the full new version, not the delta, so the server can
                // check the file it rebuilds from the delta.
                vrci.FileCRC = fileCRC.GetCRC(diskFileNewVersion);

                // get file length
                FileInfo fi = new FileInfo(diskFileNewVersion);
                vrci.FileLength = fi.Length;

                DateTime dt = DateTime.Now;
                vrci.TimeStamp = VaultDateTime.Now;

                // This first delta encodes the new version against the baseline; it is the file
                // marked as uploaded.
                string tempCompressedFile = CreateDelta(diskFileBaseLine, diskFileNewVersion, true);

                FileInfo fiDelta = new FileInfo(tempCompressedFile);
                vrci.FileDeltaLength = fiDelta.Length;

                // A null baseline makes CreateDelta encode the whole new file against an empty
                // source, giving a self-contained delta stored as NewFullDeltaFileName.
                string tempFullDeltaFile = CreateDelta(null, diskFileNewVersion, true);

                // Both deltas are fully written before this point, so the source files are no
                // longer needed; callers must not expect them to exist afterwards.
                File.Delete(diskFileBaseLine);
                File.Delete(diskFileNewVersion);

                vrci.FileUploaded = true;
                vrci.UploadedFilename = tempCompressedFile;
                vrci.NewFullDeltaFileName = tempFullDeltaFile;

            }
            else
            {
                return null;
            }

            return vrci;
        }

        /// <summary>
        /// Writes a VCDiff delta that turns the baseline file into the target file, stores it in a
        /// fresh temp file and returns that file's name. The caller owns the temp file and must
        /// delete it. With a null baseline the delta holds the whole target; compressIt only
        /// matters in that case, where false turns on the fast encoder path.
        /// </summary>
        static string CreateDelta(string baselineFilePath, string uncompressedFilePath, bool compressIt)
        {
            VCDiff.VCDiff differ = new VCDiff.VCDiff();


            FileStream sourceStream = null;

            differ.TurnOffRunningCRC(); // helps with decompress speed.

            if (baselineFilePath == null)
            {
                // SetSource with no stream gives an empty source, so every byte of the target goes
                // into the delta.
                differ.SetSource();
                if (!compressIt)
                    differ.FastEncoderHack = true;
            }
            else
            {
                sourceStream = new FileStream(baselineFilePath,  // source 
                        FileMode.OpenOrCreate,			// Open Flags: Open existing / Create New
                        FileAccess.Read				// File Access Readonly
                    );
                differ.SetSource(sourceStream);
            }

            // The temp name is taken before any stream opens, and the delta is written into that
            // file.
            string tempFile = VaultServiceAPISystem.GetTempFileName(null);

            // The target and delta streams are disposed when this block ends. That flushes the
            // delta before its name is returned, while the source stream is closed separately
            // after the block.
            using (FileStream targetStream = new FileStream(uncompressedFilePath,
                    FileMode.OpenOrCreate,			// Open Flags: Open existing / Create New
                    FileAccess.Read				// File Access Readonly
                ))
            using (FileStream deltaStream = new FileStream(tempFile, FileMode.OpenOrCreate,
                    FileAccess.ReadWrite))
            {
                differ.SetTarget(targetStream);
                differ.SetDelta(deltaStream);

                // Create reads source and target and writes the encoded delta into deltaStream.
                differ.Create();
            }

            // close the source
            if (sourceStream != null)
                sourceStream.Close();

            return tempFile;
        }

        /// <summary>
        /// Commits a batch of prepared requests as a single Vault transaction and returns
        /// VaultError.Success or throws. An empty list returns Success without opening a
        /// transaction. Progress messages are sent only for batches of more than one request, so
        /// single commits stay silent.
        /// </summary>
        public static int CommitRequests(int nUserID, int nRepID, ArrayList alRequests, VSSImportProgressMessage message, string comment)
        {
            // The array conversion needs every element of alRequests to be a VaultRequestItem, or
            // it throws.
            VaultRequestItem[] arry = (VaultRequestItem[])alRequests.ToArray(typeof(VaultRequestItem));

            if (alRequests.Count == 0)
            {
                return VaultError.Success;
            }

            if (message != null && alRequests.Count > 1)
                message(String.Concat("Committing ", alRequests.Count, " requests to the Vault database.  This may take a while."));

            string strVaultTxItemKey = null;
            VaultIntTx vaultTx = null;

            try
            {
                // BeginTx gets the array by ref and fills each item's Response, which the catch
                // block below reads to report per-item failures.
                int ret = BeginTx(nUserID, nRepID, VaultDateTime.Now, comment, ref arry,
                                    out strVaultTxItemKey, out vaultTx);

                if (ret == VaultError.Success)
                {
                    VaultDateTime dt = VaultDateTime.Now;
                    long nTxID = 0;
                    VaultResponseItem[] responses = null;
                    VaultRepository repoDummy = null;
                    // EndTx with COMMIT finishes the transaction opened by BeginTx; the time,
                    // transaction ID, responses and repository it returns are not used here.
                    ret = EndTx(nUserID, strVaultTxItemKey, VaultTransaction.COMMIT, vaultTx, out dt, out nTxID, out responses, out repoDummy);
                }

                // A failure from either BeginTx or EndTx is thrown, so the catch below also
                // handles this exception.
                if (ret != VaultError.Success)
                {
                    throw new VaultSoapException(ret);
                }

                return ret;
            }
            catch (Exception)
            {
                // The first request whose own response failed wins. Its path, and for a share its
                // destination, are logged, and its status replaces the overall error code in the
                // thrown exception.
                foreach (VaultRequestItem vri in arry)
                {
                    if (vri.Response != null && vri.Response.Status != VaultError.Success)
                    {
                        VaultServiceAPISystem.LogMessage(VaultLogEntryType.VAULT_LOG_ERROR, "Commit failed for: " + vri.ItemPath);
                        if (vri is VaultRequestShare)
                        {
                            VaultServiceAPISystem.LogMessage(VaultLogEntryType.VAULT_LOG_ERROR, "Committing share to: " + ((VaultRequestShare)vri).DestFolderPath);

                        }
                        throw new VaultSoapException(vri.Response.Status);
                    }
                }

                // The bare throw keeps the original exception and stack trace when no request
                // carries a failed response.
                throw; // if the request itself is still null, just throw the exception.
            }
            finally
            {
                // Runs on success and failure alike, so the caller always gets the closing message
                // that pairs with the opening one.
                if (message != null && alRequests.Count > 1)
                    message("Finished committing requests.");
            }
        }

        #endregion

        #region Security
        /// <summary>
        /// Static, so one count is shared by every caller in the process; _objInvalidCountLock is
        /// the object to lock on when reading or changing it.
        /// </summary>
        static short _nSecurityTokenInvalidTokenCount = 0;

        static Object _objInvalidCountLock = new Object();

        #endregion

        #region Notifications

        /// <summary>
        /// Reads the repository's integration strings through the default connection. When no
        /// connection opens, the open-connection error code is returned and the list stays null.
        /// The connection is closed in finally whether or not the query throws.
        /// </summary>
        public static int GetIntegrations(int nRepID, bool bGetActiveOnly, out List<string> listIntegrationStrings)
        {
            int ret = VaultError.GENERAL_DB_ERROR;
            listIntegrationStrings = null;
            VaultSqlConn conn = null;
            ret = VaultServiceAPISystem.GetOpenSqlConn(out conn);
            if (conn != null)
            {
                try
                {
                    ret = VaultServiceSQL.VaultSqlSystem.GetIntegrations(conn, nRepID, bGetActiveOnly, out listIntegrationStrings);
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    conn.CloseConn();
                }
            }
            return ret;

        }


        /// <summary>
        /// Looks up a plugin's URL by name. A failed connection throws VaultDbException instead of
        /// returning the code. When the lookup throws VaultDbException, the connection is closed
        /// before the exception is rethrown.
        /// </summary>
        public static int GetPluginURLByName(string strPluginName, out string strURL)
        {
            int ret = VaultError.Failure;
            VaultSqlConn conn = null;
            ret = VaultServiceAPISystem.GetOpenSqlConn(out conn);

            if (ret == VaultError.Success)
            {
                try
                {
                    ret = VaultAdminSQL.GetPluginURLByName(conn, strPluginName, out strURL);
                }
                catch (VaultDbException ex)
                {
                    conn.CloseConn();
                    throw ex;
                }
                conn.CloseConn();
            }
            else
            {
                throw new VaultDbException(ret);
            }
            return ret;
        }

        /// <summary>
        /// One notification-service proxy is shared across calls; _lockNotifyService keeps
        /// concurrent first callers from each creating one.
        /// </summary>
        static VaultNotifyService.VaultNotifyService _notifyService = null;
        static object _lockNotifyService = new object();
        /// <summary>
        /// Gets an authentication ticket from the notification service for a client session. The
        /// out values start as -1 and null, and ret starts as Failure. They keep those values if no
        /// plugin URL is registered or the call throws, because exceptions are caught and dropped.
        /// </summary>
        public static int AuthenticateWithNotificationServer(int nUserID, string strVaultServiceSessionID, string strClientUserHostAddress, out int nAppNotifyEnabled, out string strNotifyServerURL, out string strAuthTicket)
        {
            int ret = VaultError.Failure;

            nAppNotifyEnabled = -1;
            strNotifyServerURL = strAuthTicket = null;

            List<string> listURLs = null;
            // Only active plugins of the notify service type are listed; the first URL returned is
            // the one used.
            if (VaultServiceAPISystem.GetPluginURLs(null, "VaultNotifyService.VaultNotifyService", true, out listURLs) == VaultError.Success)
            {
                // Exactly one URL is logged as information; zero or several are logged as errors,
                // and with several the first one is still used.
                VaultServiceAPISystem.LogMessage(listURLs.Count == 1 ? VaultLogEntryType.VAULT_LOG_INFORMATION : VaultLogEntryType.VAULT_LOG_ERROR,
                    "VaultServiceAPI.AuthenticateWithNotificationServer returned {0} URLs.{1}", listURLs.Count, listURLs.Count > 0 ? "Using " + listURLs[0] : string.Empty);

                if (listURLs.Count > 0)
                {
                    lock (_lockNotifyService)
                    {
                        // The URL is set only when the proxy is created, so later calls keep the
                        // first URL for the life of the process.
                        if (_notifyService == null)
                        {
                            _notifyService = new VaultServiceAPILib.VaultNotifyService.VaultNotifyService();
                            _notifyService.Url = listURLs[0];
                        }
                    }
                    try
                    {
                        // The service's own security token goes with the user, session and client
                        // address, so the notify server can check that the request comes from this
                        // Vault service.
                        ret = _notifyService.Authenticate(VaultServiceAPISystem.GetSecurityToken(),
                            strClientUserHostAddress, nUserID, strVaultServiceSessionID,
                            out strAuthTicket, out nAppNotifyEnabled);

                        strNotifyServerURL = _notifyService.Url;
                        if (!string.IsNullOrEmpty(strNotifyServerURL))
                        {
                            // The URL is parsed only to test for loopback. A malformed URL throws
                            // into the empty catch, leaving ret as Authenticate returned it.
                            Uri valUri = new Uri(_notifyService.Url);
                            if (valUri.IsLoopback)
                            {
                                // If we are receiving a localhost or "127.0.0.1" URL, set strNotifyServerURL to null so that the Client can fall back to
                                // Vault default behavior.
                                strNotifyServerURL = null;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                }
            }

            return ret;
        }

        #endregion

        #region Find in Files

        /// <summary>
        /// Runs the indexed search for a prepared list of object-version IDs. It returns Success
        /// with null results when the list is empty. It refuses to query while the index is in a
        /// state other than ready, empty or error. Exceptions are logged and not rethrown, so the
        /// caller gets whatever code was last assigned, with arFiFData possibly still null.
        /// </summary>
        private static int FindinFiles(FindInFilesQuery q, List<long> listObjVerIDs, ref Dictionary<long, List<string>> hashObjVerIDFileNameAndPaths, bool bCleanResultsForWebService, out FindInFilesData[] arFiFData)
        {
            arFiFData = null;

            RepositoryIndexInfo rii = null;
            int ret = VaultAdminServiceAPI.GetRepositoryIndexInfo(q.RepID, out rii);
            // ReadyForQueries, NotIndexedEmpty and IndexError are let through. Any other status
            // stops the search here.
            if (ret == VaultError.Success && rii.IndexStatus != RepositoryIndexInfo.RepositoryIndexStatus.ReadyForQueries && rii.IndexStatus != RepositoryIndexInfo.RepositoryIndexStatus.NotIndexedEmpty && rii.IndexStatus != RepositoryIndexInfo.RepositoryIndexStatus.IndexError)
            {
                // Indexing maps to INDEXING_IN_PROGRESS; every other blocked status is reported as
                // NOT_INDEXED.
                ret = (rii.IndexStatus == RepositoryIndexInfo.RepositoryIndexStatus.Indexing) ? VaultError.INDEXING_IN_PROGRESS : VaultError.NOT_INDEXED;
            }

            if (ret == VaultError.Success && listObjVerIDs != null && listObjVerIDs.Count > 0)
            {
                VaultSqlConn conn = null;

                try
                {
                    // The search uses the index database connection, not the source-control one
                    // used to build the ID list.
                    ret = VaultServiceAPISystem.GetOpenSqlConn(VaultServiceAPISystem.VaultServiceDBConnectType.IDX_DB_TYPE, out conn);

                    if (conn != null)
                    {
                        // The FiFWordChars setting is passed to the SQL search as it stands to
                        // control which characters count as word characters.
                        string strWordBreaking = VaultServiceAPISystem.GetApplicationSettingString("FiFWordChars", false);

                        // Make sure everything we do here is within one transaction.
                        conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                        SortedSet<FindInFilesData> sortedResults = null;
                        // The name-and-path map goes by ref so the SQL layer can read each ID's
                        // file name and folders when building results.
                        ret = VaultSqlSCC.FindInFiles(conn, strWordBreaking, q, listObjVerIDs, ref hashObjVerIDFileNameAndPaths, bCleanResultsForWebService, out sortedResults);

                        if (ret == VaultError.Success)
                        {
                            // The transaction is committed only on success and rolled back
                            // otherwise, so a failed search leaves nothing behind in the index
                            // database.
                            conn.CommitTransaction();

                            if (sortedResults != null)
                            {
                                // The sorted set is copied in its own order, so the array comes
                                // back already sorted by FindInFilesData's comparison.
                                arFiFData = new FindInFilesData[sortedResults.Count];
                                sortedResults.CopyTo(arFiFData);
                            }
                        }
                        else
                        {
                            conn.RollbackTransaction();
                        }
                    }
                }
                catch (Exception ex)
                {
                    VaultServiceAPISystem.LogMessage(VaultLogEntryType.VAULT_LOG_ERROR, ex, "An exception occurred running a Find in Files Query on {0}", q.RepID);
                }
                finally
                {
                    if (conn != null)
                        conn.CloseConn();
                }
            }

            return ret;
        }

        /// <summary>
        /// Turns wildcard file names into anchored, case-insensitive regular expressions. ? matches
        /// one character and * matches any run, while \? and \* stand for a literal ? or *. A null
        /// or empty array, or any entry equal to *.*, returns null, which callers treat as no
        /// filter. For example, *.txt becomes ^.*\.txt$ and a?.cs becomes ^a.\.cs$.
        /// </summary>
        private static List<Regex> ConvertFileNamesToRegEx(string[] arFileNames)
        {
            List<Regex> listFileFilters = null;

            if (arFileNames != null && arFileNames.Length > 0)
            {
                bool bCreateFileFilters = true;

                listFileFilters = new List<Regex>();

                // The NUL character marks escaped wildcards for a moment, and the runs of three
                // newlines and three carriage returns mark real wildcards. This lets both survive
                // the regex escaping below unchanged.
                string strTempChar = ((char)0).ToString();
                string strTempQuestionMark = "\n\n\n";
                string strTempStar = "\r\r\r";

                // These regex metacharacters are escaped so they match literally; the backslash
                // comes first so the backslashes added for later characters are not doubled.
                char[] arCharsToEscape = new char[] { '\\', '[', '^', '$', '.', '|', '?', '*', '+', '(', ')' };

                string strTemp;

                foreach (string strFileName in arFileNames)
                {
                    strTemp = strFileName;

                    // A *.* entry anywhere in the list means every file, so the loop stops and the
                    // filters built so far are dropped below.
                    if (strTemp == "*.*")
                    {
                        bCreateFileFilters = false;
                        break;
                    }

                    // A typed \t (backslash then t) becomes a real tab character before anything
                    // else is changed.
                    strTemp = strTemp.Replace("\\t", "\t");
                    // \? first becomes NUL, then each remaining ? becomes the one-character
                    // marker, then NUL turns back into a plain ?, which the escaping loop later
                    // makes \?.
                    strTemp = strTemp.Replace("\\?", strTempChar);
                    strTemp = strTemp.Replace("?", strTempQuestionMark);
                    strTemp = strTemp.Replace(strTempChar, "?");

                    // The same three-step swap handles \* and *, so an escaped star ends up as the
                    // literal \* in the pattern.
                    strTemp = strTemp.Replace("\\*", strTempChar);
                    strTemp = strTemp.Replace("*", strTempStar);
                    strTemp = strTemp.Replace(strTempChar, "*");

                    foreach (char c in arCharsToEscape)
                    {
                        strTemp = strTemp.Replace(c.ToString(), string.Format(@"\{0}", c));
                    }

                    // Only now are the markers turned into regex wildcards, after escaping, so the
                    // dot and .* they produce are not escaped.
                    strTemp = strTemp.Replace(strTempQuestionMark, ".");
                    strTemp = strTemp.Replace(strTempStar, ".*");

                    // The ^ and $ anchors make the whole file name match, so *.cs does not match a
                    // name like x.cs.bak.
                    listFileFilters.Add(new Regex(string.Format("^{0}$", strTemp), RegexOptions.IgnoreCase));


                }

                if (!bCreateFileFilters)
                {
                    // if we are going to return ALL files, that is the behavior of null as the return value
                    listFileFilters = null;

                }
            }
            return listFileFilters;
        }

        /// <summary>
        /// Searches the files under one repository folder, and under its subfolders when
        /// q.Recursive is set. Only folders the user may read are included, and the include and
        /// exclude filters are applied. A null query, empty search string or empty folder path
        /// returns Success with no results. A missing path or a non-folder path returns a path
        /// error code.
        /// </summary>
        public static int FindInFiles(int nUserID, FindInFilesByFolderQuery q, bool bCleanResultsForWebService, out FindInFilesData[] arFifData)
        {
            arFifData = null;

            if (q == null || string.IsNullOrEmpty(q.SearchString)
                || string.IsNullOrEmpty(q.FolderPath))
            {
                return VaultError.Success;
            }

            VaultRepository srFiles = null;
            VaultUserSecurityRights sr = null;

            VaultSqlConn conn = null;
            int ret = VaultServiceAPISystem.GetOpenSqlConn(VaultServiceAPISystem.VaultServiceDBConnectType.SCC_DB_TYPE, out conn);

            if (conn != null)
            {
                // When access is denied, srFiles stays null, so the search below is skipped and
                // the access error is returned.
                ret = CheckUserRepositoryAccess(conn, q.RepID, nUserID, false);

                if (ret == VaultError.Success)
                {
                    try
                    {
                        VaultServiceAPISystem.GetCurrentTree(conn, q.RepID, ref srFiles);

                        if (srFiles != null)
                        {
                            // Permissions are loaded against the current tree so that
                            // CheckPermissions can test each folder below.
                            sr = new VaultUserSecurityRights(nUserID, true);
                            ret = sr.LoadPermissions(conn, srFiles);

                            // Clearing srFiles on a permission-load failure makes the method
                            // return that failure without searching.
                            if (ret != VaultError.Success)
                            {
                                srFiles = null;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception while loading the tree becomes
                        // FAILED_TO_RETRIEVE_FILE_REPOSITORY_TREE instead of reaching the caller.
                        srFiles = null;
                        ret = VaultError.FAILED_TO_RETRIEVE_FILE_REPOSITORY_TREE;
                    }

                }
                // The source-control connection is closed before the tree walk, because the walk
                // only reads the in-memory tree and FindinFiles opens its own index connection.
                conn.CloseConn();
                conn = null;
            }

            if (srFiles != null)
            {
                // MakeCheckedPath turns the query path into the form the tree lookup expects.
                VaultFindFolderEntry currentEntry = srFiles.GetFFEObjectByPath(VaultServiceSQLSystem.MakeCheckedPath(q.FolderPath));
                if (currentEntry != null && currentEntry.FSObject.Type == VaultFSObject.FSObjectType.FOLDER)
                {
                    List<long> listObjVerIDs = new List<long>();
                    // Each object-version ID maps to a list holding the file name first and then
                    // every folder path, with trailing separator, where that version was found. A
                    // version reached through more than one folder gets several paths and appears
                    // more than once in listObjVerIDs.
                    Dictionary<long, List<string>> hashObjVerIDFileNameAndPaths = new Dictionary<long, List<string>>();

                    Queue<VaultFindFolderEntry> queueFolders = new Queue<VaultFindFolderEntry>();

                    List<string> listNamewObjVerID = null;

                    // A null filter list means no restriction on that side, so four combinations
                    // are handled below: none, include only, exclude only, and both.
                    List<Regex> filterInclude = ConvertFileNamesToRegEx(q.IncludeFiles);
                    List<Regex> filterExclude = ConvertFileNamesToRegEx(q.ExcludeFiles);

                    // ItemData holds each queued folder's full repository path, since folder
                    // objects carry only their own name.
                    currentEntry.ItemData = q.FolderPath;

                    queueFolders.Enqueue(currentEntry);

                    // Breadth-first walk: folders are dequeued in the order they were found, so a
                    // folder's files are collected before those of its subfolders.
                    while (queueFolders.Count > 0)
                    {
                        currentEntry = queueFolders.Dequeue();
                        VaultFolder currentFolder = (VaultFolder)currentEntry.FSObject;
                        string strFolderPath = (string)currentEntry.ItemData;

                        // A folder the user cannot read contributes none of its files.
                        if (CheckPermissions(srFiles, strFolderPath, UserRight.READ, sr))
                        {

                            // A trailing separator is added so the stored folder paths can be
                            // joined directly to a file name.
                            if (strFolderPath[strFolderPath.Length - 1] != VaultConstants.PATH_SEPARATOR)
                            {
                                strFolderPath = strFolderPath + VaultConstants.PATH_SEPARATOR;
                            }

                            string strPath = strFolderPath;

                            if (currentFolder.FolderEntries != null && currentFolder.FolderEntries.Count > 0)
                            {
                                VaultFile vfile;
                                foreach (VaultFSObject foo in currentFolder.FolderEntries.Values)
                                {
                                    if (foo.Type == VaultFSObject.FSObjectType.FILE)
                                    {
                                        vfile = (VaultFile)foo;
                                        // The same add step repeats in each branch: record the ID,
                                        // create the map entry with the file name on first sight,
                                        // then append this folder path.
                                        if (filterInclude == null && filterExclude == null)
                                        {
                                            // No filters at all, add any files with words
                                            listObjVerIDs.Add(vfile.ObjVerID);

                                            if (!hashObjVerIDFileNameAndPaths.TryGetValue(vfile.ObjVerID, out listNamewObjVerID))
                                            {
                                                hashObjVerIDFileNameAndPaths[vfile.ObjVerID] = listNamewObjVerID = new List<string>(2);
                                                listNamewObjVerID.Add(vfile.Name);
                                            }
                                            listNamewObjVerID.Add(strPath);
                                        }
                                        else
                                        {
                                            // With both lists present, a file must match at least
                                            // one include pattern and no exclude pattern.
                                            if (filterInclude != null && filterExclude == null)
                                            {
                                                // Only include the items that match the file name filter(s).
                                                if (filterInclude.Exists(rx => rx.IsMatch(vfile.Name)))
                                                {
                                                    listObjVerIDs.Add(vfile.ObjVerID);

                                                    if (!hashObjVerIDFileNameAndPaths.TryGetValue(vfile.ObjVerID, out listNamewObjVerID))
                                                    {
                                                        hashObjVerIDFileNameAndPaths[vfile.ObjVerID] = listNamewObjVerID = new List<string>(2);
                                                        listNamewObjVerID.Add(vfile.Name);
                                                    }
                                                    listNamewObjVerID.Add(strPath);
                                                }
                                            }
                                            else if (filterInclude == null && filterExclude != null)
                                            {
                                                // Only include the items that anti-match the file name filter(s).
                                                if (!filterExclude.Exists(rx => rx.IsMatch(vfile.Name)))
                                                {
                                                    listObjVerIDs.Add(vfile.ObjVerID);

                                                    if (!hashObjVerIDFileNameAndPaths.TryGetValue(vfile.ObjVerID, out listNamewObjVerID))
                                                    {
                                                        hashObjVerIDFileNameAndPaths[vfile.ObjVerID] = listNamewObjVerID = new List<string>(2);
                                                        listNamewObjVerID.Add(vfile.Name);
                                                    }
                                                    listNamewObjVerID.Add(strPath);
                                                }

                                            }
                                            else
                                            {
                                                // Include *and then Exclude* the items that match the file name filter(s).
                                                if (filterInclude.Exists(rxInclude => rxInclude.IsMatch(vfile.Name))
                                                    && !filterExclude.Exists(rx => rx.IsMatch(vfile.Name)))
                                                {
                                                    listObjVerIDs.Add(vfile.ObjVerID);

                                                    if (!hashObjVerIDFileNameAndPaths.TryGetValue(vfile.ObjVerID, out listNamewObjVerID))
                                                    {
                                                        hashObjVerIDFileNameAndPaths[vfile.ObjVerID] = listNamewObjVerID = new List<string>(2);
                                                        listNamewObjVerID.Add(vfile.Name);
                                                    }
                                                    listNamewObjVerID.Add(strPath);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Only recurse if the query included recursion.
                        if (q.Recursive && currentFolder.FolderEntries != null && currentFolder.FolderEntries.Count > 0)
                        {
                            // Subfolders are queued whether or not the current folder passed the
                            // READ check, so each one gets its own permission check when dequeued.
                            foreach (VaultFSObject foo in currentFolder.FolderEntries.Values)
                            {
                                if (foo.Type == VaultFSObject.FSObjectType.FOLDER)
                                {
                                    // A new find entry is built for each subfolder with its parent
                                    // folder, and ItemData is set to its full path for when it is
                                    // dequeued.
                                    currentEntry = new VaultFindFolderEntry(currentFolder, foo);
                                    // Recursion needs the entire path to the folder.
                                    currentEntry.ItemData = RepositoryPath.Combine(strFolderPath, foo.Name);
                                    queueFolders.Enqueue(currentEntry);
                                }
                            }
                        }
                    }

                    // No matching files is a successful search with null results, and the index
                    // database is never opened.
                    if (listObjVerIDs.Count > 0)
                    {
                        ret = FindinFiles(q, listObjVerIDs, ref hashObjVerIDFileNameAndPaths, bCleanResultsForWebService, out arFifData);
                    }
                    else
                    {
                        ret = VaultError.Success;
                    }
                }
                else
                {
                    // A null entry means the path does not exist; otherwise the path exists but is
                    // a file.
                    ret = currentEntry == null ? VaultError.REPOSITORY_PATH_NOT_FOUND : VaultError.REPOSITORY_PATH_NOT_FOLDER;
                }
            }
            return ret;
        }

        /// <summary>
        /// Searches an explicit list of repository file paths. Empty strings in the list are
        /// skipped. The first path that is missing, is not a file, or sits in a folder the user
        /// cannot read stops the loop and sets the matching error code, and then no search runs. A
        /// null query, empty search string or empty file list returns Success with no results.
        /// </summary>
        public static int FindInFiles(int nUserID, FindInFilesByFileListQuery q, bool bCleanResultsForWebService, out FindInFilesData[] arFifData)
        {
            arFifData = null;

            if (q == null || string.IsNullOrEmpty(q.SearchString)
                || q.Files == null || q.Files.Length == 0)
            {
                return VaultError.Success;
            }

            VaultSqlConn conn = null;
            int ret = VaultServiceAPISystem.GetOpenSqlConn(VaultServiceAPISystem.VaultServiceDBConnectType.SCC_DB_TYPE, out conn);

            if (conn != null)
            {
                try
                {
                    // The connection is closed in the outer finally, whichever way the access
                    // check, tree load or permission load ends.
                    ret = CheckUserRepositoryAccess(conn, q.RepID, nUserID, false);

                    if (ret == VaultError.Success)
                    {
                        VaultRepository srFiles = null;

                        try
                        {
                            VaultServiceAPISystem.GetCurrentTree(conn, q.RepID, ref srFiles);
                        }
                        catch (Exception)
                        {
                            srFiles = null;
                            ret = VaultError.FAILED_TO_RETRIEVE_FILE_REPOSITORY_TREE;
                        }

                        if (srFiles != null)
                        {

                            VaultUserSecurityRights sr = new VaultUserSecurityRights(nUserID, true);
                            ret = sr.LoadPermissions(conn, srFiles);

                            if (ret == VaultError.Success)
                            {
                                List<long> listObjVerIDs = new List<long>(q.Files.Length);
                                Dictionary<long, List<string>> hashObjVerIDFileNameAndPaths = new Dictionary<long, List<string>>(q.Files.Length);

                                List<string> listNamewObjVerID = null;

                                foreach (string strFile in q.Files)
                                {
                                    if (!string.IsNullOrEmpty(strFile))
                                    {
                                        // The path is looked up as given, without the
                                        // MakeCheckedPath step used by the folder search.
                                        VaultFindFolderEntry currentEntry = srFiles.GetFFEObjectByPath(strFile);
                                        if (currentEntry != null)
                                        {
                                            if (currentEntry.FSObject.Type == VaultFSObject.FSObjectType.FILE)
                                            {
                                                // Check folder permissions
                                                string strFolderPath = RepositoryPath.GetFolder(strFile);
                                                // Read rights are checked on the file's parent
                                                // folder, the same level the folder search checks.
                                                if (CheckPermissions(srFiles, strFolderPath, UserRight.READ, sr))
                                                {
                                                    if (strFolderPath[strFolderPath.Length - 1] != VaultConstants.PATH_SEPARATOR)
                                                    {
                                                        strFolderPath = strFolderPath + VaultConstants.PATH_SEPARATOR;
                                                    }

                                                    string strPath = strFolderPath;

                                                    // Each listed file adds one ID; a file listed twice
                                                    // adds its ID twice and its folder path twice to the
                                                    // map entry.
                                                    listObjVerIDs.Add(currentEntry.FSObject.ObjVerID);

                                                    if (!hashObjVerIDFileNameAndPaths.TryGetValue(currentEntry.FSObject.ObjVerID, out listNamewObjVerID))
                                                    {
                                                        hashObjVerIDFileNameAndPaths[currentEntry.FSObject.ObjVerID] = listNamewObjVerID = new List<string>(2);
                                                        listNamewObjVerID.Add(currentEntry.FSObject.Name);
                                                    }
                                                    listNamewObjVerID.Add(strPath);
                                                }
                                                else
                                                {
                                                    // One unreadable file fails the whole request
                                                    // instead of being left out.
                                                    ret = VaultError.REPOSITORY_PATH_ACCESS_DENIED;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                ret = VaultError.REPOSITORY_PATH_NOT_FILE;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            ret = VaultError.REPOSITORY_PATH_NOT_FOUND;
                                            break;
                                        }
                                    }
                                }

                                // A loop ended by break carries its error code here, so
                                // FindinFiles runs only when every listed file passed.
                                if (ret == VaultError.Success)
                                {
                                    if (listObjVerIDs.Count > 0)
                                    {
                                        ret = FindinFiles(q, listObjVerIDs, ref hashObjVerIDFileNameAndPaths, bCleanResultsForWebService, out arFifData);
                                    }
                                    else
                                    {
                                        ret = VaultError.Success;
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (conn != null)
                        conn.CloseConn();
                }
            }

            return ret;
        }

        #endregion

        #region Notifications

        /// <summary>
        /// Builds a user's notification options for a repository from the notify database. Each
        /// extra step runs only if the one before it succeeded: base criteria, then watched paths
        /// when nRepID is positive, then work-item project subscriptions when IsVaultPro is true.
        /// nco is created up front, so the caller gets an object even when a step fails.
        /// </summary>
        public static int GetNotificationCriteriaOptions(int nUserID, int nRepID, out NotificationCriteriaOptions nco)
        {
            nco = new NotificationCriteriaOptions(nUserID, nRepID);
            VaultWatcher[] arrAddedSCCWatchedPaths = null;
            WITProjectNotification[] witPN = null;

            int ret = VaultError.GENERAL_DB_ERROR;
            VaultSqlConn conn = null;
            ret = VaultServiceAPISystem.GetOpenSqlConn(VaultServiceAPISystem.VaultServiceDBConnectType.NOTIFY_DB_TYPE, out conn);

            if (conn != null)
            {
                try
                {
                    // GetNotificationCriteria takes nco by ref and fills in the options stored for
                    // this user and repository.
                    ret = VaultServiceSQL.VaultSqlSystem.GetNotificationCriteria(conn, ref nco);

                    // This will be empty for groups that are not tied to a repository, thus the test for > 0
                    if (ret == VaultError.Success && nRepID > 0)
                    {
                        // ListWatchers receives the repository and user IDs on its own, not this
                        // connection.
                        ret = ListWatchers(nRepID, nUserID, ref arrAddedSCCWatchedPaths);
                        nco.SCCWatchedPathsAdded = arrAddedSCCWatchedPaths;

                    }

                    if (ret == VaultError.Success && VaultLib.Brander.IsVaultPro())
                    {
                        // GetWITProjectSubscriptions opens its own default connection, so a second
                        // connection is open while this notify connection still is.
                        ret = GetWITProjectSubscriptions(nUserID, ref witPN);
                        nco.WITProjects = witPN;
                    }

                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    conn.CloseConn();
                }
            }
            return ret;
        }

        #endregion

        #region WorkItemTracking
        /// <summary>
        /// Loads the user's work-item project notification subscriptions into witpn over the
        /// default connection. When no connection opens, the open-connection error code is returned
        /// and witpn is left unchanged.
        /// </summary>
        public static int GetWITProjectSubscriptions(int nUserID, ref WITProjectNotification[] witpn)
        {
            int ret = VaultError.GENERAL_DB_ERROR;
            VaultSqlConn conn = null;
            ret = VaultServiceAPISystem.GetOpenSqlConn(out conn);

            if (conn != null)
            {
                try
                {
                    ret = VaultServiceSQL.VaultSqlSystem.GetWITProjectNotifications(conn, nUserID, ref witpn);
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    conn.CloseConn();

                }
            }
            return ret;
        }

        #endregion

        #region MergeList
        /// <summary>
        /// Records a merge marker for a source and target item over a version range, and returns
        /// the new marker's ID. The insert runs inside a transaction. Exceptions are logged with
        /// every argument and not rethrown, so the caller sees only the returned code and
        /// nMarkerID, which is -1 unless the insert assigned it.
        /// </summary>
        public static int SaveMergeMarker(int nRepID, long nSrcObjID, string strSrcItemPath, long nTgtObjID, string strTgtItemPath, int nUserID, long nStartVersion, long nEndVersion, out int nMarkerID)
        {
            nMarkerID = -1;
            int ret = VaultError.GENERAL_DB_ERROR;

            VaultSqlConn conn = null;
            ret = VaultServiceAPISystem.GetOpenSqlConn(VaultServiceAPISystem.VaultServiceDBConnectType.SCC_DB_TYPE, out conn);
            if (conn != null)
            {
                try
                {
                    // BeginTransaction and CommitTransaction wrap the single SaveMergeMarker call
                    // on this connection.
                    conn.BeginTransaction();
                    ret = VaultSqlSCC.SaveMergeMarker(conn, nRepID, nSrcObjID, strSrcItemPath, nTgtObjID, strTgtItemPath, nUserID, nStartVersion, nEndVersion, out nMarkerID);
                    conn.CommitTransaction();
                }
                catch (Exception ex)
                {

                    // The log text lists repository, both object IDs and paths, user, and start
                    // and end versions, so a failed save can be traced from the log alone.
                    VaultServiceAPISystem.LogMessage(VaultServiceBase.VaultLogEntryType.VAULT_LOG_ERROR, ex,
                        string.Format("Could not save merge marker: Repository: {0}  Src ({1}): {2} Tgt ({3}): {4} User: {5} Start:{6} End{7}",
                            nRepID, nSrcObjID, strSrcItemPath, nTgtObjID, strTgtItemPath, nUserID, nStartVersion, nEndVersion));
                }
                finally
                {
                    conn.CloseConn();
                }
            }
            return ret;
        }
        #endregion



        #region Test

        /// <summary>
        /// Maps object-version IDs to VSS version numbers. CorrectPinRequest reads it, and it is
        /// static, so it is shared by every caller.
        /// </summary>
        static Hashtable hashTableForPins = new Hashtable();

        /// <summary>
        /// Each array holds one supported service version number, one for each server edition.
        /// </summary>
        static int[] _vaultStdServerSupportedServiceVersions = new int[] { 9 };
        static int[] _vaultProServerSupportedServiceVersions = new int[] { 509 };

        /// <summary>
        /// Orders blame nodes by their FirstLine value; both arguments must be VaultBlameNode
        /// instances or the casts throw InvalidCastException.
        /// </summary>
        public class VaultBlameNodeComparer : IComparer
        {
            int IComparer.Compare(Object x, Object y)
            {
                // Comparer.DefaultInvariant compares the two FirstLine values with
                // culture-invariant rules, so the order is the same whatever the server's culture
                // settings.
                return System.Collections.Comparer.DefaultInvariant.Compare(((VaultBlameNode)x).FirstLine,
                                                                 ((VaultBlameNode)y).FirstLine);
            }
        }
        #endregion
    }
}
