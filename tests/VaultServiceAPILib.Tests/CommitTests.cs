/*
 * Runs whole commits through the transaction engine against a SQL Server database, then checks the
 * saved trees and the transaction details. Each fact opens a connection and creates a uniquely
 * named repository. It then calls Commit once per transaction. Commit loads the latest tree, opens
 * an SCC transaction inside a database transaction, lets the caller's requests change a reference
 * copy, saves the copy against the base and commits. Tree reloads the stored tree, so a fact can
 * compare what it committed with what the database holds. The constructor sets up shared
 * application state through TestServer.Init and makes a temporary folder for uploads, which
 * Dispose removes.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;
using VaultServiceSQL;
using Xunit;

// Commits through the engine as EndTx does, against the SQL Server stand-in that tests/run.sh starts
// (stubs/SqlServer); without it these tests fail, as VaultServiceSQL.Tests' database tests do.
public class CommitTests : IDisposable
{
    /// <summary>
    /// The port comes from SQLSERVER_PORT when it is set, otherwise 1433.
    /// </summary>
    static readonly string ConnString = "Server=127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433") + ";Database=sgvault;User ID=sa;Password=x";
    /// <summary>
    /// xUnit builds a new instance for each fact, so each fact gets its own upload folder.
    /// </summary>
    readonly string _dir = Path.Combine(Path.GetTempPath(), "commit-" + Guid.NewGuid().ToString("N"));

    public CommitTests()
    {
        // Must run before any engine call, because the engine reads its resources, settings and
        // tree manager from application state. Init does its work once per process.
        TestServer.Init();
        Directory.CreateDirectory(_dir);
    }

    public void Dispose()
    {
        Directory.Delete(_dir, true);
    }

    static VaultSqlConn Open()
    {
        // The database layer's strings come from the embedded resources of the VaultServiceSQL
        // assembly.
        ResourceManager rm = new ResourceManager("VaultServiceSQL.StringResources.VaultServiceDB", Assembly.Load("VaultServiceSQL"));
        VaultSqlConn conn = VaultSqlBase.CreateSqlConnection(ConnString, 30, rm);
        conn.OpenConn();
        return conn;
    }

    static VaultRepository Tree(VaultSqlConn conn, int nRepID)
    {
        VaultRepositoryInfo info = new VaultRepositoryInfo();
        // The latest revision is read first, and the tree is then loaded at that RevID.
        Assert.Equal(0, VaultSqlSCC.GetLatestRepositoryInfo(conn, nRepID, ref info));
        VaultRepository rep = null;
        VaultSqlSCC.GetRepositoryTree(conn, nRepID, info.RevID, true, ref rep);
        return rep;
    }

    // one transaction as EndTx runs it: the requests on a copy of the tree, then SaveRepository
    static void Commit(VaultSqlConn conn, int nRepID, Func<VaultTransactionContainer, int> requests)
    {
        // The base tree is loaded before the database transaction begins. It stays the
        // before-state that SaveRepository is given beside the changed copy.
        VaultRepository rep = Tree(conn, nRepID);
        Assert.True(conn.BeginTransaction());
        long nTxID = 0;
        VaultDateTime dtBegin = VaultDateTime.Now;
        // Opens the transaction as user 1. The new transaction ID and begin time come back by ref,
        // and the container carries them to every request.
        Assert.Equal(0, VaultSqlSCC.OpenSCCTransaction(conn, 1, nRepID, "test", false, ref nTxID, ref dtBegin));
        VaultTransactionContainer c = new VaultTransactionContainer();
        c.SQLConn = conn;
        c.TxID = nTxID;
        c.UserID = 1;
        c.Hostname = "host";
        c.dtBeginTx = dtBegin;
        c.IntermediateTx = new VaultIntTx();
        // The requests work on this copy. ReferenceCopy is tied to the transaction ID and to the
        // container's NewParentPaths.
        c.Rep = rep.ReferenceCopy(nTxID, c.NewParentPaths);

        // Each request lambda passes the previous status into the next request and returns the
        // last one. A nonzero status fails the assertion here, before anything is saved, so the
        // database transaction is never committed.
        Assert.Equal(0, requests(c));
        Assert.Equal(0, VaultServiceAPI.SaveRepository(c, rep, c.Rep));
        Assert.Equal(0, VaultSqlSCC.CloseSCCTransaction(conn, 1, nRepID, nTxID));
        Assert.True(conn.CommitTransaction());
    }

    /// <summary>
    /// Builds a request of any VaultRequestItem type with only its path set; callers fill in the
    /// other fields.
    /// </summary>
    static T Req<T>(string path) where T : VaultRequestItem, new()
    {
        T r = new T();
        r.ItemPath = path;
        return r;
    }

    static int AddRepository(VaultSqlConn conn)
    {
        // Eight hex digits of a GUID keep names apart when the facts run again against the same
        // database.
        string strRepName = "commit" + Guid.NewGuid().ToString("N").Substring(0, 8);
        Assert.Equal(0, VaultSqlSCC.AddRepository(conn, strRepName, 1, false));
        VaultRepositoryInfoColl reps = null;
        Assert.Equal(0, VaultSqlSCC.GetRepositories(conn, 1, 0, true, ref reps));
        int nRepID = 0;
        // The new ID is found by scanning the repository list for that name. It stays 0 if the
        // name is missing.
        foreach (VaultRepositoryInfo ri in reps)
            if (ri.RepName == strRepName)
                nRepID = ri.RepID;
        return nRepID;
    }

    // the upload of a new file (below _dir, named as strPath's file): the whole file as a delta against nothing, as clients send it
    VaultRequestAddFile Upload(string strPath, string strText)
    {
        // The file is named after the path's last segment: "$/src/a.txt" writes _dir/a.txt, which
        // the check-in fact later uses as its base. The empty file is the base for every full
        // delta.
        string strFile = Path.Combine(_dir, RepositoryPath.GetName(strPath)), strDelta = strFile + ".vcd", strEmpty = Path.Combine(_dir, "empty");
        File.WriteAllText(strFile, strText);
        File.WriteAllBytes(strEmpty, new byte[0]);
        using (FileStream fsBase = File.OpenRead(strEmpty))
        using (FileStream fsTarget = File.OpenRead(strFile))
        using (FileStream fsDelta = File.Create(strDelta))
            Assert.Equal(0, VaultDelta.DeltaCreate(fsBase, fsTarget, fsDelta));
        // The CRC is taken over the plain file, and the delta is checked against it before the
        // request is built.
        uint nCRC = new FileCRC32().GetCRC(strFile);
        Assert.Equal(0, VaultDelta.CheckCRCForAddFile(strDelta, nCRC));

        // The request names the delta as its uploaded file and carries the plain file's length and
        // CRC.
        VaultRequestAddFile af = Req<VaultRequestAddFile>(strPath);
        af.FileLength = new FileInfo(strFile).Length;
        af.FileCRC = nCRC;
        af.FileUploaded = true;
        af.UploadedFilename = strDelta;
        return af;
    }

    [Fact]
    public void ANewFileIsMergeableByTheRepositoryFileTypesInTheCommittedTreeAsInTheDatabase()
    {
        VaultSqlConn conn = Open();
        try
        {
            // a new repository takes the default settings' mergeable types, written as the admin page shows them ("*.txt")
            int nRepID = AddRepository(conn);
            VaultRepository repCommitted = null;
            Commit(conn, nRepID, c =>
            {
                c.TxItem = 1;
                // Each add gets its own TxItem number, and the first add's status is passed into
                // the second.
                int s = VaultTransaction.ProcessAddFile(0, Upload("$/a.txt", "text\n"), new VaultResponseAddFile(), c);
                c.TxItem = 2;
                // c.Rep is captured partway through the transaction. The loop below expects it to
                // hold b.dat as well.
                repCommitted = c.Rep;
                return VaultTransaction.ProcessAddFile(s, Upload("$/b.dat", "data\n"), new VaultResponseAddFile(), c);
            });
            VaultRepository repSaved = Tree(conn, nRepID);
            VaultFSObjects list;
            int pins;
            foreach (VaultRepository rep in new VaultRepository[] { repCommitted, repSaved })
            {
                // GetObjectsByPath lists the objects along the path with the root first, so index
                // 1 is the item right under $ and index 2 is one level deeper.
                Assert.Equal(0, rep.GetObjectsByPath("$/a.txt", out list, out pins));
                Assert.Equal(1, ((VaultFile)list[1]).Mergeable);
                Assert.Equal(0, rep.GetObjectsByPath("$/b.dat", out list, out pins));
                Assert.Equal(0, ((VaultFile)list[1]).Mergeable);
            }
        }
        finally
        {
            conn.CloseConn();
        }
    }

    [Fact]
    public void ADeletedFolderIsUndeletedAsAFolder()
    {
        VaultSqlConn conn = Open();
        try
        {
            // the undelete loads the folder back by the deleted object's type (its properties hold only branch/snapshot bits)
            int nRepID = AddRepository(conn);
            // Three separate commits: add the folder, delete it, undelete it.
            Commit(conn, nRepID, c => VaultTransaction.PreCheckProcessAddFolder(0, Req<VaultRequestAddFolder>("$/f"), true, new VaultResponseAddFolder(), c));
            Commit(conn, nRepID, c => VaultTransaction.PreCheckProcessDelete(0, Req<VaultRequestDelete>("$/f"), new VaultResponseDelete(), true, c));
            Commit(conn, nRepID, c => VaultTransaction.PreCheckProcessUndelete(0, Req<VaultRequestUndelete>("$/f"), true, c));
            VaultFSObjects list;
            int pins;
            Assert.Equal(0, Tree(conn, nRepID).GetObjectsByPath("$/f", out list, out pins));
            // The undeleted object must come back as a folder, not as a file.
            Assert.True(list[1].IsFolder());
        }
        finally
        {
            conn.CloseConn();
        }
    }

    [Fact]
    public void ASharedFileIsSharedInTheTreeLoadedFromTheDatabase()
    {
        VaultSqlConn conn = Open();
        try
        {
            // the tree the server loads (at its start, after a flush) knows the share, so it can be branched
            int nRepID = AddRepository(conn);
            VaultRequestAddFile af = Upload("$/docs/b.txt", "b\n");
            // The folder add's status feeds the file add, so both land in one transaction.
            Commit(conn, nRepID, c => VaultTransaction.ProcessAddFile(VaultTransaction.PreCheckProcessAddFolder(0, Req<VaultRequestAddFolder>("$/docs"), true, new VaultResponseAddFolder(), c), af, new VaultResponseAddFile(), c));
            VaultRequestShare sh = Req<VaultRequestShare>("$/docs/b.txt");
            sh.DestFolderPath = "$";
            Commit(conn, nRepID, c => VaultTransaction.PreCheckProcessShare(0, sh, true, c));
            // The branch works on a tree reloaded from the database after the share commit. After
            // it, the reloaded tree is expected to list no shared items.
            Commit(conn, nRepID, c => VaultTransaction.PreCheckProcessBranchOrSnapshot(0, "s", Req<VaultRequestBranch>("$/b.txt"), true, c));
            Assert.Empty(Tree(conn, nRepID).SharedItems);
        }
        finally
        {
            conn.CloseConn();
        }
    }

    [Fact]
    public void AddCheckInRenameMoveDelete_EachCommitIsInTheSavedTree()
    {
        VaultSqlConn conn = Open();
        try
        {
            int nRepID = AddRepository(conn);
            VaultRequestAddFile af = Upload("$/src/a.txt", "hello transaction\n");
            // These are the plain file and the empty base that Upload wrote for a.txt.
            string strFile = Path.Combine(_dir, "a.txt"), strEmpty = Path.Combine(_dir, "empty");
            Commit(conn, nRepID, c =>
            {
                c.TxItem = 1;
                int s = VaultTransaction.PreCheckProcessAddFolder(0, Req<VaultRequestAddFolder>("$/src"), true, new VaultResponseAddFolder(), c);
                c.TxItem = 2;
                return VaultTransaction.ProcessAddFile(s, af, new VaultResponseAddFile(), c);
            });

            VaultRepository rep = Tree(conn, nRepID);
            VaultFSObjects list;
            int pins;
            Assert.Equal(0, rep.GetObjectsByPath("$/src/a.txt", out list, out pins));
            Assert.Equal(af.FileLength, ((VaultFile)list[2]).FileLength);

            // a check-in: the delta from the stored version and the whole new file
            string strNew = Path.Combine(_dir, "a2.txt"), strFwd = Path.Combine(_dir, "a2.vcd"), strFull = Path.Combine(_dir, "a2full.vcd");
            File.WriteAllText(strNew, "hello transaction, second version\n");
            // The forward delta goes from the stored version to the new text. The full delta, from
            // the empty base, is sent alongside it as NewFullDeltaFileName.
            using (FileStream fsBase = File.OpenRead(strFile))
            using (FileStream fsTarget = File.OpenRead(strNew))
            using (FileStream fsDelta = File.Create(strFwd))
                Assert.Equal(0, VaultDelta.DeltaCreate(fsBase, fsTarget, fsDelta));
            using (FileStream fsBase = File.OpenRead(strEmpty))
            using (FileStream fsTarget = File.OpenRead(strNew))
            using (FileStream fsDelta = File.Create(strFull))
                Assert.Equal(0, VaultDelta.DeltaCreate(fsBase, fsTarget, fsDelta));
            VaultRequestCheckIn ci = Req<VaultRequestCheckIn>("$/src/a.txt");
            // ID and ObjVerID come from the tree just loaded and name the version that is checked
            // in over.
            ci.ID = list[2].ID;
            ci.ObjVerID = list[2].ObjVerID;
            ci.FileLength = new FileInfo(strNew).Length;
            ci.FileCRC = new FileCRC32().GetCRC(strNew);
            ci.FileUploaded = true;
            ci.UploadedFilename = strFwd;
            ci.NewFullDeltaFileName = strFull;
            Commit(conn, nRepID, c =>
            {
                c.TxItem = 1;
                int s = VaultTransaction.ProcessCheckIn(0, ci, new VaultResponseCheckIn(), c);
                // The check-in is expected to queue exactly one undo-checkout in the container.
                Assert.Single(c.UndoCheckouts);
                return s;
            });
            rep = Tree(conn, nRepID);
            Assert.Equal(0, rep.GetObjectsByPath("$/src/a.txt", out list, out pins));
            // One check-in after the add raises the version to 2.
            Assert.Equal(2, list[2].Version);
            Assert.Equal(ci.FileLength, ((VaultFile)list[2]).FileLength);

            // a rename, then a move and a delete that name the item by its old path
            Commit(conn, nRepID, c =>
            {
                VaultRequestRename rn = Req<VaultRequestRename>("$/src");
                rn.NewName = "lib";
                c.TxItem = 1;
                // TxItem numbers follow the request order. The move below still names
                // "$/src/a.txt" after the rename of $/src earlier in the same transaction.
                int s = VaultTransaction.PreCheckProcessRename(0, rn, true, c);
                c.TxItem = 2;
                s = VaultTransaction.PreCheckProcessAddFolder(s, Req<VaultRequestAddFolder>("$/dst"), true, new VaultResponseAddFolder(), c);
                VaultRequestMove mv = Req<VaultRequestMove>("$/src/a.txt");
                mv.DestFolderPath = "$/dst";
                c.TxItem = 3;
                return VaultTransaction.PreCheckProcessMove(s, mv, true, c);
            });
            rep = Tree(conn, nRepID);
            Assert.Equal(0, rep.GetObjectsByPath("$/dst/a.txt", out list, out pins));
            Assert.Equal(2, list[2].Version);
            Assert.Equal(0, rep.GetObjectsByPath("$/lib", out list, out pins));
            // $/lib has no entries left once its only file has moved out.
            Assert.Null(((VaultFolder)list[1]).FolderEntries);
            // the items as 017's export, 020 and VaultWeb read them: the rename with its new path and its folder's history
            // item (new name, old name), the move from the old folder with the new path
            int nUserID;
            string strLogin, strComment;
            VaultDateTime dtBegin, dtEnd;
            VaultTxDetailHistoryItemColl items;
            // The details of the latest revision list the items in request order: rename at 0, add
            // folder at 1, move at 2.
            Assert.Equal(0, VaultSqlSCC.GetTxItemDetail(conn, nRepID, rep.RevID, out nUserID, out strLogin, out dtBegin, out dtEnd, out strComment, out items));
            VaultTxDetailHistoryItem itRename = (VaultTxDetailHistoryItem)items[0], itMove = (VaultTxDetailHistoryItem)items[2];
            Assert.Equal(VaultRequestType.Rename, itRename.RequestType);
            Assert.Equal("$/lib", itRename.ItemPath2);
            Assert.Equal("lib", itRename.HistoryItems[0].Misc1);
            Assert.Equal("src", itRename.HistoryItems[0].Misc2);
            Assert.Equal(VaultRequestType.Move, itMove.RequestType);
            // The move item's ID is the folder it left ($/lib), not the moved file.
            Assert.Equal(list[1].ID, itMove.ID);
            Assert.Equal("$/dst/a.txt", itMove.ItemPath2);

            VaultResponseDelete del = new VaultResponseDelete();
            Commit(conn, nRepID, c =>
            {
                c.TxItem = 1;
                // The response receives the DeletionID that the obliterate below needs.
                return VaultTransaction.PreCheckProcessDelete(0, Req<VaultRequestDelete>("$/dst/a.txt"), del, true, c);
            });
            rep = Tree(conn, nRepID);
            Assert.NotEqual(0, rep.GetObjectsByPath("$/dst/a.txt", out list, out pins));
            Assert.True(del.DeletionID > 0);
            // the delete names the folder it was deleted from (017's export, case 9)
            Assert.Equal(0, VaultSqlSCC.GetTxItemDetail(conn, nRepID, rep.RevID, out nUserID, out strLogin, out dtBegin, out dtEnd, out strComment, out items));
            Assert.Equal(0, rep.GetObjectsByPath("$/dst", out list, out pins));
            // The delete's single item carries the folder it was deleted from as its OtherID.
            Assert.Equal(list[1].ID, ((VaultTxDetailHistoryItem)Assert.Single(items)).OtherID);

            // obliterated: no version of the item is left, its transaction item keeps its name
            VaultRequestObliterate ob = Req<VaultRequestObliterate>("$/dst/a.txt");
            // Obliterate names the deleted item by its deletion ID and by the file's object ID,
            // the same ID the check-in used.
            ob.DeletionID = del.DeletionID;
            ob.ObjID = ci.ID;
            Commit(conn, nRepID, c =>
            {
                VaultStringColl gone = new VaultStringColl(), conflicts = new VaultStringColl();
                c.TxItem = 1;
                return VaultTransaction.PreCheckProcessObliterate(0, ob, ref gone, ref conflicts, true, c);
            });
            rep = Tree(conn, nRepID);
            Assert.Equal(0, VaultSqlSCC.GetTxItemDetail(conn, nRepID, rep.RevID, out nUserID, out strLogin, out dtBegin, out dtEnd, out strComment, out items));
            VaultTxDetailHistoryItem itObliterate = (VaultTxDetailHistoryItem)Assert.Single(items);
            Assert.Equal(VaultRequestType.Obliterate, itObliterate.RequestType);
            Assert.Equal("a.txt", itObliterate.Name);
        }
        finally
        {
            conn.CloseConn();
        }
    }

    [Fact]
    public void RepositoryAccessCheck_WaitsWhileAnotherRequestRefillsTheAccessList()
    {
        VaultSqlConn conn = Open();
        try
        {
            int nRepID = AddRepository(conn);
            VaultDateTime dtLastChange;
            Assert.Equal(0, VaultSqlSCC.GetUserRepositoryLastChange(conn, nRepID, out dtLastChange));
            // Init already puts a map here; this only creates one if it is missing.
            if (ApplicationState.Instance["UserRepositoryAccess"] == null)
                ApplicationState.Instance["UserRepositoryAccess"] = new HybridDictionary();
            VaultRepositoryUserAccess rua = new VaultRepositoryUserAccess(nRepID, dtLastChange);
            ((HybridDictionary)ApplicationState.Instance["UserRepositoryAccess"])[nRepID] = rua;
            int nResult = -1;
            // The thread checks access for user 2 while this thread holds the entry's lock.
            Thread t = new Thread(() => nResult = VaultServiceAPI.CheckUserRepositoryAccess(conn, nRepID, 2, false));
            // another request clears and refills the list under the entry lock
            lock (rua)
            {
                // The list is cleared and the thread started under the lock. The sleep gives the
                // thread time to reach the check, and user 2 is granted before the lock is
                // released. The check returns 0 only if it waits for the lock instead of reading
                // the empty list.
                rua.ClearAccessList();
                t.Start();
                Thread.Sleep(500);
                rua.GrantUserAccess(2);
            }
            t.Join();
            Assert.Equal(0, nResult);
        }
        finally
        {
            conn.CloseConn();
        }
    }

    // a user the repository does not list: each shelveset call is refused, and gives its connection back
    [Fact]
    public void ShelvesetCallsRefusedForRepositoryAccessCloseTheirConnection()
    {
        // This is the settings table that TestServer.Init placed in application state.
        HybridDictionary settings = (HybridDictionary)ApplicationState.Instance["AppServerSettings"];
        // one pooled connection (any password is taken, none given): a call that kept it makes the next one wait for it and fail
        settings["ConnectString"] = new VaultServiceConnectString(ConnString.Replace("Password=x", "Max Pool Size=1;Connect Timeout=3"));
        VaultSqlConn conn = Open();
        try
        {
            int nRepID = AddRepository(conn), nUserID = 999999;
            VaultLoginInfo li = new VaultLoginInfo();
            li.LoginVaultUser = new VaultUser(nUserID, "nobody", 0, 0);
            // The login info is placed in the thread's named "LoginInfo" slot for the calls made
            // on this thread.
            Thread.SetData(Thread.GetNamedDataSlot("LoginInfo"), li);
            ShelvesetDetails ss = new ShelvesetDetails();
            ss.RepositoryId = nRepID;
            ss.Items = new ShelvesetItem[0];
            ShelvesetSummary[] summaries = null;
            long ssid;
            // The second pass can only get 1009 again from every call if each call in the first
            // pass gave its pooled connection back.
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(1009, VaultServiceAPI.GetShelveSetDetails(nUserID, nUserID, nRepID, "s", ref ss));
                Assert.Equal(1009, VaultServiceAPI.GetShelveSetList(nUserID, nRepID, ref summaries));
                Assert.Equal(1009, VaultServiceAPI.EndSaveShelveSet(new VaultIntShelve(ss), nUserID, out ssid));
            }
        }
        finally
        {
            // Clears the slot and the connection-string override, so later facts in the process do
            // not run with the one-connection pool.
            Thread.SetData(Thread.GetNamedDataSlot("LoginInfo"), null);
            settings.Remove("ConnectString");
            conn.CloseConn();
        }
    }
}
