/*
 * Performs one step of a Find in Files indexing work request. ProcessWorkRequest unpacks the
 * manager, the request and the repository connection, dispatches on the operation to the create,
 * update, delete or suspend handler, then returns the connection, the worker and the request.
 * Create and update handle one folder per call, queue its subfolders on the request and report
 * more work, so a request finishes over many calls. A folder's files are sorted by size, fetched
 * in size-grouped batches into a per-thread temp folder, split into numbered lines and saved
 * through a shared bucket. A delete request, read under a lock on the request, overrides either
 * walk.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using VaultLib;
using VaultPluginLib;
using VaultClientOperationsLib;
using VaultClientNetLib;
using System.Security.Cryptography;
using System.Web.Services.Protocols;

namespace VaultIndexService
{
    /// <summary>
    /// Holds only ThreadState. All working data arrives through ProcessWorkRequest's argument and
    /// is passed down as parameters, and the file helpers are static, so no parse state lives on
    /// the instance between requests.
    /// </summary>
    internal class IndexServiceProcessWorkerThread
    {
        /// <summary>
        /// Within this class only the constructor assigns a state, IDLE; no other member here reads
        /// or changes ThreadState.
        /// </summary>
        public enum ProcessThreadState
        {
            IDLE,
            BUSY,
            INTERRUPT,
            DONE
        }

        #region Private Data

        /// <summary>
        /// Size in characters of the parse buffer. GetAndProcessFolderFileList allocates one array
        /// of this length per folder, and ParseFileContents fills it with at most this many
        /// characters per StreamReader.Read call. A line longer than this spans several reads and
        /// is joined through the overflow builder.
        /// </summary>
        private const int PARSE_BUFFER_LEN = 16384;

        #endregion Private Data

        #region Public Properties

        public ProcessThreadState ThreadState { get; set; }

        #endregion Public Properties

        #region Constructor

        public IndexServiceProcessWorkerThread()
        {
            // A new worker starts IDLE.
            ThreadState = ProcessThreadState.IDLE;
        }

        #endregion Constructor

        #region Private Methods

        /// <summary>
        /// Stores line nLineNumber in pf, built from buf[nStart..nEnd] (both ends inclusive)
        /// preceded by any partial line carried in sbOverflow from earlier buffer reads. Passing
        /// nEnd below nStart, such as -1, adds no characters from buf; callers use this to emit an
        /// empty line or a line that lives wholly in the overflow. Example: overflow "ab" and buf
        /// "cd\n" with nStart 0 and nEnd 1 yield "abcd"; with no overflow the same call yields
        /// "cd".
        /// </summary>
        private static void AddToParsedLineData(char[] buf, int nStart, int nEnd, char chEOL, uint nLineNumber, ref StringBuilder sbOverflow, int nStringBuilderCapacity, ref ParsedFile pf)
        {
            string strData = string.Empty;

            // Fast path with nothing carried over: the slice becomes the line directly, or the
            // line stays an empty string when the range is empty.
            if (sbOverflow == null || sbOverflow.Length == 0)
            {
                if (nEnd >= nStart)
                {
                    strData = new string(buf, nStart, (nEnd - nStart + 1));
                }
            }
            else
            {
                if (nEnd >= nStart)
                {
                    // The buffer's part goes after the carried text, so the joined line keeps file
                    // order.
                    sbOverflow.Append(buf, nStart, (nEnd - nStart + 1));
                }

                strData = sbOverflow.ToString();
                // Clearing the builder and then restoring its starting capacity drops the storage
                // grown by a long joined line. Without this, one very long line would keep a large
                // buffer for the rest of the file, because the same builder serves the whole
                // parse.
                sbOverflow.Clear();
                sbOverflow.Capacity = nStringBuilderCapacity;
            }
            // Empty lines are stored too, so stored numbers stay in step with the file's own line
            // numbers.
            pf.AddParsedLine(nLineNumber, strData);
        }

        /// <summary>
        /// Orders files by FileLength ascending and breaks ties by ID, which gives the
        /// smallest-first order that the batching in GetAndProcessFolderFileList walks. Example:
        /// lengths 10 and 20 compare as -1; two files of length 5 with IDs 3 and 7 fall to the ID
        /// test and also compare as -1. Only a pair with equal length and equal ID compares as 0,
        /// which SortedList treats as a duplicate key.
        /// </summary>
        private class VaultClientFileBundleComparer : IComparer<VaultClientFile>
        {
            public VaultClientFileBundleComparer() { }

            public int Compare(VaultClientFile f1, VaultClientFile f2)
            {
                int nRet = 0;

                if (f1.FileLength != f2.FileLength)
                {
                    long n = f1.FileLength;
                    nRet = n.CompareTo(f2.FileLength);
                }
                else
                {
                    // Equal sizes fall back to ID, so distinct files of the same length still get
                    // distinct keys in the SortedList.
                    nRet = f1.ID.CompareTo(f2.ID);
                }
                return nRet;
            }
        }

        /// <summary>
        /// Fills listFiles with the folder's files that are to be fetched and parsed. It leaves out
        /// files whose Mergable value is 0 and files whose extension is in the manager's
        /// ExcludedFileExtensions. Any exception ends the scan quietly and keeps the files added so
        /// far; the folder's file list is released in the finally whether or not the scan throws.
        /// </summary>
        private static void PrepareFileListForGet(VaultIndexManager vim, PluginRepository rep, PluginFolder folder, ref SortedList<VaultClientFile, VaultClientFile> listFiles)
        {
            VaultClientFileColl coll = null;
            try
            {
                // GetFileList(true) is paired with SetFileListBusy(false) in the finally. Every
                // GetFileList(true) call in this class is followed by that release, whether or not
                // the body throws.
                coll = folder.GetFileList(true);
                if (coll != null && coll.Count > 0)
                {
                    string strExt;

                    foreach (VaultClientFile f in coll)
                    {
                        // Files whose Mergable value is 0 are never fetched or parsed.
                        if (f.Mergable == 0)
                        {
                            continue;
                        }

                        // Path.GetExtension returns the extension with its leading dot, such as
                        // ".dll" for "a.dll", or an empty string when there is none, so excluded
                        // keys are matched in that form. Whether case matters depends on the
                        // dictionary's comparer.
                        strExt = Path.GetExtension(f.Name);
                        if (!string.IsNullOrEmpty(strExt) &&
                            vim.ExcludedFileExtensions.ContainsKey(strExt))
                        {
                            continue;
                        }

                        // The file is both key and value, and the comparer places it by size.
                        // SortedList.Add throws on a key the comparer finds equal to one already
                        // present; that exception lands in the catch below, which stops the scan.
                        listFiles.Add(f, f);
                    }
                }
            }
            catch
            {
                // Ignore exceptions
            }
            finally
            {
                folder.SetFileListBusy(false);
            }
        }

        /// <summary>
        /// Returns the SHA-256 of the file's bytes (32 bytes), read through a stream that lets
        /// other readers share the file, or null if opening or reading fails. ParseFileContents
        /// stores the result as the file's signature, and a null signature makes that method report
        /// the file as not indexed.
        /// </summary>
        private static byte[] ComputeSHA256FromFile(VaultClientFile f, string strFilename, bool bLoggingFileList)
        {
            // Compute the SHA256 Hash of the file as its signature
            byte[] hash = null;
            try
            {
                // The start and end entries go to the pluginindexdebugfile log class only when
                // file-list logging is on; the failure entry always goes to the general log.
                if (bLoggingFileList)
                    SimpleLogger.Log.WriteLine("pluginindexdebugfile", "File Signature computation starting for \"{0}\" [{1}].", f.FullPath, f.ID);
                SHA256 sha = new SHA256Managed();
                using (FileStream fileStream = new FileStream(strFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    hash = sha.ComputeHash(fileStream);
                }
            }
            catch
            {
                // The failure is logged but not rethrown, so hash stays null.
                SimpleLogger.Log.WriteLine(null, "An error occurred calculating the File Signature for \"{0}\".  The data within this file will not be searchable.", f.FullPath);
            }
            finally
            {
                // The completion entry is written on success and on failure alike.
                if (bLoggingFileList)
                    SimpleLogger.Log.WriteLine("pluginindexdebugfile", "File Signature computation - complete [{0}].", f.ID);
            }
            return hash;
        }

        /// <summary>
        /// Parses one fetched file into line records in pfBucket. It returns true only when the
        /// whole file was read as text without aborting and its signature was computed. Files up to
        /// 1572864 bytes are parsed in memory, hashed after parsing and left in the bucket for the
        /// caller to save. Larger files first force the bucket's earlier contents to be saved and
        /// are hashed first; this method then saves them through their own transaction, in parts
        /// while reading and in full at the end, followed by a purge of line hash data. A NUL
        /// anywhere but the last position aborts the parse.
        /// </summary>
        public static bool ParseFileContents(VaultIndexManager vim, bool bLoggingFileList, int nRepID, long nTxID, ObjVerIDToUpdateIndexDeltaItem hashModifiedFiles, VaultClientRepository r, VaultClientFile f, string strFilename, ref char[] buf, ref ParsedFileBucket pfBucket)
        {
            // bAbort marks a parse whose data must be discarded, either for binary content or for
            // a failed save. nFileSize stays -1 while the size is unknown and is set back to -1 on
            // save failures.
            bool bRet = false;
            bool bAbort = false;
            long nFileSize = -1L;
            bool bLargeFile = false;
            // Counts the buffer reads of a large file, so the bucket is checked only on every 48th
            // read.
            ushort usLargeFileCounter = 0;

            FileInfo fi = null;
            Exception ex = null;
            try
            {
                // Either the FileInfo constructor (bad path) or Length (file missing or
                // unreadable) can throw. The exception is kept for the log message, and nFileSize
                // then stays -1.
                fi = new FileInfo(strFilename);
                nFileSize = fi.Length;
            }
            catch (Exception exl)
            {
                ex = exl;
            }

            ParsedFile pf = null;
            if (nFileSize >= 0)
            {
                // Small file: its ParsedFile is taken from the bucket and its signature cleared;
                // the signature is computed only after a clean parse.
                if (nFileSize <= 1572864L)
                {
                    pf = pfBucket.GetParsedFile(r, f, true);
                    pf.FileSignature = null;
                }
                else
                {
                    bLargeFile = true;

                    // Before a large file, whatever the bucket already holds for other files is
                    // saved and the bucket emptied, so the later saves made through this file's
                    // transaction carry only this file's lines. A failed save is logged and the
                    // bucket is emptied anyway, so the other files' parsed data is dropped.
                    if (pfBucket.GetFileCountInBucket() > 0)
                    {// Save the data
                        if (vim.AddUpdateIndexData(nRepID, nTxID, pfBucket) != 0)
                        {
                            SimpleLogger.Log.WriteLine(null, "Processing for the repository \"{0}\" encountered an error during folder \"{1}\" before processing a large file.  Some of the versions of files in the repository may not be searchable.", nRepID, f.Parent != null ? f.Parent.FullPath : RepositoryPath.GetFolder(f.FullPath));
                        }
                        pfBucket.EmptyBucket();
                    }

                    pf = pfBucket.GetParsedFile(r, f, true);
                    // A large file is hashed before parsing. A null hash does not stop parsing or
                    // saving, but the method then returns false.
                    pf.FileSignature = ComputeSHA256FromFile(f, strFilename, bLoggingFileList);
                }
            }
            else
            {
                // fi is null only when the FileInfo constructor threw. The message then adds
                // whether the path exists on disk, or shows [NOT PROVIDED] for a null or empty
                // path. Otherwise the size lookup itself failed.
                if (fi == null)
                    SimpleLogger.Log.WriteLine(null, string.Format("An error occurred parsing the file \"{0}\"{1}.  The data within this file will not be searchable. {2}",
                        f.FullPath, File.Exists(strFilename) ? string.Empty : string.Format(". The file at {0} was not found on disk", !string.IsNullOrEmpty(strFilename) ? strFilename : "[NOT PROVIDED]"), ex != null ? ex.Message : string.Empty));
                else
                    SimpleLogger.Log.WriteLine(null, string.Format("An error occurred parsing the file \"{0}\" while looking up file's size from {1}.  The data within this file will not be searchable. {2}",
                        f.FullPath, strFilename, ex != null ? ex.Message : string.Empty));
            }

            // From here on, bIndex means the file is still to be parsed; it is false when no size
            // was found.
            bool bIndex = pf != null;

            // Only the update path passes hashModifiedFiles; create passes null. An entry for this
            // version whose RefCount is still 0 supplies OtherObjVerID as pf.OldObjVerID, and the
            // line hashes stored for that version are loaded below.
            if (bIndex && hashModifiedFiles != null)
            {
                UpdateIndexDeltaItem updtItem = null;
                if (hashModifiedFiles.TryGetValue(f.ObjVerID, out updtItem) &&
                    updtItem.RefCount == 0)
                {
                    pf.OldObjVerID = updtItem.OtherObjVerID;
                }
            }

            PluginSQLConn sqlConn = null;
            // With an old version set, its line hashes must be loaded before parsing. A nonzero
            // return, an exception or no database connection each cancel the parse of this file.
            if (bIndex && pf.OldObjVerID > 0)
            {// Grab the OLD OBJVERID hashes
                sqlConn = vim.GetSqlIndexConn();
                if (sqlConn != null)
                {
                    try
                    {
                        Dictionary<string, byte[]> hashLinesOld = null;
                        // ListObjVerIDLineHashes returns 0 on success and hands back the
                        // dictionary through its out parameter.
                        if (vim.ListObjVerIDLineHashes(nRepID, pf.OldObjVerID, out hashLinesOld) == 0)
                        {
                            pf.ObjVerIDLineHashes = hashLinesOld;
                        }
                        else
                        {
                            SimpleLogger.Log.WriteLine(null, "In repository \"{0}\", the file \"{1}\" was not processed as the server could not retrieve OLD version information.  The file's data will not be searchable.", nRepID, f.FullPath);
                            bIndex = false;
                        }
                    }
                    catch (Exception exl)
                    {
                        SimpleLogger.Log.WriteLine(null, string.Format("In repository \"{0}\", the file \"{1}\" was not processed as the server could not retrieve OLD version information.  The file's data will not be searchable.", nRepID, f.FullPath), exl);
                        bIndex = false;
                    }
                    finally
                    {
                        // Closing sits in its own try, so a close failure cannot replace the
                        // outcome above. Nulling sqlConn keeps the parsing block's finally from
                        // committing or closing this connection; small files never open another
                        // one.
                        try
                        {
                            sqlConn.CloseConn();
                        }
                        catch
                        {
                        }
                        sqlConn = null;
                    }
                }
                else
                {
                    SimpleLogger.Log.WriteLine(null, "In repository \"{0}\", the file \"{1}\" was not processed as the server could not connect to the database to retrieve OLD version information.  The file's data will not be searchable.", nRepID, f.FullPath);
                    bIndex = false;
                }
            }

            if (bIndex)
            {
                try
                {
                    // sbOverFlow carries the unfinished tail of a line from one buffer read into
                    // the next. Its starting capacity is noted so that AddToParsedLineData can
                    // shrink it back after each joined line.
                    StringBuilder sbOverFlow = new StringBuilder();
                    int nStringBuilderCapacity = sbOverFlow.Capacity;
                    // Line numbers start at 1 and rise once per line break.
                    uint nLineNumber = 1;
                    if (bLargeFile)
                    {
                        // A large file's saves all go through one connection opened with the
                        // manager's longer timeout, inside one transaction that the finally below
                        // commits or rolls back.
                        sqlConn = vim.GetSqlIndexConn(vim.GetBigSqlTimeout());
                        if (sqlConn != null)
                        {
                            sqlConn.BeginTransaction();
                        }
                    }

                    // The true argument lets StreamReader detect the encoding from a byte order
                    // mark, so buf holds decoded characters rather than bytes.
                    using (StreamReader sr = new StreamReader(strFilename, true))
                    {
                        // nFileSize becomes the stream's length in bytes, which the NUL test below
                        // uses as the end position. An empty file skips parsing and leaves pf with
                        // no lines.
                        nFileSize = sr.BaseStream.Length;
                        if (nFileSize > 0)
                        {
                            // The ParsedFile may be one already held by the bucket, so any earlier
                            // line data for it is cleared before parsing.
                            pf.ClearParsedIndexData();

                            long nTotalBytesRead = 0L;
                            char chPrev = '\0';
                            // Each read fills up to PARSE_BUFFER_LEN characters from the start of
                            // buf; nTotalBytesRead adds up the characters returned by each read.
                            int nBytesRead = sr.Read(buf, 0, PARSE_BUFFER_LEN);
                            while (!bAbort && nBytesRead > 0)
                            {
                                // Within each buffer, nLineStart is the index where the current
                                // line's text begins, and nLineEnd is the index of its last
                                // ordinary character, -1 until one is seen.
                                int nLineStart = 0;
                                int nLineEnd = -1;
                                for (int nIndex = 0; nIndex < nBytesRead; nIndex++)
                                {
                                    char chCurrent = buf[nIndex];
                                    // A NUL is allowed only where its position plus one equals
                                    // nFileSize, which is the last character when each character
                                    // takes one byte. Any other NUL marks the file as binary and
                                    // stops the scan. Example: in a 100-byte file, a NUL at index
                                    // 99 of the first buffer gives 99+0+1 = 100 and is accepted,
                                    // while a NUL at index 50 aborts.
                                    if (chCurrent == '\0' && nIndex + nTotalBytesRead + 1 != nFileSize)
                                    {
                                        bAbort = true;
                                        break;
                                    }

                                    // Ordinary characters only move nLineEnd and jump straight to
                                    // the chPrev update, skipping the line-break handling. NUL,
                                    // carriage return and line feed fall through to that handling.
                                    switch (chCurrent)
                                    {
                                        case '\0':
                                            break;

                                        case '\r':
                                            break;

                                        default:
                                            if (chCurrent != '\n')
                                            {
                                                nLineEnd = nIndex;
                                                goto SETCHPREV;
                                            }
                                            break;
                                    }

                                    // A line ends at every \r and at every \n not directly after
                                    // \r, so \r\n, a lone \r and a lone \n each count as one
                                    // break.
                                    if (chCurrent == '\r' || (chCurrent == '\n' && chPrev != '\r'))
                                    {
                                        AddToParsedLineData(buf, nLineStart, (chPrev == '\r' || chPrev == '\n') ? -1 : nLineEnd, chCurrent, nLineNumber, ref sbOverFlow, nStringBuilderCapacity, ref pf);
                                        // A \n right after \r in the same buffer is consumed here
                                        // and recorded as chPrev, so it is not seen as a second
                                        // break. A \n that starts the next buffer is caught by the
                                        // later branch instead.
                                        if (chCurrent == '\r' && nIndex < (nBytesRead - 1) && buf[nIndex + 1] == '\n')
                                        {
                                            ++nIndex;
                                            chCurrent = '\n';
                                        }
                                        nLineStart = nLineEnd = (nIndex + 1);
                                        ++nLineNumber;
                                    }
                                    else if (chCurrent == '\0')
                                    {
                                        // The accepted trailing NUL closes a pending line without
                                        // raising the line number. It stores the buffered text
                                        // before the NUL, or the overflow alone when the line
                                        // began in an earlier read.
                                        if ((nLineEnd >= nLineStart && nLineStart < nIndex) || sbOverFlow.Length > 0)
                                        {
                                            // nLineStart - 1 makes an empty slice, so only the
                                            // overflow is stored when the NUL sits at the start of
                                            // the line.
                                            AddToParsedLineData(buf, nLineStart, nLineStart < nIndex ? nLineEnd : nLineStart - 1, '\n', nLineNumber, ref sbOverFlow, nStringBuilderCapacity, ref pf);
                                        }
                                        nLineStart = nLineEnd = (nIndex + 1);
                                    }
                                    else if (chCurrent == '\r' || chCurrent == '\n')
                                    {// \n after a part \r when \r is last character in the buffer
                                        nLineStart = (nIndex + 1);
                                    }
                                    else
                                    {
                                        nLineStart = nIndex;
                                    }

                                // Every character, including a consumed \n, passes through here,
                                // so chPrev holds the last character handled, also across buffer
                                // reads.
                                SETCHPREV:
                                    chPrev = chCurrent;
                                }

                                // The total is added after the scan, so the NUL test above counts
                                // only characters from earlier reads.
                                nTotalBytesRead += nBytesRead;

                                if (!bAbort)
                                {
                                    // Text after the last break is moved to the overflow before
                                    // the next read overwrites buf. Example: a 16384-character
                                    // read whose last line starts at index 16380 appends 4
                                    // characters, which are joined with the start of the next
                                    // read.
                                    if (nLineStart < nBytesRead)
                                    {
                                        sbOverFlow.Append(buf, nLineStart, nBytesRead - nLineStart);
                                    }

                                    if (bLargeFile)
                                    {// Save part of the parsed data if the bucket is full.
                                        // Only every 48th read checks whether the bucket is full.
                                        // When it is, everything parsed so far is saved through
                                        // the file's transaction and pf's parsed lines are cleared
                                        // before parsing goes on. A failed save aborts the file
                                        // and leaves the while loop, and the finally rolls the
                                        // transaction back.
                                        ++usLargeFileCounter;
                                        if ((usLargeFileCounter % 48) == 0)
                                        {
                                            if (pfBucket.IsBucketFull())
                                            {// Save the data
                                                if (vim.AddUpdateIndexData(sqlConn, nRepID, nTxID, pfBucket, false) != 0)
                                                {
                                                    SimpleLogger.Log.WriteLine(null, "In repository \"{0}\", the large file \"{1}\" was not saved to the database.  The file data will not be searchable.", nRepID, f.FullPath);
                                                    nFileSize = -1;
                                                    bAbort = true;
                                                    break;
                                                }
                                                pf.ClearParsedIndexData();
                                            }
                                        }
                                    }
                                    nBytesRead = sr.Read(buf, 0, PARSE_BUFFER_LEN);
                                }
                            }
                        }
                    }

                    // ParseCompleted is set even when the parse aborted.
                    pf.ParseCompleted = true;

                    if (!bAbort)
                    {
                        // A last line with no trailing break lives only in the overflow; the empty
                        // slice 0..-1 stores it unchanged.
                        if (sbOverFlow.Length > 0)
                        {
                            AddToParsedLineData(buf, 0, -1, '\n', nLineNumber, ref sbOverFlow, nStringBuilderCapacity, ref pf);
                        }

                        // Small files are hashed only after a clean parse, so the file is read a
                        // second time here.
                        if (!bLargeFile)
                        {
                            pf.FileSignature = ComputeSHA256FromFile(f, strFilename, bLoggingFileList);
                        }
                        else
                        {
                            // The remaining lines of a large file are saved and committed. A
                            // committed save is followed by a second transaction for
                            // DeleteUnusedLineHashData, committed only when it returns 0 and
                            // rolled back otherwise. A failed purge is logged and does not change
                            // the result.
                            if (pfBucket.GetLineCountInBucket() > 0)
                            {// Save the data                                
                                if (vim.AddUpdateIndexData(sqlConn, nRepID, nTxID, pfBucket, false) == 0)
                                {
                                    try
                                    {
                                        // A failed commit is logged and skips the purge; bAbort
                                        // stays false.
                                        sqlConn.CommitTransaction();
                                    }
                                    catch
                                    {
                                        SimpleLogger.Log.WriteLine(null, "In repository \"{0}\", the large file \"{1}\" was not saved to the database.  The file data will not be searchable.", nRepID, f.FullPath);
                                        bIndex = false;
                                    }
                                    if (bIndex)
                                    {
                                        // Start Purging of lines that have no references
                                        try
                                        {
                                            // BeginTransaction reports whether a transaction
                                            // started. When it did not, the purge is skipped with
                                            // a log entry.
                                            if (sqlConn.BeginTransaction())
                                            {
                                                if (vim.DeleteUnusedLineHashData(sqlConn, nRepID, pfBucket) == 0)
                                                    sqlConn.CommitTransaction();
                                                else
                                                    sqlConn.RollbackTransaction();
                                            }
                                            else
                                            {
                                                SimpleLogger.Log.WriteLine(null, "Failed to delete UNUSED indexing data for repository \"{0}\" when a new transaction failed to start.  The index is operational, but may contain unused data affecting performance.", nRepID);
                                            }
                                        }
                                        catch (Exception exl)
                                        {
                                            SimpleLogger.Log.WriteLine(null, string.Format("Failed to delete UNUSED indexing data for repository \"{0}\".  The index is operational, but may contain data affecting performance.", nRepID), exl);
                                        }
                                    }
                                }
                                else
                                {
                                    SimpleLogger.Log.WriteLine(null, "In repository \"{0}\", the large file \"{1}\" was not saved to the database.  The file data will not be searchable.", nRepID, f.FullPath);
                                    // A failed final save aborts the file, and the finally then
                                    // rolls the transaction back.
                                    nFileSize = -1;
                                    bAbort = true;
                                }
                            }
                            // After a large file the bucket is emptied whether or not the final
                            // save ran, so the caller's next save holds only the files that
                            // follow.
                            pfBucket.EmptyBucket();
                        }

                        bRet = (pf.FileSignature != null); // Returning as a hint that the file was parsed and indexed as text.
                    }
                }
                catch (Exception ex1)
                {
                    // Any exception while reading or saving aborts the file; for a large file the
                    // finally then rolls back its transaction.
                    SimpleLogger.Log.WriteLine(null, string.Format("In repository \"{0}\", the file \"{1}\" was not saved to the database.  The file data will not be searchable.", nRepID, f.FullPath), ex1);
                    nFileSize = -1;
                    bAbort = true;
                }
                finally
                {
                    // sqlConn is non-null here only for a large file, because the old-version
                    // connection was nulled earlier. The transaction is committed when the parse
                    // did not abort and rolled back otherwise. Errors from commit, rollback or
                    // close are ignored.
                    if (sqlConn != null)
                    {
                        try
                        {
                            if (!bAbort)
                            {
                                sqlConn.CommitTransaction();
                            }
                            else
                            {
                                sqlConn.RollbackTransaction();
                            }
                            sqlConn.CloseConn();
                            sqlConn = null;
                        }
                        catch
                        {
                        }
                    }
                }
            }

            if (bIndex)
            {
                // An aborted file is taken out of the bucket and its lines are cleared, so none of
                // its data reaches a later save.
                if (bAbort)
                {
                    pfBucket.RemoveParsedFile(f.ObjVerID);
                    pf.ClearParsedIndexData();
                    if (bLoggingFileList)
                        SimpleLogger.Log.WriteLine("pluginindexdebugfile", "In repository \"{0}\", \"{1}\" was skipped as a binary file indicator was encountered within the file.", nRepID, f.FullPath);
                }
            }
            // True only for a complete parse with a computed signature.
            return bRet && !bAbort;
        }

        /// <summary>
        /// Fetches and parses one folder's chosen files. listFiles is walked in its smallest-first
        /// order and cut into batches whose sizes add up to at most the manager's bundle size.
        /// Versions the index already reports as ADDED, and empty files, are left out of the
        /// batches. Each batch is fetched in one call into strTempPath. Each returned file is
        /// parsed into one shared bucket, which is saved whenever it fills and once more at the
        /// end, and then the folder's temp directories are deleted.
        /// </summary>
        private static void GetAndProcessFolderFileList(VaultIndexManager vim, bool bLoggingFileList, PluginRepositoryConnection repConn, ObjVerIDToUpdateIndexDeltaItem hashModifiedFiles, PluginFolder folder, string strRepPath, SortedList<VaultClientFile, VaultClientFile> listFiles, string strTempThreadPath, string strTempFolderPath, string strTempPath)
        {
            var nTotalFilesToFetch = listFiles.Count;

            if (nTotalFilesToFetch > 0)
            {
                if (bLoggingFileList)
                    SimpleLogger.Log.WriteLine("pluginindexdebugfile", "Getting the changed files for folder \"{0}\" into \"{1}\"", strRepPath, strTempPath);

                int nBatchIndex = 0;
                List<VaultClientFile> batchFilesList = new List<VaultClientFile>();
                long nBatchSizeAggregate = 0L;
                List<VaultClientFile> zeroLenFilesList = new List<VaultClientFile>();
                // maxBatchSize bounds the summed FileLength of one fetch call.
                var maxBatchSize = vim.GetWorkerThreadBundleSize();
                // One parse buffer and one bucket serve every file of the folder.
                char[] buf = new char[PARSE_BUFFER_LEN];
                ParsedFileBucket ParsedFileBucket = new ParsedFileBucket();

                // Index status per ObjVerID is looked up once for all listed files. It stays null
                // when a stop is requested, and a null table lets every non-empty file into the
                // batches.
                Dictionary<long, int> hashFilesIndexBuildStatus = null;
                if (!vim.StopPluginManagerServicesFlag)
                {
                    vim.ListFilesIndexStatus(repConn.Repository.RepID, listFiles.Keys, out hashFilesIndexBuildStatus);
                }

                while (nBatchIndex < nTotalFilesToFetch)
                {
                    // Get a set of files that are <= the max batch size
                    batchFilesList.Clear();
                    nBatchSizeAggregate = 0;
                    VaultClientFile f = null;
                    // Files are taken in ascending size order until the next file would push the
                    // batch total above maxBatchSize; that file starts the next batch, and a file
                    // larger than maxBatchSize makes a batch of its own.
                    while ((nBatchSizeAggregate + (f = listFiles.Keys[nBatchIndex]).FileLength) <= maxBatchSize || batchFilesList.Count == 0)
                    {
                        nBatchIndex++;
                        // A negative FileLength matches neither branch, so such a file is consumed
                        // without being batched or queued.
                        if (f.FileLength > 0)
                        {// Check to see if the file is already indexed
                            // A version is fetched unless the status table holds ADDED for its
                            // ObjVerID.
                            if (hashFilesIndexBuildStatus == null ||
                                !hashFilesIndexBuildStatus.ContainsKey(f.ObjVerID) ||
                                hashFilesIndexBuildStatus[f.ObjVerID] != (int)VaultClientFileIndexStatus.VaultClientFileStatus.ADDED)
                            {
                                batchFilesList.Add(f);
                                nBatchSizeAggregate += f.FileLength;
                                if (bLoggingFileList)
                                    SimpleLogger.Log.WriteLine("pluginindexdebugfile", "Bundle [ADD]- folder \"{0}\":\tfile \"{1}\"", strRepPath, f.Name);
                            }
                            else
                            {
                                if (bLoggingFileList)
                                    SimpleLogger.Log.WriteLine("pluginindexdebugfile", "Bundle [SKIP]- folder \"{0}\":\tfile \"{1}\" [data exists for version: {2}]", strRepPath, f.Name, f.Version);
                            }
                        }
                        else if (f.FileLength == 0)
                        {// Queue up for quick reference search support
                            zeroLenFilesList.Add(f);
                            if (bLoggingFileList)
                                SimpleLogger.Log.WriteLine("pluginindexdebugfile", "Bundle [SKIP]- folder \"{0}\":\tfile \"{1}\" [file is empty for version: {2}]", strRepPath, f.Name, f.Version);
                        }

                        // The inner loop ends when the list is used up, whatever the batch holds.
                        if (nBatchIndex >= nTotalFilesToFetch)
                        {// Quit when all files are handled
                            break;
                        }
                    }

                    // An empty batch, such as one made only of skipped or empty files, triggers no
                    // fetch.
                    if (batchFilesList.Count > 0 && !vim.StopPluginManagerServicesFlag)
                    {
                        VaultGetResponse[] getResponses = null;
                        // bAbort starts true and is cleared only once the fetch returns, so a
                        // fetch that throws skips parsing.
                        bool bAbort = true;
                        try
                        {
                            // The whole batch is retrieved into strTempPath. The responses are
                            // read by position, so getResponses[i] is taken as the result for
                            // batchFilesList[i].
                            getResponses = repConn.ClientInstance.GetToNonWorkingFolder(batchFilesList.ToArray(), false, true, MakeWritableType.Files, SetFileTimeType.None, folder.FullPath, strTempPath, null);
                            bAbort = false;

                            if (bLoggingFileList)
                                SimpleLogger.Log.WriteLine("pluginindexdebugfile", "Retrieved Bundle for folder \"{0}\"", strRepPath);
                        }
                        catch (Exception ex)
                        {
                            SimpleLogger.Log.WriteLine(null, string.Format("An error occurred retrieving the files in \"{0}\" for repository \"{1}\".  Some of the versions for the following files may not be searchable.", strRepPath, repConn.Repository.RepID), ex);

                            // After a failed fetch, every file of the batch is logged and recorded
                            // as NOT_ADDED at the repository's current revision.
                            List<VaultClientFileIndexStatus> listFailureFiles = new List<VaultClientFileIndexStatus>(batchFilesList.Count);
                            foreach (VaultClientFile failedFile in batchFilesList)
                            {
                                SimpleLogger.Log.WriteLine(null, "In repository \"{0}\", \"{1}\" was not retrieved, and could not be added to the index.", repConn.Repository.RepID, RepositoryPath.Combine(strRepPath, failedFile.Name));
                                listFailureFiles.Add(new VaultClientFileIndexStatus(failedFile, (int)VaultClientFileIndexStatus.VaultClientFileStatus.NOT_ADDED));
                            }
                            vim.UpdateIndexStatus(repConn.Repository.RepID, repConn.Repository.RevID, listFailureFiles);
                        }

                        if (!bAbort)
                        {
                            for (int nIdx = 0, nNumGotResponses = batchFilesList.Count; nIdx < nNumGotResponses; nIdx++)
                            {
                                // A stop request is checked before each file. Stopping leaves the
                                // rest of the batch unparsed, and because the final save also
                                // checks the flag, it skips that save as well.
                                if (vim.StopPluginManagerServicesFlag)
                                {
                                    SimpleLogger.Log.WriteLine(null, "Processing for the repository \"{0}\" was interrupted during folder \"{1}\".  Some of the versions of files in the repository may not be searchable.", repConn.Repository.RepID, strRepPath);
                                    break;
                                }

                                f = batchFilesList[nIdx];
                                // The fetched copy is looked for under the file's name directly
                                // inside strTempPath.
                                string strNewFile = Path.Combine(strTempPath, f.Name);
                                // Only a Success or S_OK response lets the file be parsed; a
                                // missing or failed response is logged and the file skipped.
                                if (getResponses != null && getResponses[nIdx] != null && getResponses[nIdx].Response != null &&
                                    (getResponses[nIdx].Response.Status == VaultRC.ResponseStatus.Success || getResponses[nIdx].Response.Status == VaultRC.ResponseStatus.S_OK))
                                {
                                    // The bucket is passed by reference and keeps collecting
                                    // across files; a large file saves its own data through its
                                    // own transaction.
                                    if (ParseFileContents(vim, bLoggingFileList, repConn.Repository.RepID, repConn.Repository.RevID, hashModifiedFiles, repConn.Repository, f, strNewFile, ref buf, ref ParsedFileBucket))
                                    {
                                        if (bLoggingFileList)
                                            SimpleLogger.Log.WriteLine("pluginindexdebugfile", "Parsed file for folder \"{0}\" - file: {1}", strRepPath, f.Name);

                                        // A full bucket is saved and emptied at once. A failed
                                        // save is logged and the bucket is still emptied, so its
                                        // data is not retried.
                                        if (ParsedFileBucket.IsBucketFull())
                                        {
                                            if (vim.AddUpdateIndexData(repConn.Repository.RepID, repConn.Repository.RevID, ParsedFileBucket) != 0)
                                            {
                                                SimpleLogger.Log.WriteLine(null, "Processing for the repository \"{0}\" encountered an error during folder \"{1}\".  Some of the versions of files in the repository may not be searchable.", repConn.Repository.RepID, strRepPath);
                                            }
                                            ParsedFileBucket.EmptyBucket();

                                            if (bLoggingFileList)
                                                SimpleLogger.Log.WriteLine("pluginindexdebugfile", "In repository \"{0}\", a portion of the indexing data for folder \"{1}\" was saved to the database.", repConn.Repository.RepID, strRepPath);
                                        }
                                    }
                                }
                                else
                                {
                                    SimpleLogger.Log.WriteLine(null, "Could not retrieve the file from the Vault server for folder \"{0}\" - file: {1}.  The file's contents may not be searchable.", strRepPath, f.Name);
                                }

                                // Copies are deleted right away in a batch of more than 400 files,
                                // or for a file above 1048576 bytes; the rest stay until the temp
                                // folder is removed below. Delete errors are ignored.
                                if (batchFilesList.Count > 400 || f.FileLength > 1048576L)
                                {
                                    try
                                    {
                                        File.Delete(strNewFile);
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                }

                // Whatever is left in the bucket is saved once the batches are done, unless a stop
                // was requested.
                if (ParsedFileBucket.GetFileCountInBucket() > 0 && !vim.StopPluginManagerServicesFlag)
                {// Save the data
                    if (vim.AddUpdateIndexData(repConn.Repository.RepID, repConn.Repository.RevID, ParsedFileBucket) != 0)
                    {
                        SimpleLogger.Log.WriteLine(null, "Processing for the repository \"{0}\" encountered an error during folder \"{1}\".  Some of the versions of files in the repository may not be searchable.", repConn.Repository.RepID, strRepPath);
                    }
                    ParsedFileBucket.EmptyBucket();

                    if (bLoggingFileList)
                        SimpleLogger.Log.WriteLine("pluginindexdebugfile", "In repository \"{0}\", the indexing data for folder \"{1}\" was saved to the database.", repConn.Repository.RepID, strRepPath);
                }

                // strTempPath lies inside strTempFolderPath, so the recursive delete also removes
                // the fetched files. The thread folder is then deleted only if it is empty, since
                // a non-recursive delete fails otherwise, and that failure is ignored.
                try
                {// Ignore any exception while deleting temp folders
                    Directory.Delete(strTempFolderPath, true);
                    Directory.Delete(strTempThreadPath, false);
                }
                catch { }
            }
            else
            {
                if (bLoggingFileList)
                    SimpleLogger.Log.WriteLine("pluginindexdebugfile", "Folder \"{0}\" contains 0 files and will not be processed.", strRepPath);
            }
        }

        /// <summary>
        /// Walks an added folder delta and all its subfolders depth first. Each file's ObjVerID is
        /// added to hashItems with a count of 0 unless already present, and to listObjVerIDs when
        /// one is given. An exception while reading one folder's files is ignored, and its
        /// subfolders are still walked.
        /// </summary>
        private static void AddAllSubFilesObjVerIDsForAddedFolderDelta(VaultFolderDelta fd, ObjVerIDToRefCountHash hashItems, List<long> listObjVerIDs)
        {
            if (fd != null && hashItems != null && hashItems != null)
            {
                try
                {
                    if (fd.Files != null && fd.Files.Length > 0)
                    {
                        foreach (VaultFileDelta fileDelta in fd.Files)
                        {
                            if (listObjVerIDs != null)
                            {
                                listObjVerIDs.Add(fileDelta.ObjVerID);
                            }

                            if (!hashItems.ContainsKey(fileDelta.ObjVerID))
                            {
                                // Zero is the starting count.
                                // GetFileObjVerIDCountsForRepositoryItems later raises it once for
                                // each file in the updated tree that has this ObjVerID.
                                hashItems.Add(fileDelta.ObjVerID, (int)0);
                            }
                        }
                    }
                }
                catch { }

                if (fd.Folders != null && fd.Folders.Length > 0)
                {
                    foreach (VaultFolderDelta folderDelta in fd.Folders)
                    {
                        AddAllSubFilesObjVerIDsForAddedFolderDelta(folderDelta, hashItems, listObjVerIDs);
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as the added-folder version, but over the client tree; it serves deleted
        /// folders. Because the caller runs before the delta is applied, the client tree still
        /// holds the deleted files. Each folder's file list is released in the finally.
        /// </summary>
        private static void AddAllSubFilesObjVerIDsForDeltaItems(PluginFolder f, ObjVerIDToRefCountHash hashItems, List<long> listObjVerIDs)
        {
            if (f != null && hashItems != null && hashItems != null)
            {
                try
                {
                    VaultClientFileColl fileList = f.GetFileList(true);
                    if (fileList != null && fileList.Count > 0)
                    {
                        foreach (VaultClientFile file in fileList)
                        {
                            if (listObjVerIDs != null)
                            {
                                listObjVerIDs.Add(file.ObjVerID);
                            }

                            if (!hashItems.ContainsKey(file.ObjVerID))
                            {
                                hashItems.Add(file.ObjVerID, (int)0);
                            }
                        }
                    }
                }
                catch { }
                finally
                {
                    f.SetFileListBusy(false);
                }

                if (f.Folders != null && f.Folders.Count > 0)
                {
                    foreach (PluginFolder childFolder in f.Folders)
                    {
                        AddAllSubFilesObjVerIDsForDeltaItems(childFolder, hashItems, listObjVerIDs);
                    }
                }
            }
        }

        /// <summary>
        /// Sorts the files touched by a repository delta into the ModifiedObjVerIDsHash,
        /// DeletedObjVerIDsHash and AddedObjVerIDsHash of updtIndexData. It walks the delta breadth
        /// first, pairing each delta folder with the matching client folder. It must run before the
        /// delta is applied to the client tree, because modified and deleted files are looked up
        /// there by ID to find their current ObjVerIDs. Deleted ObjVerIDs are also handed to the
        /// request one folder's list at a time.
        /// </summary>
        private static void GetObjVerIDsofAddDelModRenForDeltaItems(PluginRepositoryConnection repConn, VaultRepositoryDelta rd, ref IndexServiceUpdateIndexData updtIndexData)
        {
            if (repConn != null && repConn.Repository != null && repConn.Repository.Root != null && rd != null && rd.Root != null)
            {
                Queue<DeltaFolderClientFolderWalker> cleintAndDeltaFoldersToProcess = new Queue<DeltaFolderClientFolderWalker>();
                cleintAndDeltaFoldersToProcess.Enqueue(new DeltaFolderClientFolderWalker(rd.Root, repConn.Repository.Root as PluginFolder));

                while (cleintAndDeltaFoldersToProcess.Count > 0)
                {
                    DeltaFolderClientFolderWalker fw = cleintAndDeltaFoldersToProcess.Dequeue();

                    List<long> deletedObjVerIDs = null;

                    // Modified, Renamed
                    if (fw.DeltaFolder.Change == VaultChangeType.Modified ||
                        fw.DeltaFolder.Change == VaultChangeType.Renamed)
                    {
                        if (fw.DeltaFolder.Files != null && fw.DeltaFolder.Files.Length > 0)
                        {
                            try
                            {
                                VaultClientFileColl fileListClient = fw.ClientFolder.GetFileList(true);
                                bool bValidFileListClient = (fileListClient != null && fileListClient.Count > 0);
                                VaultClientFile fileClient = null;

                                foreach (VaultFileDelta fileDelta in fw.DeltaFolder.Files)
                                {
                                    // Every change other than Added needs the file's client record
                                    // to find the ObjVerID the client tree holds for it.
                                    if (fileDelta.Change != VaultChangeType.Added)
                                    {
                                        fileClient = bValidFileListClient ? fileListClient.Get(fileDelta.ID) : null;
                                        if (fileClient != null)
                                        {
                                            // Modified and renamed files are keyed by the client's
                                            // ObjVerID, with an item built from the delta's
                                            // ObjVerID. Any other non-Added change is treated as a
                                            // deletion. A key already present is left as it was.
                                            if (fileDelta.Change == VaultChangeType.Modified || fileDelta.Change == VaultChangeType.Renamed)
                                            {
                                                UpdateIndexDeltaItem updtItem;
                                                if (!updtIndexData.ModifiedObjVerIDsHash.ContainsKey(fileClient.ObjVerID))
                                                {
                                                    updtItem = new UpdateIndexDeltaItem(fileDelta.ObjVerID);
                                                    updtIndexData.ModifiedObjVerIDsHash.Add(fileClient.ObjVerID, updtItem);
                                                }
                                            }
                                            else
                                            {
                                                if (deletedObjVerIDs == null)
                                                    deletedObjVerIDs = new List<long>();
                                                deletedObjVerIDs.Add(fileClient.ObjVerID);

                                                if (!updtIndexData.DeletedObjVerIDsHash.ContainsKey(fileClient.ObjVerID))
                                                {
                                                    updtIndexData.DeletedObjVerIDsHash.Add(fileClient.ObjVerID, 0);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A file that is in the delta but not in the cached
                                            // file list is only logged, together with the cache
                                            // file location, and is left out of all three sets.
                                            string strRepName = null;
                                            string strCacheFile = "Error: [NO REPOSITORY CONNECTION]";
                                            int nRepID = 0;
                                            if (repConn != null)
                                            {
                                                if (repConn.Repository != null)
                                                {
                                                    strRepName = repConn.Repository.RepName;
                                                    nRepID = repConn.Repository.RepID;
                                                    strCacheFile = repConn.Repository.Cache != null ? repConn.Repository.Cache.GetFileListCacheAbsoluteFilename(fw.ClientFolder) : "Error: [NO REPOSITORY CACHE]";
                                                }
                                                else
                                                {
                                                    strCacheFile = "Error: [NO REPOSITORY]";
                                                }
                                            }

                                            SimpleLogger.Log.WriteLine(null, "File: {0} ({1}) in the delta does not exist in the tree cache.{2}  The indexed repository data for \"{3}\" ({4}) may be out of date for this folder.",
                                                RepositoryPath.Combine(fw.ClientFolder.FullPath, fileDelta.Name),
                                                fileDelta.ID,
                                                fileListClient != null ? string.Format(".  The File List \"{0}\" contains {1} other files.", fw.ClientFolder.FileListCacheFilename, fileListClient.Count) : ".  The folder has no valid file list.",
                                                strRepName,
                                                nRepID
                                                );
                                            SimpleLogger.Log.WriteLine(null, "\tFile ID:{0} TreeCache File List \"{1}\".", fileDelta.ID, strCacheFile);
                                        }
                                    }
                                    else if (!updtIndexData.AddedObjVerIDsHash.ContainsKey(fileDelta.ObjVerID))
                                    {
                                        // An added file is recorded by the delta's ObjVerID with
                                        // count 0.
                                        updtIndexData.AddedObjVerIDsHash.Add(fileDelta.ObjVerID, 0);
                                    }
                                }
                            }
                            catch { }
                            finally
                            {
                                fw.ClientFolder.SetFileListBusy(false);
                            }
                        }
                    }
                    else if (fw.DeltaFolder.Change == VaultChangeType.Deleted)
                    {
                        // A deleted folder contributes every file in its client subtree,
                        // recursively.
                        if (deletedObjVerIDs == null)
                            deletedObjVerIDs = new List<long>();
                        AddAllSubFilesObjVerIDsForDeltaItems(fw.ClientFolder, updtIndexData.DeletedObjVerIDsHash, deletedObjVerIDs);
                    }
                    else if (fw.DeltaFolder.Change == VaultChangeType.Added)
                    {
                        // An added folder contributes every file in its delta subtree,
                        // recursively.
                        AddAllSubFilesObjVerIDsForAddedFolderDelta(fw.DeltaFolder, updtIndexData.AddedObjVerIDsHash, null);
                    }

                    if (deletedObjVerIDs != null)
                    {
                        // Each walked folder's deleted IDs go to the request as one list;
                        // HandleRequest_UpdateIndex later works through the lists from
                        // GetNextDeletedObjVerIDList, one per call.
                        updtIndexData.AddDeltedObjVerIDList(ref deletedObjVerIDs);
                    }

                    // Children are followed only while the parent has a client folder. A child is
                    // queued if it exists in the client tree, or if it is newly added under a
                    // parent that was not itself added; in that case its client folder is null and
                    // only its delta is used. A child of an added parent is queued only if it is
                    // found in the client tree.
                    if (fw.DeltaFolder.Folders != null && fw.DeltaFolder.Folders.Length > 0 && fw.ClientFolder != null && fw.ClientFolder.Folders != null)
                    {
                        foreach (VaultFolderDelta fd in fw.DeltaFolder.Folders)
                        {
                            PluginFolder f = fw.ClientFolder.Folders.Get(fd.ID) as PluginFolder;
                            if (f != null || (fw.DeltaFolder.Change != VaultChangeType.Added && fd.Change == VaultChangeType.Added))
                            {
                                cleintAndDeltaFoldersToProcess.Enqueue(new DeltaFolderClientFolderWalker(fd, f));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts, over every file in the client tree, how many carry each ObjVerID held in the
        /// three sets. Modified items count in RefCount, added and deleted ones in their stored
        /// int. It runs after the delta is applied, so a count of 0 means no file in the updated
        /// tree still uses that ObjVerID. Example: if ObjVerID 42 was deleted in one folder but a
        /// file elsewhere still has it, its count becomes 1 and its index data is kept.
        /// </summary>
        private void GetFileObjVerIDCountsForRepositoryItems(PluginRepositoryConnection repConn, ref IndexServiceUpdateIndexData updtIndexData)
        {
            if (repConn != null && repConn.Repository != null && repConn.Repository.Root != null && updtIndexData != null)
            {
                // With all three sets empty, the walk is skipped.
                if (updtIndexData.ModifiedObjVerIDsHash.Count > 0 || updtIndexData.DeletedObjVerIDsHash.Count > 0 || updtIndexData.AddedObjVerIDsHash.Count > 0)
                {
                    Queue<PluginFolder> cleintFoldersToProcess = new Queue<PluginFolder>(1);
                    cleintFoldersToProcess.Enqueue(repConn.Repository.Root as PluginFolder);

                    while (cleintFoldersToProcess.Count > 0)
                    {
                        PluginFolder f = cleintFoldersToProcess.Dequeue();

                        try
                        {
                            VaultClientFileColl fileListClient = f.GetFileList(true);
                            if (fileListClient != null && fileListClient.Count > 0)
                            {
                                UpdateIndexDeltaItem updtDelta = null;
                                int nCount = 0;

                                foreach (VaultClientFile fileClient in fileListClient)
                                {
                                    updtDelta = null;
                                    // Each set is checked only when it is non-empty, and
                                    // TryGetValue leaves IDs that are not tracked alone.
                                    if (updtIndexData.ModifiedObjVerIDsHash.Count > 0)
                                    {
                                        if (updtIndexData.ModifiedObjVerIDsHash.TryGetValue(fileClient.ObjVerID, out updtDelta))
                                        {
                                            ++updtDelta.RefCount;
                                        }
                                    }

                                    nCount = 0;
                                    if (updtIndexData.AddedObjVerIDsHash.Count > 0)
                                    {
                                        if (updtIndexData.AddedObjVerIDsHash.TryGetValue(fileClient.ObjVerID, out nCount))
                                        {
                                            // ++nCount stores the raised count back. A file whose
                                            // ObjVerID is in several sets is counted in each.
                                            updtIndexData.AddedObjVerIDsHash[fileClient.ObjVerID] = ++nCount;
                                        }
                                    }

                                    nCount = 0;
                                    if (updtIndexData.DeletedObjVerIDsHash.Count > 0)
                                    {
                                        if (updtIndexData.DeletedObjVerIDsHash.TryGetValue(fileClient.ObjVerID, out nCount))
                                        {
                                            updtIndexData.DeletedObjVerIDsHash[fileClient.ObjVerID] = ++nCount;
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                        finally
                        {
                            f.SetFileListBusy(false);
                        }

                        if (f.Folders != null && f.Folders.Count > 0)
                        {
                            foreach (PluginFolder childFolder in f.Folders)
                            {
                                cleintFoldersToProcess.Enqueue(childFolder);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the connection's cached repository data and rebuilds its tree at nTargetTxID,
        /// returning a Vault return code. On success, RepositoryStructureGetLastCheck is set to its
        /// minimum, so the check time passed to the next GetRepositoryStructure call starts from
        /// there. A SoapException yields its embedded status; any other exception is reported as
        /// RepositoryVersionDoesNotExist.
        /// </summary>
        private int UpdateRepositoryTreeStructure(VaultIndexManager vim, PluginRepositoryConnection repConn, long nTargetTxID)
        {
            int nStatus = (int)VaultReturnCodes.VaultReturnCode.UnknownErrorType;

            try
            {// Reset any server data we had cached.  We will need to either get data from the cache file or the server.
                repConn.ResetRepositoryData();

                long nCurrentTxID = -1;
                nStatus = repConn.UpdateTreeStructure(nTargetTxID, true, false, true, out nCurrentTxID);
                if (nStatus == (int)VaultReturnCodes.VaultReturnCode.SuccessType)
                {
                    repConn.Repository.RepositoryStructureGetLastCheck = VaultDateTime.MinValue;
                }
            }
            catch (Exception ex)
            {
                if (ex is SoapException)
                {
                    nStatus = VaultConnection.GetSoapExceptionStatusCodeInt(ex);
                }
                else
                {
                    nStatus = (int)VaultReturnCodes.VaultReturnCode.RepositoryVersionDoesNotExist;
                }
            }
            return nStatus;
        }

        /// <summary>
        /// Builds temp path names of the form tempdir/threadId/folderId/random and creates the
        /// innermost folder, returning false if that fails. Because the thread ID is part of the
        /// path, workers on different threads use separate trees. Up to 255 attempts are made. A
        /// folder that already exists costs a 7 ms pause and a retry with a new name; a creation
        /// error retries at once. On failure, the last path tried and the last error are logged.
        /// </summary>
        private bool GenerateTempDirPathNames(VaultIndexManager vim, long nFolderID, out string strTempThreadPath, out string strTempFolderPath, out string strTempPath)
        {
            short nCounter = 0;
            bool bSuccess = false;
            Exception ex = null;
            string strWillTryThisPathNext = null;

            strTempThreadPath = strTempFolderPath = strTempPath = string.Empty;

            string tempDir;

            do
            {
                tempDir = vim.GetTempDir();
                tempDir = Path.Combine(tempDir, Thread.CurrentThread.ManagedThreadId.ToString());
                strTempThreadPath = tempDir;

                tempDir = Path.Combine(tempDir, nFolderID.ToString());
                strTempFolderPath = tempDir;

                RNGCryptoServiceProvider rngcrypto = new RNGCryptoServiceProvider();
                byte[] randomNum = new byte[4];
                // The name is four random bytes in hex followed by the clock ticks reduced modulo
                // the first byte, so it is normally ten hex digits. Example: bytes 1A 02 FF 00,
                // with ticks whose remainder by 26 is 5, give "1A02FF0005". A first byte of 0
                // leaves the ticks unreduced and makes the name longer.
                rngcrypto.GetBytes(randomNum);

                long nTicks = DateTime.Now.Ticks;
                if (randomNum[0] != 0)
                    nTicks = nTicks % randomNum[0];

                string strRandomFolder = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}{4:X2}", randomNum[0], randomNum[1], randomNum[2], randomNum[3], nTicks);

                tempDir = Path.Combine(tempDir, strRandomFolder);
                strTempPath = tempDir;

                if (!Directory.Exists(strTempPath))
                {
                    try
                    {
                        // The path is noted before creation so that the failure log can name the
                        // last one tried.
                        strWillTryThisPathNext = strTempPath;
                        Directory.CreateDirectory(strTempPath);
                        bSuccess = true;
                    }
                    catch (Exception exl)
                    {
                        ex = exl;
                        ++nCounter;
                    }
                }
                else
                {
                    Thread.Sleep(7);
                    ++nCounter;
                }
            } while (!bSuccess && nCounter < Byte.MaxValue);

            if (!bSuccess)
            {
                // A null ex means every attempt found its folder already present.
                if (ex == null)
                    SimpleLogger.Log.WriteLine(null, "The Find In Files Index Server could not create the temp folder \"{0}\".", strWillTryThisPathNext);
                else
                    SimpleLogger.Log.WriteLine(null, string.Format("The Find In Files Index Server could not create the temp folder \"{0}\".", strWillTryThisPathNext), ex);
            }
            return bSuccess;
        }

        /// <summary>
        /// Prepares a new create request and returns whether folders should now be dequeued.
        /// GetRepositoryIndexStatus must return Off, and the stored settings must show indexing
        /// off, not set, suspended, or without database data; otherwise the request is ignored. The
        /// index info is created and the status becomes IndexActive, with the request PROCESSING. A
        /// tree at another revision than LastTxID is rebuilt at LastTxID. Then the root folder is
        /// queued, unless the server has moved past that revision; then the build ends at once and
        /// an update request is posted.
        /// </summary>
        private bool HandleRequest_CreateIndex_Initialize(VaultIndexManager vim, PluginRepositoryConnection repConn, IndexServiceChangeState chgStateCreateIndex)
        {
            bool bOkToProcess = true;
            string strMsg = null;
            RepositoryIndexInfo cachedRepIndSettings = null;

            int nStatus = vim.GetRepositoryIndexStatus(chgStateCreateIndex.RepID, out cachedRepIndSettings);
            if (nStatus == (int)VaultClientIndexing.FindInFilesStatus.Off)
            {
                if (cachedRepIndSettings.IndexStatus == RepositoryIndexInfo.RepositoryIndexStatus.Off ||
                    cachedRepIndSettings.IndexStatus == RepositoryIndexInfo.RepositoryIndexStatus.NotSet ||
                    cachedRepIndSettings.IndexStatus == RepositoryIndexInfo.RepositoryIndexStatus.DisabledAndSuspended ||
                    !cachedRepIndSettings.DBDataExists
                    )
                {// Initialize
                    vim.ClearRepositoryProcessingErrors(chgStateCreateIndex.RepID);

                    // CreateRepositoryIndexInfo returns 0 on success. Its flag is set from
                    // PurgeData, or when no data exists in the database.
                    if (vim.CreateRepositoryIndexInfo(chgStateCreateIndex.RepID, chgStateCreateIndex.PurgeData || !cachedRepIndSettings.DBDataExists) == 0)
                    {
                        SimpleLogger.Log.WriteLine(null, "Started index build for repository \"{0}\"", chgStateCreateIndex.RepID);
                        strMsg = "Building...";
                        vim.UpdateRepositoryIndexStatus(chgStateCreateIndex.RepID, RepositoryIndexInfo.RepositoryIndexStatus.IndexActive, false, strMsg, -1L);
                        vim.ChangeStateWorkRequest(chgStateCreateIndex, IndexServiceProcessWorkRequestBase.RequestState.PROCESSING);

                        // With a recorded LastTxID that differs from the local tree's revision,
                        // the tree is rolled to LastTxID first. Failure marks indexing as Failure,
                        // records an UPDATING error and stops.
                        if (cachedRepIndSettings.LastTxID > 0 && repConn.Repository.RevID != cachedRepIndSettings.LastTxID)
                        {
                            nStatus = UpdateRepositoryTreeStructure(vim, repConn, cachedRepIndSettings.LastTxID);
                            if (nStatus != (int)VaultReturnCodes.VaultReturnCode.SuccessType)
                            {
                                strMsg = "Indexing is disabled - Failed to retrieve a valid tree structure";
                                vim.UpdateRepositoryIndexStatus(chgStateCreateIndex.RepID, RepositoryIndexInfo.RepositoryIndexStatus.Failure, false, strMsg, -1L);
                                vim.AddRepositoryProcessingError(repConn.Repository.RepID, IndexServiceRepositoryProcessingError.ProcessingErrorType.UPDATING, nStatus);
                                SimpleLogger.Log.WriteLine(null, "The Index Server encountered a failure and could not retrieve a client side repository: {0}. Indexing for repository \"{1}\" ({2}) is not enabled.",
                                    VaultLib.SoapExceptions.GetSoapExceptionMessage(nStatus), repConn.Repository.RepName, chgStateCreateIndex.RepID
                                    );
                                bOkToProcess = false;
                            }
                        }

                        if (bOkToProcess)
                        {
                            // With LastTxID 0 the walk starts from the root without asking the
                            // server.
                            if (cachedRepIndSettings.LastTxID == 0)
                            {
                                chgStateCreateIndex.EnqueueFolder(repConn.Repository.Root as PluginFolder);
                            }
                            else
                            {// Compare the tree's tx with the latest tx for the repository on the server.
                                VaultRepositoryInfo repInfo = null;

                                // GetRepositoryInfo returns 0 on success, and the server's RevID
                                // is then compared with the local tree's.
                                nStatus = repConn.ClientInstance.Connection.GetRepositoryInfo(repConn.Repository.RepID, false, out repInfo);

                                if (nStatus == 0 && repInfo != null)
                                {
                                    if (repInfo.RevID != repConn.Repository.RevID)
                                    {// Complete the build and let an update request bring the index to the server's tx.
                                        vim.RepositoryIndexPostBuildAction(chgStateCreateIndex.RepID);
                                        strMsg = "Ready...";
                                        vim.UpdateRepositoryIndexStatus(chgStateCreateIndex.RepID, RepositoryIndexInfo.RepositoryIndexStatus.On, false, strMsg, -1L);
                                        SimpleLogger.Log.WriteLine(null, "Ended index build for repository \"{0}\"", chgStateCreateIndex.RepID);

                                        vim.ChangeStateAndRemoveWorkRequestFromList(chgStateCreateIndex, IndexServiceProcessWorkRequestBase.RequestState.COMPLETE);
                                        bOkToProcess = false;

                                        vim.PostUpdateIndexFromCreateIndexWorkRequest(repInfo.RepID, repInfo.RevID);
                                    }
                                    else
                                    {// Create the index.
                                        chgStateCreateIndex.EnqueueFolder(repConn.Repository.Root as PluginFolder);
                                    }
                                }
                                else
                                {
                                    // When the server cannot be asked, the build goes ahead from
                                    // the root and the status is set to success.
                                    SimpleLogger.Log.WriteLine(null, "While starting up repository \"{0}\", Index server could not be retrieve server information regarding that repository.  While the index is online and active, it may be out of date.", repConn.Repository.RepName);
                                    chgStateCreateIndex.EnqueueFolder(repConn.Repository.Root as PluginFolder);
                                    nStatus = (int)VaultReturnCodes.VaultReturnCode.SuccessType;
                                }
                            }
                        }
                    }
                    else
                    {
                        strMsg = "Indexing is disabled - Failed to creating Indexing data structures";
                        vim.UpdateRepositoryIndexStatus(chgStateCreateIndex.RepID, RepositoryIndexInfo.RepositoryIndexStatus.Failure, false, strMsg, -1L);
                        SimpleLogger.Log.WriteLine(null, "The Index Server data structures were not created. Indexing for repository \"{0}\" ({1}) is not enabled.", repConn.Repository.RepName, chgStateCreateIndex.RepID);
                        bOkToProcess = false;
                    }
                }
                else
                {
                    SimpleLogger.Log.WriteLine(null, "A request to create the index for repository \"{0}\" ({1}) will be ignored as indexing is already enabled for the repository.", repConn.Repository.RepName, chgStateCreateIndex.RepID);
                    bOkToProcess = false;
                }
            }
            else
            {
                strMsg = "Indexing is disabled - Failed to detect repository's Index status";
                vim.UpdateRepositoryIndexStatus(chgStateCreateIndex.RepID, RepositoryIndexInfo.RepositoryIndexStatus.Failure, false, strMsg, -1L);
                SimpleLogger.Log.WriteLine(null, "The Index Server could not determine the repository's Indexing status.  Indexing for repository \"{0}\" ({1}) is not enabled.", repConn.Repository.RepName, chgStateCreateIndex.RepID);
                bOkToProcess = false;
            }
            return bOkToProcess;
        }

        /// <summary>
        /// Runs one step of a create request. It initializes a queued request, then dequeues one
        /// folder, fetches and parses its files, queues its subfolders, returns the connection to
        /// the depot and reports more work. When no folder is left, post-build actions run, the
        /// status becomes On with the tree's revision and the request is completed. A delete
        /// request found at any check diverts to HandleRequest_DeleteIndex.
        /// </summary>
        private void HandleRequest_CreateIndex(VaultIndexManager vim, bool bLoggingFileList, PluginRepositoryConnection repConn, IndexServiceProcessWorkRequestBase ispWorkRequest, out bool bMoreWorkToDo)
        {
            string strMsg = null;
            bMoreWorkToDo = false;
            IndexServiceChangeState chgStateCreateIndex = ispWorkRequest as IndexServiceChangeState;
            bool bOkToProcess = true;

            // Is this a Resume or New Request - Initialize if it's new
            if (ispWorkRequest.State == IndexServiceProcessWorkRequestBase.RequestState.QUEUED)
            {
                bOkToProcess = HandleRequest_CreateIndex_Initialize(vim, repConn, chgStateCreateIndex);
            }

            // bPurgeData changes only when the delete request is first seen after the build
            // completed. A delete noticed at any earlier check keeps true, so the index data is
            // purged.
            bool bPurgeData = true;
            bool bIsDeleteRequest;
            // DeleteStateChangeRequest is read under a lock on the request object. The check is
            // repeated between the slower steps, so a delete arriving mid-folder is acted on as
            // soon as that step ends.
            lock (ispWorkRequest)
            {
                bIsDeleteRequest = (ispWorkRequest.DeleteStateChangeRequest != null);
            }

            if (bOkToProcess && !bIsDeleteRequest)
            {
                PluginFolder folder = chgStateCreateIndex.DequeueFolder();

                if (folder != null)
                {
                    // The SortedList with the size comparer yields files smallest first, which is
                    // the order the batching needs.
                    SortedList<VaultClientFile, VaultClientFile> listFilesToFetch = new SortedList<VaultClientFile, VaultClientFile>(new VaultClientFileBundleComparer());
                    PrepareFileListForGet(vim, repConn.Repository, folder, ref listFilesToFetch);

                    lock (ispWorkRequest)
                    {
                        bIsDeleteRequest = (ispWorkRequest.DeleteStateChangeRequest != null);
                    }


                    if (!bIsDeleteRequest && listFilesToFetch.Count > 0)
                    {
                        string strTempThreadPath = string.Empty;
                        string strTempFolderPath = string.Empty;
                        string strTempPath = string.Empty;
                        if (GenerateTempDirPathNames(vim, folder.ID, out strTempThreadPath, out strTempFolderPath, out strTempPath))
                        {
                            // A null modified-files table means no other version's line hashes are
                            // loaded for any file.
                            GetAndProcessFolderFileList(vim, bLoggingFileList, repConn, null, folder, folder.FullPath, listFilesToFetch, strTempThreadPath, strTempFolderPath, strTempPath);
                        }
                        else
                        {
                            SimpleLogger.Log.WriteLine(null, "The folder ({0}) could not be retrieved as the temp working location could not be created on disk.", folder.FullPath);
                        }
                    }

                    lock (ispWorkRequest)
                    {
                        bIsDeleteRequest = (ispWorkRequest.DeleteStateChangeRequest != null);
                    }

                    if (!bIsDeleteRequest)
                    {
                        // Subfolders are queued only after this folder's files are done, and only
                        // if no delete is pending; each later call takes the next queued folder.
                        foreach (PluginFolder f in folder.Folders)
                        {
                            chgStateCreateIndex.EnqueueFolder(f);
                        }

                        if (repConn != null)
                        {
                            // The connection is handed back before more work is reported, and the
                            // parameter is nulled so this method does not use it again.
                            vim.ReturnRepositoryConnectionToDepot(repConn);
                            repConn = null;
                        }

                        bMoreWorkToDo = true;
                    }
                }
                else
                {// All Data Depleted
                    vim.ChangeStateWorkRequest(ispWorkRequest, IndexServiceProcessWorkRequestBase.RequestState.PROCESSING);
                    vim.RepositoryIndexPostBuildAction(chgStateCreateIndex.RepID);

                    strMsg = "Ready...";
                    // The tree's current RevID is passed along with the On status.
                    vim.UpdateRepositoryIndexStatus(ispWorkRequest.RepID, RepositoryIndexInfo.RepositoryIndexStatus.On, false, strMsg, repConn.Repository.RevID);
                    vim.ChangeStateAndRemoveWorkRequestFromList(ispWorkRequest, IndexServiceProcessWorkRequestBase.RequestState.COMPLETE);

                    // A delete request arriving around completion is still honoured, with its own
                    // PurgeExistingData choice.
                    lock (ispWorkRequest)
                    {
                        bIsDeleteRequest = (ispWorkRequest.DeleteStateChangeRequest != null);
                        if (bIsDeleteRequest)
                            bPurgeData = ispWorkRequest.DeleteStateChangeRequest.PurgeExistingData;
                    }

                    if (!bIsDeleteRequest)
                    {
                        SimpleLogger.Log.WriteLine(null, "Ended index build for repository \"{0}\"", chgStateCreateIndex.RepID);
                    }
                }
            }

            if (bIsDeleteRequest)
            {
                // HandleRequest_DeleteIndex reads PurgeData to choose between purging and simply
                // switching indexing off.
                chgStateCreateIndex.PurgeData = bPurgeData;
                HandleRequest_DeleteIndex(vim, repConn, ispWorkRequest);
                bMoreWorkToDo = false;
            }
        }

        /// <summary>
        /// Turns indexing off for the request's repository. With PurgeData set, it logs the client
        /// out, removes the client repository cache, drops the connection from the manager if it is
        /// no longer logged in, and deletes the repository's index data from the database. Without
        /// PurgeData, only the status is set to Off. Processing errors are then cleared and the
        /// request completed. With a null repConn, only the database part of a purge runs.
        /// </summary>
        private void HandleRequest_DeleteIndex(VaultIndexManager vim, PluginRepositoryConnection repConn, IndexServiceProcessWorkRequestBase ispWorkRequest)
        {
            vim.ChangeStateWorkRequest(ispWorkRequest, IndexServiceProcessWorkRequestBase.RequestState.PROCESSING);

            SimpleLogger.Log.WriteLine(null, "Removing index data for repository id \"{0}\"", ispWorkRequest.RepID);

            string strMsg;

            bool bPurgeData = ((IndexServiceChangeState)ispWorkRequest).PurgeData;
            if (bPurgeData)
            {
                strMsg = null;
                vim.UpdateRepositoryIndexStatusMessage(ispWorkRequest.RepID, "Purging indexed data...", out strMsg);

                if (repConn != null)
                {
                    // The cache location appears in logs as its directory in brackets, or not at
                    // all when unknown.
                    string strSubFolderDisplayText = repConn.RepositoryDataCacheLocation();
                    if (strSubFolderDisplayText == null)
                        strSubFolderDisplayText = string.Empty;
                    string strCacheLocation = strSubFolderDisplayText;
                    if (strSubFolderDisplayText.Length > 0)
                        strSubFolderDisplayText = string.Format("[{0}] ", Path.GetDirectoryName(strSubFolderDisplayText));

                    SimpleLogger.Log.WriteLine(null, "Removing client repository cache subfolder from disk {0}used while indexing repository \"{1}\".", strSubFolderDisplayText, ispWorkRequest.RepID);
                    // Logout comes before ResetRepositoryData. A connection that is then no longer
                    // LoggedIn is removed from the manager.
                    repConn.ClientInstance.Logout();

                    // ResetRepositoryData reports whether the cache was removed. On failure, the
                    // log names the folder to remove by hand when it is known.
                    bool bRemoved = repConn.ResetRepositoryData();
                    if (repConn.ClientInstance != null && repConn.ClientInstance.ConnectionStateType != ConnectionStateType.LoggedIn)
                    {
                        vim.RemoveRepositoryConnection(repConn);
                        repConn = null;
                    }

                    string strLogMsg = null;
                    if (bRemoved)
                    {
                        strLogMsg = "Client repository cache for repository \"{0}\" has been removed.";
                    }
                    else
                    {
                        strLogMsg = "Failed to remove client repository cache for repository \"{0}\"." +
                            (strSubFolderDisplayText.Length > 0 ? string.Format("The sub-folder directory ({0}) will need to be removed manually.", strCacheLocation) : string.Empty);
                    }

                    SimpleLogger.Log.WriteLine(null, strLogMsg, ispWorkRequest.RepID);
                }

                SimpleLogger.Log.WriteLine(null, "Purging indexing data stored in the database for repository \"{0}\".", ispWorkRequest.RepID);
                vim.DeleteRepositoryIndexInfo(ispWorkRequest.RepID);
                SimpleLogger.Log.WriteLine(null, "Indexing data stored in the database for repository \"{0}\" has been purged.", ispWorkRequest.RepID);
            }
            else
            {
                strMsg = "Find in Files is Off...";
                vim.UpdateRepositoryIndexStatus(ispWorkRequest.RepID, RepositoryIndexInfo.RepositoryIndexStatus.Off, false, strMsg, -1L);
            }

            vim.ClearRepositoryProcessingErrors(ispWorkRequest.RepID);
            SimpleLogger.Log.WriteLine(null, "Unless errors are recorded in the log file, indexing for repository id \"{0}\" Find in Files capabilities has now been turned off.{1}",
                ispWorkRequest.RepID, bPurgeData ? " Also, unless indicated, the Index data has also been purged from the database as well as removed from disk." : string.Empty);

            vim.ChangeStateAndRemoveWorkRequestFromList(ispWorkRequest, IndexServiceProcessWorkRequestBase.RequestState.COMPLETE);
        }

        /// <summary>
        /// Marks the repository DisabledAndSuspended, passing the request's PurgeData with the
        /// status. It then clears processing errors and completes the request; no connection is
        /// used.
        /// </summary>
        private void HandleRequest_SuspendIndex(VaultIndexManager vim, IndexServiceProcessWorkRequestBase ispWorkRequest)
        {
            vim.ChangeStateWorkRequest(ispWorkRequest, IndexServiceProcessWorkRequestBase.RequestState.PROCESSING);

            string strMsg = "Find in Files has been suspended...";
            vim.UpdateRepositoryIndexStatus(ispWorkRequest.RepID, RepositoryIndexInfo.RepositoryIndexStatus.DisabledAndSuspended, (ispWorkRequest as IndexServiceChangeState).PurgeData, strMsg, -1L);
            vim.ClearRepositoryProcessingErrors(ispWorkRequest.RepID);
            vim.ChangeStateAndRemoveWorkRequestFromList(ispWorkRequest, IndexServiceProcessWorkRequestBase.RequestState.COMPLETE);
        }

        /// <summary>
        /// Prepares a queued update request and returns whether its folder walk may start. It
        /// rejects a target TxID older than the local tree or the stored LastTxID, and realigns a
        /// tree whose revision differs from LastTxID. It then fetches the delta from the tree's
        /// revision to the target, sorts the touched files against the old tree, applies the delta,
        /// counts references against the new tree and queues the root walker. Failures record an
        /// error and mostly complete the request here.
        /// </summary>
        private bool HandleRequest_UpdateIndex_Initialize(VaultIndexManager vim, PluginRepositoryConnection repConn, IndexServiceUpdateIndexData updtIndexData)
        {
            bool bOkToProcess = true;

            RepositoryIndexInfo cachedRepIndSettings = null;
            int nStatus = vim.GetRepositoryIndexSettings(repConn.Repository.RepID, out cachedRepIndSettings);
            if (nStatus == (int)VaultReturnCodes.VaultReturnCode.SuccessType)
            {
                // Example: a tree at revision 120 with LastTxID 118 rejects a request for TxID
                // 119, because 119 < 120. The request is not removed here; the caller's cancel
                // path removes it.
                if (updtIndexData.TxID < repConn.Repository.RevID || (cachedRepIndSettings.LastTxID > 0 && updtIndexData.TxID < cachedRepIndSettings.LastTxID))
                {
                    nStatus = (int)VaultReturnCodes.VaultReturnCode.RepositoryVersionDoesNotExist;
                    bOkToProcess = false;
                    vim.UpdateRepositoryIndexStatus(updtIndexData.RepID, RepositoryIndexInfo.RepositoryIndexStatus.Failure, false,
                        string.Format("Indexing Service tried to process an TxID \"{0}\", which is invalid.  [Error: {1}].  The Index Service disabled indexing as an index rebuild may be required. Please contact DorlaRen Technical Support.", updtIndexData.TxID, (int)VaultReturnCodes.VaultReturnCode.RepositoryVersionDoesNotExist),
                        updtIndexData.TxID);
                    SimpleLogger.Log.WriteLine(null, "The Indexing service tried to process TxID \"{0}\" for repository \"{1}\".  However, the cached repository has a revision of \"{2}\" and the txid from indexedrepositories in the datbase has a revision of \"{3}\". The Index Service disabled indexing in this repository as an index rebuild may be required. Please contact DorlaRen Technical Support.", updtIndexData.TxID, updtIndexData.RepID, repConn.Repository.RevID, cachedRepIndSettings.LastTxID);
                }
            }

            if (nStatus == (int)VaultReturnCodes.VaultReturnCode.SuccessType)
            {
                // Only an index that is On, with a LastTxID that is 0 or differs from the tree's
                // revision, needs realigning. A LastTxID of 0 cannot be realigned and is reported
                // as an unknown state.
                if (cachedRepIndSettings.IndexStatus == RepositoryIndexInfo.RepositoryIndexStatus.On &&
                    (cachedRepIndSettings.LastTxID != repConn.Repository.RevID || cachedRepIndSettings.LastTxID == 0)
                   )
                {
                    if (cachedRepIndSettings.LastTxID != 0)
                    {
                        SimpleLogger.Log.WriteLine(null, "During a work request UPDATE, it was determined the cached tree for repository \"{0}\" was not synchronized to the database.  Attempting to retrieve the tree cache for tx revision: {1}.", updtIndexData.RepID, cachedRepIndSettings.LastTxID);
                        nStatus = UpdateRepositoryTreeStructure(vim, repConn, cachedRepIndSettings.LastTxID);
                        if (nStatus == (int)VaultReturnCodes.VaultReturnCode.SuccessType)
                        {
                            try
                            {
                                // The realigned tree is saved to the cache; save errors are
                                // ignored.
                                repConn.Repository.Serialize((int)VaultDownloadFileType.VaultDownloadFileBaseType, true, false);
                                SimpleLogger.Log.WriteLine("refresh", "PluginRepositoryConnection::Update finished and was saved.");
                            }
                            catch { }
                        }
                        else
                        {
                            vim.AddRepositoryProcessingError(updtIndexData.RepID, IndexServiceRepositoryProcessingError.ProcessingErrorType.UPDATING, nStatus);
                            SimpleLogger.Log.WriteLine(null, "During an UPDATE work request, the Index Server encountered a failure and could not retrieve a client side repository: {0}.  Find in Files Indexing for repository \"{1}\" ({2}) will be out of date.",
                                    VaultLib.SoapExceptions.GetSoapExceptionMessage(nStatus), repConn.Repository.RepName, updtIndexData.RepID);
                            vim.ChangeStateAndRemoveWorkRequestFromList(updtIndexData, IndexServiceProcessWorkRequestBase.RequestState.COMPLETE);
                            bOkToProcess = false;
                        }
                    }
                    else
                    {
                        SimpleLogger.Log.WriteLine(null, "During an UPDATE work request, it was detected the database is in an unknown state.  Find in Files Indexing for repository \"{0}\" ({1}) will be out of date.", repConn.Repository.RepName, updtIndexData.RepID);
                        nStatus = (int)VaultReturnCodes.VaultReturnCode.RepositoryVersionDoesNotExist;
                        vim.AddRepositoryProcessingError(updtIndexData.RepID, IndexServiceRepositoryProcessingError.ProcessingErrorType.UPDATING, nStatus);
                        vim.ChangeStateAndRemoveWorkRequestFromList(updtIndexData, IndexServiceProcessWorkRequestBase.RequestState.COMPLETE);
                        bOkToProcess = false;
                    }
                }
            }
            else if (bOkToProcess)
            {
                // Reached only when the settings lookup itself failed; a rejected TxID has already
                // set bOkToProcess to false and skips this.
                vim.AddRepositoryProcessingError(updtIndexData.RepID, IndexServiceRepositoryProcessingError.ProcessingErrorType.UPDATING, nStatus);
                SimpleLogger.Log.WriteLine(null, "During an UPDATE work request, an error occurred looking up the repository index settings: {0}.  Find in Files Indexing for repository \"{1}\" ({2}) will be out of date.",
                                   VaultLib.SoapExceptions.GetSoapExceptionMessage(nStatus), repConn.Repository.RepName, updtIndexData.RepID);
                vim.ChangeStateAndRemoveWorkRequestFromList(updtIndexData, IndexServiceProcessWorkRequestBase.RequestState.COMPLETE);
                bOkToProcess = false;
            }

            if (bOkToProcess)
            {
                long returnedRevision = 0;
                VaultRepositoryDelta delta = null;
                VaultDateTime updatedRepositoryStructureGetLastCheck = VaultDate.EmptyDate();

                try
                {
                    SimpleLogger.Log.WriteLine("pluginindexdebug", "Work Request is calling GetRepositoryStructure({0}, {1})", repConn.Repository.RepID, repConn.Repository.RevID);
                    // Asks the server for the delta from the tree's revision to the target TxID.
                    // The call passes the last-check time and receives the revision reached and
                    // the updated check time.
                    repConn.ClientInstance.Connection.GetRepositoryStructure(repConn.Repository.RepID, repConn.Repository.RevID, updtIndexData.TxID, true, ref returnedRevision, repConn.Repository.RepositoryStructureGetLastCheck, ref updatedRepositoryStructureGetLastCheck, ref delta);
                    SimpleLogger.Log.WriteLine("pluginindexdebug", "Work Request's call to GetRepositoryStructure returned: returnedRevision {0}, delta not null: {1}", returnedRevision, delta != null);
                }
                catch (Exception ex)
                {
                    // Any exception stops the update. A SoapException supplies its own status
                    // code; otherwise UnknownErrorType is recorded.
                    nStatus = (int)VaultReturnCodes.VaultReturnCode.UnknownErrorType;
                    if (ex is SoapException)
                    {
                        nStatus = VaultConnection.GetSoapExceptionStatusCodeInt(ex);
                    }

                    vim.AddRepositoryProcessingError(updtIndexData.RepID, IndexServiceRepositoryProcessingError.ProcessingErrorType.UPDATING, nStatus);
                    SimpleLogger.Log.WriteLine(null, string.Format("During a work request UPDATE, the call to GetRepositoryStructure({0}, {1}) threw an exception.  The Find in Files index is out of date.",
                        repConn.Repository.RepID, repConn.Repository.RevID), ex);
                    bOkToProcess = false;
                    // 1011: the server holds no session for this login (it restarted). Logged out, the
                    // connection leaves the depot, and the update is queued again to log in anew.
                    if (nStatus == 1011)
                    {
                        repConn.ClientInstance.Logout();
                        vim.EnqueueEndTxEvent(updtIndexData.RepID, updtIndexData.TxID);
                    }
                }

                if (bOkToProcess && delta != null)
                {
                    // Sorting the files must come before Repository.Update, because it reads the
                    // client tree from before the change to map file IDs to their ObjVerIDs.
                    GetObjVerIDsofAddDelModRenForDeltaItems(repConn, delta, ref updtIndexData);

                    try
                    {
                        SimpleLogger.Log.WriteLine("refresh", "Applying server delta to the server-synched repository");
                        // The delta is applied to the in-memory tree. The check time and the delta
                        // are stored only if that succeeds, and the caller rolls the tree back to
                        // the stored delta's BaseRevision on failure.
                        repConn.Repository.Update(delta, false);
                        repConn.Repository.RepositoryStructureGetLastCheck = updatedRepositoryStructureGetLastCheck;
                        updtIndexData.RepositoryDelta = delta;
                    }
                    catch (Exception ex_repository_update)
                    {
                        SimpleLogger.Log.WriteLine(null, "During a work request UPDATE, the Repository.Update or Repository.Serialize calls threw an exception.", ex_repository_update);
                        bOkToProcess = false;
                    }

                    if (bOkToProcess)
                    {
                        try
                        {
                            // Save errors are ignored; the in-memory tree already holds the new
                            // revision.
                            repConn.Repository.Serialize((int)VaultDownloadFileType.VaultDownloadFileBaseType, true, false);
                            SimpleLogger.Log.WriteLine("refresh", "PluginRepositoryConnection::Update finished and was saved.");
                        }
                        catch { }

                        // Counting runs on the updated tree. SwapModifiedObjVerIDs is then applied
                        // to the modified set before the walk uses it.
                        GetFileObjVerIDCountsForRepositoryItems(repConn, ref updtIndexData);
                        updtIndexData.SwapModifiedObjVerIDs();

                        // The walk starts with the delta root paired with the client root.
                        updtIndexData.EnqueueFolder(new DeltaFolderClientFolderWalker(delta.Root, repConn.Repository.Root as PluginFolder));
                        vim.ChangeStateWorkRequest(updtIndexData, IndexServiceProcessWorkRequestBase.RequestState.PROCESSING);
                    }
                }
            }
            return bOkToProcess;
        }

        /// <summary>
        /// Runs one step of an update request. After initializing a queued request, each call
        /// dequeues one walker. It refreshes the folder's cached file list if the on-disk header is
        /// invalid, fetches and parses the folder's added and changed files, queues subfolders and
        /// reports more work. Once no walker is left, each call purges one deleted-ID list from the
        /// index; when none remain, LastTxID is set to the tree's revision and the request
        /// completed. A failed initialization cancels the request and rolls the tree back.
        /// </summary>
        private void HandleRequest_UpdateIndex(VaultIndexManager vim, bool bLoggingFileList, PluginRepositoryConnection repConn, IndexServiceProcessWorkRequestBase ispWorkRequest, out bool bMoreWorkToDo)
        {
            bMoreWorkToDo = false;
            IndexServiceUpdateIndexData updtIndexData = ispWorkRequest as IndexServiceUpdateIndexData;
            bool bOkToProcess = true;

            // Is this a Resume or New Request - Initialize if it's new
            if (ispWorkRequest.State == IndexServiceProcessWorkRequestBase.RequestState.QUEUED)
            {
                bOkToProcess = HandleRequest_UpdateIndex_Initialize(vim, repConn, updtIndexData);
            }

            bool bIsDeleteRequest = false;
            lock (ispWorkRequest)
            {
                bIsDeleteRequest = (ispWorkRequest.DeleteStateChangeRequest != null);
            }

            if (bOkToProcess && !bIsDeleteRequest)
            {
                DeltaFolderClientFolderWalker dfwk = updtIndexData.DequeueFolderWalker();
                if (dfwk != null && dfwk.DeltaFolder != null && dfwk.ClientFolder != null)
                {
                    // When no set holds anything there is nothing to fetch, and control drops to
                    // the deleted-ID phase.
                    if (updtIndexData.ModifiedObjVerIDsHash.Count > 0 || updtIndexData.DeletedObjVerIDsHash.Count > 0 || updtIndexData.AddedObjVerIDsHash.Count > 0)
                    {
                        if (bLoggingFileList)
                            SimpleLogger.Log.WriteLine("pluginindexdebugfile", "Inspecting folder \"{0}\"", dfwk.ClientFolder.FullPath);

                        if (dfwk.DeltaFolder.Files != null)
                        {
                            // Only a folder with a non-Added file change gets its cache file
                            // checked.
                            bool bDeltaHasChanged = false;
                            foreach (VaultFileDelta fileDelta in dfwk.DeltaFolder.Files)
                            {
                                if (fileDelta.Change != VaultChangeType.Added)
                                {
                                    bDeltaHasChanged = true;
                                    break;
                                }
                            }

                            if (bDeltaHasChanged)
                            {
                                string strFilename = repConn.Repository.Cache.GetFileListCacheAbsoluteFilename(dfwk.ClientFolder.FileListCacheFilename);
                                // A refresh is taken as needed until a readable cache file with a
                                // valid header shows otherwise; a missing file or an exception
                                // keeps it needed.
                                bool bRefreshFileListFromServer = true;

                                // A check to see if the on disk client cache is out of sync with the data in memory.
                                try
                                {
                                    if (File.Exists(strFilename))
                                    {
                                        // ReadWrite sharing lets the check open the cache file
                                        // while others have it open.
                                        using (FileStream fileStream = new FileStream(strFilename, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                                        {
                                            bRefreshFileListFromServer = !dfwk.ClientFolder.OpenFileHasValidFileListCacheHeader(fileStream, false, true);
                                        }
                                    }
                                }
                                catch (Exception exl)
                                {
                                    SimpleLogger.Log.WriteLine(null, string.Format("Encountered an exception checking the validity of the cache file for folder \"{0}\" ({1}).", dfwk.ClientFolder.FullPath, strFilename != null ? strFilename : string.Empty), exl);
                                }

                                if (bRefreshFileListFromServer)
                                {
                                    SimpleLogger.Log.WriteLine(null, "Upon processing changes in {0}, the index server detected a corruption in the client cache file \"{1}\". The Find in Files Index server will attempt to refresh index data from the server, and some files may now be out of sync.  You may need to delete and purge the index, and then turn Find in Files indexing back on for repository {2} to search on that missing data.",
                                        dfwk.ClientFolder.FullPath, strFilename != null ? strFilename : "(empty)", repConn.Repository != null ? repConn.Repository.RepName : "UNKNOWN REPOSITORY");

                                    VaultFolderDelta folderFresh = null;
                                    int nStatusFresh = (int)VaultReturnCodes.VaultReturnCode.UnknownErrorType;
                                    try
                                    {
                                        // The folder's entries are fetched at the client folder's
                                        // version; any exception leaves the status at
                                        // UnknownErrorType.
                                        nStatusFresh = repConn.ClientInstance.GetFolderEntries(dfwk.ClientFolder.ID, dfwk.ClientFolder.Version, out folderFresh);
                                    }
                                    catch { }

                                    if (nStatusFresh == (int)VaultReturnCodes.VaultReturnCode.SuccessType)
                                    {
                                        // The in-memory and on-disk caches are cleared before the
                                        // server's list is written.
                                        dfwk.ClientFolder.ResetFileListCache();
                                        if (File.Exists(strFilename))
                                        {
                                            try
                                            {
                                                File.Delete(strFilename);
                                            }
                                            catch { }
                                        }

                                        if (folderFresh.Files != null)
                                        {
                                            try
                                            {// Add an entry to the client cache that updates the server's copy.
                                                // Subfolders are stripped so only the file list is
                                                // updated. The list is marked busy around the update
                                                // and released in the finally.
                                                folderFresh.Folders = null;
                                                dfwk.ClientFolder.SetFileListBusy(true);
                                                dfwk.ClientFolder.UpdateFileList(folderFresh, repConn.Repository);
                                            }
                                            catch (Exception exl5)
                                            {
                                                SimpleLogger.Log.WriteLine(null, string.Format("HandleRequest_UpdateIndex - The client cache file for {0} ({1}) encountered an exception. The file list from the server failed to update the cache.  The Index for any files in this folder will not be found.  You may need to delete and purge the index, and then turn Find in Files indexing back on for repository {2}.",
                                                    dfwk.ClientFolder.FullPath, strFilename != null ? strFilename : "(empty)", repConn.Repository != null ? repConn.Repository.RepName : "UNKNOWN REPOSITORY"), exl5);
                                            }
                                            finally
                                            {
                                                dfwk.ClientFolder.SetFileListBusy(false);
                                            }
                                        }
                                        else
                                        {// The folder exists, but there are no files.
                                            if (File.Exists(strFilename))
                                            {
                                                try
                                                {
                                                    File.Delete(strFilename);
                                                }
                                                catch { }
                                            }
                                            // With no files on the server, the cache file is
                                            // deleted and the folder keeps no cache filename.
                                            dfwk.ClientFolder.FileListCacheFilename = null;
                                        }
                                    }
                                    else
                                    {
                                        SimpleLogger.Log.WriteLine(null, "HandleRequest_UpdateIndex - The attempt to refresh the client cache file for {0} ({1}) returned code \"{2}\".  The file list from the server failed to update the cache.  The Index for any files in this folder will not be found.  You may need to delete and purge the index, and then turn Find in Files indexing back on for repository {3}.",
                                            dfwk.ClientFolder.FullPath, strFilename != null ? strFilename : "(empty)", nStatusFresh, repConn.Repository != null ? repConn.Repository.RepName : "UNKNOWN REPOSITORY");
                                    }
                                }
                            }
                        }

                        // Prep a folder holding the changed files for retrieval and parsing.
                        if (dfwk.DeltaFolder.Files != null && dfwk.DeltaFolder.Files.Length > 0)
                        {
                            // A detached copy of the client folder carries only the delta's
                            // non-deleted files that are found in the cached list, so
                            // PrepareFileListForGet and the fetch see just the changed files.
                            // Deleted files have nothing to parse, and files missing from the list
                            // are skipped.
                            PluginFolder f = new PluginFolder(null);
                            f.ID = dfwk.ClientFolder.ID;
                            f.Name = dfwk.ClientFolder.Name;
                            f.ObjVerID = dfwk.ClientFolder.ObjVerID;
                            f.PinFromObjVerID = dfwk.ClientFolder.PinFromObjVerID;
                            f.Version = dfwk.ClientFolder.Version;
                            f.Parent = dfwk.ClientFolder.Parent;

                            try
                            {
                                VaultClientFileColl fileList = dfwk.ClientFolder.GetFileList(true);
                                if (fileList != null && fileList.Count > 0)
                                {
                                    foreach (VaultFileDelta fileDelta in dfwk.DeltaFolder.Files)
                                    {
                                        if (fileDelta.Change != VaultChangeType.Deleted)
                                        {
                                            VaultClientFile fileClient = fileList.Get(fileDelta.ID);
                                            if (fileClient != null)
                                            {
                                                f.Files.Add(fileClient);
                                            }
                                        }
                                    }
                                }
                            }
                            catch { }
                            finally
                            {
                                dfwk.ClientFolder.SetFileListBusy(false);
                            }

                            SortedList<VaultClientFile, VaultClientFile> listFilesToFetch = new SortedList<VaultClientFile, VaultClientFile>(new VaultClientFileBundleComparer());
                            PrepareFileListForGet(vim, repConn.Repository, f, ref listFilesToFetch);

                            lock (ispWorkRequest)
                            {
                                bIsDeleteRequest = (ispWorkRequest.DeleteStateChangeRequest != null);
                            }


                            if (!bIsDeleteRequest && listFilesToFetch.Count > 0)
                            {
                                string strTempThreadPath = string.Empty;
                                string strTempFolderPath = string.Empty;
                                string strTempPath = string.Empty;
                                bool bOk = GenerateTempDirPathNames(vim, f.ID, out strTempThreadPath, out strTempFolderPath, out strTempPath);
                                if (bOk)
                                {
                                    // The modified set is passed so that each modified file can
                                    // load the line hashes of its other version.
                                    GetAndProcessFolderFileList(vim, bLoggingFileList, repConn, updtIndexData.ModifiedObjVerIDsHash, f, dfwk.ClientFolder.FullPath, listFilesToFetch, strTempThreadPath, strTempFolderPath, strTempPath);
                                }
                                else
                                {
                                    SimpleLogger.Log.WriteLine(null, "The folder ({0}) could not be retrieved as the temp working location could not be created on disk.", dfwk.ClientFolder.FullPath);
                                }
                            }
                        }

                        lock (ispWorkRequest)
                        {
                            bIsDeleteRequest = (ispWorkRequest.DeleteStateChangeRequest != null);
                        }

                        if (bIsDeleteRequest)
                            goto HANDLE_DELETE_ERROR;

                        // Subfolders are queued unless deleted, and only when found in the updated
                        // client tree.
                        if (dfwk.DeltaFolder.Folders != null)
                        {
                            foreach (VaultFolderDelta fd in dfwk.DeltaFolder.Folders)
                            {
                                if (fd.Change != VaultChangeType.Deleted)
                                {
                                    PluginFolder f = dfwk.ClientFolder.Folders.Get(fd.ID) as PluginFolder;
                                    if (f != null)
                                    {
                                        updtIndexData.EnqueueFolder(new DeltaFolderClientFolderWalker(fd, f));
                                    }
                                }
                            }
                        }
                        // The connection goes back to the depot before more work is reported.
                        if (repConn != null)
                        {
                            vim.ReturnRepositoryConnectionToDepot(repConn);
                            repConn = null;
                        }
                        bMoreWorkToDo = true;
                        goto DONE;
                    }
                }

                lock (ispWorkRequest)
                {
                    bIsDeleteRequest = (ispWorkRequest.DeleteStateChangeRequest != null);
                }

                if (!bIsDeleteRequest)
                {
                    // Lists are taken one per call; a null list means all have been handled.
                    List<long> objverids = updtIndexData.GetNextDeletedObjVerIDList();
                    if (objverids == null)
                    {// All Data Depleted
                        // LastTxID
                        vim.UpdateRepositoryLastTxID(ispWorkRequest.RepID, repConn.Repository.RevID);
                        // LastTxID becomes the tree's revision only after every folder and every
                        // deleted list has been handled.
                        vim.ClearRepositoryProcessingErrors(updtIndexData.RepID);
                        vim.ChangeStateAndRemoveWorkRequestFromList(ispWorkRequest, IndexServiceProcessWorkRequestBase.RequestState.COMPLETE);

                        lock (ispWorkRequest)
                        {
                            bIsDeleteRequest = (ispWorkRequest.DeleteStateChangeRequest != null);
                        }
                    }
                    else
                    {
                        List<long> deletedObjVerIDs = new List<long>();
                        foreach (long lId in objverids)
                        {
                            // An ObjVerID is purged only when its count is 0, meaning no file in
                            // the updated tree still uses it; IDs missing from the table are kept.
                            int nCount = -1;
                            if (updtIndexData.DeletedObjVerIDsHash.TryGetValue(lId, out nCount) && nCount == 0)
                            {
                                deletedObjVerIDs.Add(lId);
                            }
                        }

                        if (deletedObjVerIDs.Count > 0)
                        {
                            vim.DelIndexDataByObjVerIDs(updtIndexData.RepID, deletedObjVerIDs);
                        }
                    }
                    bMoreWorkToDo = true;
                }
            }

        // Normal completion and early exits both reach this point; a pending delete takes priority
        // over both success and failure.
        DONE:
            if (bIsDeleteRequest)
                goto HANDLE_DELETE_ERROR;

            if (bOkToProcess)
                return;

            // Roll back the changes issued against the repository in memory
            vim.ChangeStateAndRemoveWorkRequestFromList(ispWorkRequest, IndexServiceProcessWorkRequestBase.RequestState.CANCEL);
            // On failure the request is cancelled. If a delta was applied and the tree has moved
            // off its BaseRevision, the tree is rebuilt at that revision; a failed rebuild records
            // an UPDATING error.
            if (updtIndexData.RepositoryDelta != null && repConn.Repository.RevID != updtIndexData.RepositoryDelta.BaseRevision)
            {
                int nStatus = UpdateRepositoryTreeStructure(vim, repConn, updtIndexData.RepositoryDelta.BaseRevision);
                if (nStatus != (int)VaultReturnCodes.VaultReturnCode.SuccessType)
                {
                    SimpleLogger.Log.WriteLine(null, "Within an UPDATE work request failure, an error occurred retrieving the OLD tree revision for repository: {0}.  Find in Files Indexing for repository \"{1}\" ({2}) will be out of date.",
                                    VaultLib.SoapExceptions.GetSoapExceptionMessage(nStatus), repConn.Repository.RepName, updtIndexData.RepID);
                    vim.AddRepositoryProcessingError(updtIndexData.RepID, IndexServiceRepositoryProcessingError.ProcessingErrorType.UPDATING, nStatus);
                    vim.ChangeStateAndRemoveWorkRequestFromList(updtIndexData, IndexServiceProcessWorkRequestBase.RequestState.COMPLETE);
                    nStatus = (int)VaultReturnCodes.VaultReturnCode.RepositoryVersionDoesNotExist;
                }
            }

            return;

        // The delete request's PurgeExistingData is copied into PurgeData, which
        // HandleRequest_DeleteIndex reads.
        HANDLE_DELETE_ERROR:
            (ispWorkRequest as IndexServiceChangeState).PurgeData = ispWorkRequest.DeleteStateChangeRequest.PurgeExistingData;
            HandleRequest_DeleteIndex(vim, repConn, ispWorkRequest);
            bMoreWorkToDo = false;
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Entry point for one work step. o must be an object array holding the manager, the
        /// request and the repository connection, in that order; the single object parameter
        /// matches the WaitCallback shape. Whether more work remains is reported to the manager
        /// after the worker is returned to the pool.
        /// </summary>
        public void ProcessWorkRequest(object o)
        {
            object[] p = (object[])o;
            // The enabled state of the pluginindexdebugfile class is read once and passed down, so
            // file-level logging stays fixed for the whole step.
            bool bLoggingFileList = SimpleLogger.Log.IsClassEnabled("pluginindexdebugfile");
            bool bMoreWorkToDo = false;

            VaultIndexManager vim = p[0] as VaultIndexManager;

            IndexServiceProcessWorkRequestBase ispWorkRequest = p[1] as IndexServiceProcessWorkRequestBase;

            PluginRepositoryConnection repConn = p[2] as PluginRepositoryConnection;

            // An operation not listed here does nothing beyond the release steps below.
            switch (ispWorkRequest.Operation)
            {
                case IndexServiceProcessWorkRequestBase.ChangeStateOperation.UPDATE_INDEX:
                    HandleRequest_UpdateIndex(vim, bLoggingFileList, repConn, ispWorkRequest, out bMoreWorkToDo);
                    break;

                case IndexServiceProcessWorkRequestBase.ChangeStateOperation.CREATE_INDEX:
                    HandleRequest_CreateIndex(vim, bLoggingFileList, repConn, ispWorkRequest, out bMoreWorkToDo);
                    break;

                case IndexServiceProcessWorkRequestBase.ChangeStateOperation.DELETE_INDEX:
                    HandleRequest_DeleteIndex(vim, repConn, ispWorkRequest);
                    break;

                case IndexServiceProcessWorkRequestBase.ChangeStateOperation.SUSPEND_INDEX:
                    HandleRequest_SuspendIndex(vim, ispWorkRequest);
                    break;
            }

            if (repConn != null)
            {
                // Return the Repository to the Pool here.  The pool will allow other threads to use the connection, or to
                // log it out entirley.
                vim.ReturnRepositoryConnectionToDepot(repConn);
                repConn = null;
            }

            // This must happen last otherwise there is a race condition when trying to remove and re-enqueue the same repo.
            vim.ReturnProcessWorkerThreadToPool(this);

            // Release the request from this thread, passing whether more work remains for it.
            vim.ChangeWorkRequestCurrentThread(ispWorkRequest, null, bMoreWorkToDo);
        }

        #endregion Public Methods
    }
}
