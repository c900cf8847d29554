/*
 * Exercises VaultTransaction's PreCheck methods against the small tree NewRepo builds. Begin gives
 * each test a container holding a ReferenceCopy of that repository at revision Rev and a fresh
 * VaultIntTx, so the checks change only the copy and a test can compare it with the untouched
 * original. Each PreCheck takes the status so far as its first argument and returns 0 or a nonzero
 * code; the asserts pin the code for each refused case. Req builds any request type with only its
 * path set.
 */
using System;
using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;
using Xunit;

// The checks BeginTx runs (bCommit false): they work on the transaction's copy of the tree only.
public class TransactionTests
{
    /// <summary>
    /// Used as the repository revision, the entry version when the tree is built, and the
    /// transaction id, so they all agree.
    /// </summary>
    const long Rev = 5;

    // namespace changes are logged, as on the server
    static TransactionTests()
    {
        TestServer.Init();
    }

    // $ ─ a ─ x.txt (objverid 30)
    //   └ b
    static VaultRepository NewRepo()
    {
        VaultRepository rep = new VaultRepository(1, "guid", "Repo", Rev, false, false, false, 1, true, default(VaultRepositoryAccess));
        VaultFolder root = Folder("$", 1);
        VaultFolder a = Folder("a", 2);
        // ObjVerID 30 is the version CheckIn must name as its base.
        VaultFile x = new VaultFile(30, 3, 1);
        x.Name = "x.txt";
        root.AddFolderEntryForBuild(Rev, a);
        root.AddFolderEntryForBuild(Rev, Folder("b", 4));
        a.AddFolderEntryForBuild(Rev, x);
        rep.Root = root;
        return rep;
    }

    static VaultFolder Folder(string name, long id)
    {
        VaultFolder vf = new VaultFolder();
        vf.Name = name;
        vf.ID = id;
        // The object version is ten times the id (b, id 4, gets 40), which keeps folder versions
        // apart from x.txt's 30.
        vf.ObjVerID = id * 10;
        return vf;
    }

    static VaultTransactionContainer Begin(VaultRepository rep)
    {
        VaultTransactionContainer c = new VaultTransactionContainer();
        c.TxID = Rev;
        c.dtBeginTx = VaultDateTime.Now;
        c.IntermediateTx = new VaultIntTx();
        // The copy carries the container's NewParentPaths, which lets requests that use a path
        // from before a rename find the item.
        c.Rep = rep.ReferenceCopy(Rev, c.NewParentPaths);
        return c;
    }

    static T Req<T>(string path) where T : VaultRequestItem, new()
    {
        T r = new T();
        r.ItemPath = path;
        return r;
    }

    static bool Exists(VaultRepository rep, string path)
    {
        VaultFSObjects list;
        int pins;
        // Status 0 means the path was found; any code counts as missing.
        return rep.GetObjectsByPath(path, out list, out pins) == 0;
    }

    [Fact]
    public void AddFolderThenAFileInIt_ChangesOnlyTheCopy_AndRegistersTheUpload()
    {
        VaultRepository rep = NewRepo();
        VaultTransactionContainer c = Begin(rep);

        Assert.Equal(0, VaultTransaction.PreCheckProcessAddFolder(0, Req<VaultRequestAddFolder>("$/a/new"), false, null, c));
        VaultRequestAddFile af = Req<VaultRequestAddFile>("$/a/new/f.txt");
        // The file check finds the folder added just before in the same copy, and registers the
        // upload under token "tok".
        Assert.Equal(0, VaultTransaction.PreCheckAddFile(0, af, "tok", c));

        Assert.Same(af, c.IntermediateTx.Lookup("tok"));
        Assert.True(Exists(c.Rep, "$/a/new/f.txt"));
        // The original repository never saw the added folder.
        Assert.False(Exists(rep, "$/a/new"));
        // the folders above the change get new versions when the tree is saved
        Assert.Equal(VaultStatusTxActionType.Bubbled, c.Rep.Root.TxAction);
        // "$/A/NEW" differs from the folder just added only in case and is refused, so name
        // clashes ignore case.
        Assert.Equal(1261, VaultTransaction.PreCheckProcessAddFolder(0, Req<VaultRequestAddFolder>("$/A/NEW"), false, null, c));
        // A missing parent folder gives 1206, and a file used as a parent gives 1222.
        Assert.Equal(1206, VaultTransaction.PreCheckAddFile(0, Req<VaultRequestAddFile>("$/nope/f.txt"), null, c));
        Assert.Equal(1222, VaultTransaction.PreCheckAddFile(0, Req<VaultRequestAddFile>("$/a/x.txt/f.txt"), null, c));
    }

    [Fact]
    public void AfterARename_LaterRequestsFindTheItemByItsOldPath()
    {
        VaultRepository rep = NewRepo();
        VaultTransactionContainer c = Begin(rep);
        VaultRequestRename rn = Req<VaultRequestRename>("$/a");

        rn.NewName = "b";
        // Renaming a to b clashes with the sibling folder b; renaming it to c then succeeds with
        // the same request.
        Assert.Equal(1261, VaultTransaction.PreCheckProcessRename(0, rn, false, c));
        rn.NewName = "c";
        Assert.Equal(0, VaultTransaction.PreCheckProcessRename(0, rn, false, c));

        VaultResponseDelete resp = new VaultResponseDelete();
        // The delete still names $/a/x.txt and finds the item now at $/c/x.txt.
        Assert.Equal(0, VaultTransaction.PreCheckProcessDelete(0, Req<VaultRequestDelete>("$/a/x.txt"), resp, false, c));
        Assert.False(Exists(c.Rep, "$/c/x.txt"));
        Assert.True(Exists(c.Rep, "$/c"));
        Assert.True(Exists(rep, "$/a/x.txt"));

        VaultRequestRename rnRoot = Req<VaultRequestRename>("$");
        rnRoot.NewName = "r";
        // The root cannot be renamed.
        Assert.Equal(1209, VaultTransaction.PreCheckProcessRename(0, rnRoot, false, c));
    }

    [Fact]
    public void Move_RefusesItsOwnSubtree_FilesAsTargets_AndNameClashes()
    {
        VaultTransactionContainer c = Begin(NewRepo());
        VaultRequestMove mv = Req<VaultRequestMove>("$/a");

        mv.DestFolderPath = "$/a";
        // Moving a folder into itself, or into a path below it that is a file, gives 1209.
        Assert.Equal(1209, VaultTransaction.PreCheckProcessMove(0, mv, false, c));
        mv.DestFolderPath = "$/a/x.txt";
        Assert.Equal(1209, VaultTransaction.PreCheckProcessMove(0, mv, false, c));

        VaultRequestMove mvFile = Req<VaultRequestMove>("$/a/x.txt");
        mvFile.DestFolderPath = "$/b";
        Assert.Equal(0, VaultTransaction.PreCheckProcessMove(0, mvFile, false, c));
        Assert.True(Exists(c.Rep, "$/b/x.txt"));
        Assert.False(Exists(c.Rep, "$/a/x.txt"));

        VaultRequestMove mvBack = Req<VaultRequestMove>("$/a");
        mvBack.DestFolderPath = "$/b/x.txt";
        // A file as the destination folder gives 1222.
        Assert.Equal(1222, VaultTransaction.PreCheckProcessMove(0, mvBack, false, c));
        // Only the successful file move was logged; the refused requests added nothing.
        Assert.Equal(1, c.NamespaceChangeList.Count);
    }

    [Fact]
    public void CheckIn_NeedsTheCurrentVersionAsBase_AndAFile()
    {
        VaultTransactionContainer c = Begin(NewRepo());
        VaultRequestCheckIn ci = Req<VaultRequestCheckIn>("$/a/x.txt");
        VaultResponseCheckIn resp = new VaultResponseCheckIn();

        // 29 is not x.txt's current version 30, so the check-in is refused and no upload is
        // registered.
        ci.ObjVerID = 29;
        Assert.Equal((int)VaultStatusCode.CheckInError, VaultTransaction.PreCheckCheckIn(0, ci, null, resp, c));
        Assert.False(c.IntermediateTx.AddedFiles.Contains(resp.FileToken));

        ci.ObjVerID = 30;
        Assert.Equal(0, VaultTransaction.PreCheckCheckIn(0, ci, null, resp, c));
        Assert.NotNull(resp.FileToken);
        Assert.Same(ci, c.IntermediateTx.AddedFiles[resp.FileToken]);

        // A check-in on a folder gives 1223.
        Assert.Equal(1223, VaultTransaction.PreCheckCheckIn(0, Req<VaultRequestCheckIn>("$/a"), null, new VaultResponseCheckIn(), c));
        // an earlier failure is passed on and the request is not looked at
        Assert.Equal(1206, VaultTransaction.PreCheckCheckIn(1206, ci, "t2", new VaultResponseCheckIn(), c));
        Assert.False(c.IntermediateTx.AddedFiles.Contains("t2"));
    }

    [Fact]
    public void WithFolderSecurity_TooFewRightsAreRefused()
    {
        VaultRepository rep = NewRepo();
        rep.SecurityEnabled = true;
        VaultTransactionContainer c = Begin(rep);
        // With folder security on, the user's rights decide each check.
        c.UserRights = new VaultServiceSQL.VaultUserSecurityRights(1, false);
        c.UserRights.DefaultRight = 3;    // read and check in, no adds

        VaultRequestCheckIn ci = Req<VaultRequestCheckIn>("$/a/x.txt");
        Assert.Equal(0, VaultTransaction.PreCheckCheckIn(0, ci, null, new VaultResponseCheckIn(), c));
        // Adding a folder and deleting a file are refused with 1009, while the check-in above
        // passes.
        Assert.Equal(1009, VaultTransaction.PreCheckProcessAddFolder(0, Req<VaultRequestAddFolder>("$/a/new"), false, null, c));
        Assert.Equal(1009, VaultTransaction.PreCheckProcessDelete(0, Req<VaultRequestDelete>("$/a/x.txt"), new VaultResponseDelete(), false, c));
    }
}
