/*
 * Tests of server parts that read the application state TestServer sets up: the transaction
 * container's path lookups and found-folder cache, the tree manager's cache of repository trees
 * and its one-at-a-time transactions per repository, and the CRC check on an uploaded add-file
 * delta. Repo builds a repository that has only a "$" root folder, at a chosen id and revision.
 * The two tree-manager tests use different repository ids and each builds its own manager.
 */
using System;
using System.IO;
using System.Threading;
using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;
using Xunit;

public class ServerPartsTests
{
    /// <summary>
    /// Runs before any test in the class; Init itself does the setup only once, however many
    /// classes call it.
    /// </summary>
    static ServerPartsTests()
    {
        TestServer.Init();
    }

    static VaultRepository Repo(int nRepID, long nRevID)
    {
        VaultRepository rep = new VaultRepository(nRepID, "g", "r", nRevID, false, false, false, 1, false, default(VaultRepositoryAccess));
        VaultFolder root = new VaultFolder();
        // Every path used in these tests starts at "$", so the root has to carry that name.
        root.Name = "$";
        rep.Root = root;
        return rep;
    }

    [Fact]
    public void Container_RefusesLookupsWithoutARepository_AndTheRootAsAFolderPath()
    {
        VaultTransactionContainer c = new VaultTransactionContainer();
        VaultFSObjects list;
        VaultFSObject last;
        int pins;
        // Without a repository set, the lookup returns 1222 at once.
        Assert.Equal(1222, c.GetReferenceCopiesByPath("$", out list, out pins));

        c.Rep = Repo(1, 5).ReferenceCopy(5, c.NewParentPaths);
        // Asking for the root "$" as a folder-only path gives 1211 and leaves the list null.
        Assert.Equal(1211, c.GetReferenceCopiesToPathFolderOnly("$", out list, out last, out pins));
        Assert.Null(list);

        c.UnpinnedFoundFolders["$/a/b"] = new VaultFSObjects();
        c.UnpinnedFoundFolders["$/x"] = new VaultFSObjects();
        // Invalidating "$/a" drops the cached entries below it, such as "$/a/b", and keeps
        // unrelated ones such as "$/x".
        c.InvalidateFoundFolderPath("$/a");
        Assert.False(c.UnpinnedFoundFolders.Contains("$/a/b"));
        Assert.True(c.UnpinnedFoundFolders.Contains("$/x"));
    }

    [Fact]
    public void TreeManager_KeepsTheNewestOlderTrees_WithinItsSize()
    {
        VaultTreeManager tm = VaultTreeManager.CreateVaultTreeManager(1UL << 30);
        const int nRepID = 77;
        // Each newly cached tree becomes the current one and pushes the previous current tree into
        // the history.
        for (long nRev = 5; nRev <= 8; nRev++)
            tm.CacheNewCurrentTree(Repo(nRepID, nRev));

        // size 2: revision 5 was dropped when 7 went into the history
        Assert.Null(tm.GetCachedTree(null, nRepID, 5));
        // History size 2 comes from TreeManagerSize in TestServer: after revisions 5 to 8, only 6
        // and 7 remain in the history and 8 is current.
        Assert.Equal(6, tm.GetCachedTree(null, nRepID, 6).RevID);
        Assert.Equal(7, tm.GetCachedTree(null, nRepID, 7).RevID);
        // A revision of -1 asks for the current tree.
        Assert.Equal(8, tm.GetCachedTree(null, nRepID, -1).RevID);

        tm.FlushRepositoryFromCache(nRepID);
        // Flushing a repository drops its current tree too, not only the history.
        Assert.Null(tm.GetCachedTree(null, nRepID, -1));
    }

    [Fact]
    public void TreeManager_RunsTwoCommitsThatWaitedForAThirdOneAfterTheOther()
    {
        VaultTreeManager tm = VaultTreeManager.CreateVaultTreeManager(1UL << 30);
        const int nRepID = 78;
        // The test thread holds the first transaction on repository 78, so both commit threads
        // must block in StartingRepositoryTransaction.
        int nFirst = tm.StartingRepositoryTransaction(nRepID);
        int nRan = 0;
        ManualResetEvent done = new ManualResetEvent(false);
        ThreadStart commit = () =>
        {
            try
            {
                int n = tm.StartingRepositoryTransaction(nRepID);
                Interlocked.Increment(ref nRan);
                tm.EndingRepositoryTransaction(n, nRepID);
                // After ending its transaction each thread waits on done, so both stay alive until
                // the count has been checked; an AbandonedMutexException just ends the thread.
                done.WaitOne();
            }
            catch (AbandonedMutexException) { }
        };
        Thread t1 = new Thread(commit) { IsBackground = true }, t2 = new Thread(commit) { IsBackground = true };
        t1.Start();
        t2.Start();
        // 300 ms gives both threads time to reach the blocking call; nRan still being 0 shows that
        // neither got past the first transaction.
        Thread.Sleep(300);
        Assert.Equal(0, nRan);
        tm.EndingRepositoryTransaction(nFirst, nRepID);
        // Polls for up to 100 × 50 ms = 5 s for both commits, which may run only one after the
        // other.
        for (int i = 0; i < 100 && nRan < 2; i++)
            Thread.Sleep(50);
        done.Set();
        Assert.Equal(2, nRan);
    }

    [Fact]
    public void AddFileUpload_IsAcceptedOnlyWithTheClientsCrc()
    {
        string strFile = Path.Combine(TestServer.WorkDir, "f.txt"), strDelta = Path.Combine(TestServer.WorkDir, "f.vcd"), strEmpty = Path.Combine(TestServer.WorkDir, "none");
        File.WriteAllText(strFile, "some content to add\n");
        File.WriteAllBytes(strEmpty, new byte[0]);
        // A delta from an empty base to the file's content is the form an added file takes.
        using (FileStream fsBase = File.OpenRead(strEmpty))
        using (FileStream fsTarget = File.OpenRead(strFile))
        using (FileStream fsDelta = File.Create(strDelta))
            Assert.Equal(0, VaultDelta.DeltaCreate(fsBase, fsTarget, fsDelta));

        // The CRC of the target file is accepted with 0; any other value, here one more, gives
        // 1505.
        uint nCRC = new FileCRC32().GetCRC(strFile);
        Assert.Equal(0, VaultDelta.CheckCRCForAddFile(strDelta, nCRC));
        Assert.Equal(1505, VaultDelta.CheckCRCForAddFile(strDelta, nCRC + 1));
    }
}
