/*
 * Checks VaultRepUtil's tree diff and its security filtering on trees built in memory, with no
 * database. Folder and File build nodes whose ObjVerID is derived from ID and version. Rep wraps a
 * root as a repository at a given revision. Trees builds a base and a target that differ in one
 * changed file, one deleted folder and one added folder. Rights builds a user's rights keyed by
 * the MD5 hex of each lowercased path. The diff or ApplySecurityRightsToDelta is run on these
 * inputs, and the tests assert the Change codes and the file and folder lists of the resulting
 * delta.
 */
using System;
using System.Collections;
using VaultLib;
using VaultPluginLib;
using VaultServiceBase;
using VaultServiceSQL;
using Xunit;

namespace VaultServiceSQL.Tests
{
	public class RepUtilTests
	{
		private static VaultFolder Folder(long nID, long nVersion, string strName)
		{
			VaultFolder vf = new VaultFolder();
			// For example, ID 10 at version 2 gets ObjVerID 1002, so each version of an item has
			// its own ObjVerID.
			vf.ID = nID; vf.ObjVerID = nID * 100 + nVersion; vf.Version = nVersion; vf.Name = strName;
			return vf;
		}

		private static VaultFile File(VaultFolder vfParent, long nID, long nVersion, string strName)
		{
			VaultFile f = new VaultFile();
			f.ID = nID; f.ObjVerID = nID * 100 + nVersion; f.Version = nVersion; f.Name = strName;
			// Each file is entered in its parent as soon as it is made. Callers therefore only
			// keep the return value when they need the file itself.
			vfParent.AddFolderEntryForBuild(1, f);
			return f;
		}

		private static VaultRepository Rep(long nRevID, VaultFolder vfRoot, bool bSecurity)
		{
			// The repository's root version is taken from vfRoot.Version. bSecurity sets the
			// repository's security flag, which the hidden-folder test switches between its two
			// diffs.
			VaultRepository rep = new VaultRepository(1, "u", "Rep", nRevID, bSecurity, false, false, vfRoot.Version, false, VaultRepositoryAccess.Access);
			rep.Root = vfRoot;
			return rep;
		}

		// Base: $ (v1) holding a.txt and sub/b. Target: $ (v2) with a.txt changed, sub deleted and new/c added.
		private static void Trees(out VaultFolder vfBase, out VaultFolder vfTarget)
		{
			vfBase = Folder(1, 1, "$");
			File(vfBase, 10, 1, "a.txt");
			VaultFolder sub = Folder(20, 1, "sub");
			File(sub, 21, 1, "b.txt");
			vfBase.AddFolderEntryForBuild(1, sub);

			vfTarget = Folder(1, 2, "$");
			File(vfTarget, 10, 2, "a.txt");
			VaultFolder vfNew = Folder(30, 1, "new");
			File(vfNew, 31, 1, "c.txt");
			vfTarget.AddFolderEntryForBuild(2, vfNew);
		}

		private static VaultFolderDelta Find(VaultFolderDelta[] folders, long nID)
		{
			// A null Folders array is treated as empty, so Find returns null instead of throwing
			// when a delta has no child folders.
			return Array.Find(folders ?? new VaultFolderDelta[0], d => d.ID == nID);
		}

		[Fact]
		public void DiffRepTrees_ReportsChangedDeletedAndAddedEntries()
		{
			VaultFolder vfBase, vfTarget;
			Trees(out vfBase, out vfTarget);
			VaultRepositoryDelta rd = null;
			int nDiffs;

			// Both revisions share root ID 1, so the roots are compared rather than rejected as in
			// the differing-roots test. The Hashtable argument is empty here, while the
			// same-revision test passes null.
			VaultRepUtil.DiffRepTrees(null, new Hashtable(), Rep(1, vfBase, false), Rep(2, vfTarget, false), ref rd, out nDiffs);

			Assert.Equal(1, rd.BaseRevision);
			Assert.Equal(2, rd.TargetRevision);
			Assert.Equal(5, rd.Root.Change);
			Assert.Equal(5, Assert.Single(rd.Root.Files).Change);
			Assert.Equal(2, Find(rd.Root.Folders, 20).Change);
			Assert.Null(Find(rd.Root.Folders, 20).Files);
			VaultFolderDelta added = Find(rd.Root.Folders, 30);
			Assert.Equal(1, added.Change);
			Assert.Equal(31, Assert.Single(added.Files).ID);
			Assert.Equal(3, nDiffs);
			Assert.Equal(5, VaultRepUtil.CountNodesInDelta(rd));
		}

		[Fact]
		public void DiffRepTrees_SameRevision_GivesHeaderOnly()
		{
			VaultFolder vfBase, vfTarget;
			Trees(out vfBase, out vfTarget);
			VaultRepositoryDelta rd = null;
			int nDiffs;

			// Both sides are at revision 2, so only header fields such as TargetName are filled
			// and Root stays null, even though the two trees differ.
			VaultRepUtil.DiffRepTrees(null, null, Rep(2, vfBase, false), Rep(2, vfTarget, false), ref rd, out nDiffs);

			Assert.Null(rd.Root);
			Assert.Equal("Rep", rd.TargetName);
			Assert.Equal(0, nDiffs);
		}

		[Fact]
		public void DiffRepTrees_RootsOfDifferentObjects_ThrowWithResourceMessage()
		{
			VaultRepositoryDelta rd = null;
			int nDiffs;

			// Root IDs 1 and 2 differ, so DiffRepTrees throws instead of diffing. The message is
			// compared as literal text, so changing that resource string changes what this test
			// expects.
			VaultTreeException e = Assert.Throws<VaultTreeException>(() =>
				VaultRepUtil.DiffRepTrees(null, null, Rep(1, Folder(1, 1, "$"), false), Rep(2, Folder(2, 1, "$"), false), ref rd, out nDiffs));
			Assert.Equal("The folder ID is not valid.", e.Message);
		}

		private static VaultUserSecurityRights Rights(uint nDefault, params object[] pathAndRight)
		{
			VaultUserSecurityRights vusr = new VaultUserSecurityRights(5, false);
			vusr.DefaultRight = nDefault;
			// Items of pathAndRight go in pairs of path and right. The right is unboxed with
			// (uint), so it must be passed as a uint such as 0u; a plain int literal would throw
			// InvalidCastException here.
			for (int i = 0; i < pathAndRight.Length; i += 2)
			{
				string strPath = (string)pathAndRight[i];
				vusr.VaultUserSecurityItems[Misc.GetStringMD5HashCodeHexString(strPath.ToLower())] =
					new VaultUserSecurityRightItem(VaultUserSecurityRightsBase.DBSecurityTypeUser, 0, 5, strPath, (uint)pathAndRight[i + 1]);
			}
			return vusr;
		}

		[Fact]
		public void DiffRepTrees_HidesNewFolderTheUserMayNotRead_OnlyWhenTargetHasSecurity()
		{
			VaultFolder vfBase, vfTarget;
			Trees(out vfBase, out vfTarget);
			// Default right 1 with right 0 on $/new. The same rights hide folder 30 only when the
			// target repository's security flag is set, and deleted folder 20 is kept either way.
			VaultUserSecurityRights vusr = Rights(1, "$/new", 0u);
			VaultRepositoryDelta rd = null;
			int nDiffs;

			VaultRepUtil.DiffRepTrees(vusr, null, Rep(1, vfBase, true), Rep(2, vfTarget, true), ref rd, out nDiffs);
			Assert.Null(Find(rd.Root.Folders, 30));
			Assert.NotNull(Find(rd.Root.Folders, 20));

			VaultRepUtil.DiffRepTrees(vusr, null, Rep(1, vfBase, true), Rep(2, vfTarget, false), ref rd, out nDiffs);
			Assert.NotNull(Find(rd.Root.Folders, 30));
		}

		[Fact]
		public void DiffRepTrees_LeavesOutChangedFilesOfAFolderSeenOnlyThroughAChild()
		{
			VaultFolder vfBase = Folder(1, 1, "$"), vfTarget = Folder(1, 2, "$");
			VaultFolder subBase = Folder(20, 1, "sub"), subTarget = Folder(20, 2, "sub");
			File(subBase, 21, 1, "b.txt");
			File(subTarget, 21, 2, "b.txt");
			vfBase.AddFolderEntryForBuild(1, subBase);
			vfTarget.AddFolderEntryForBuild(2, subTarget);
			VaultRepositoryDelta rd = null;
			int nDiffs;

			// sub has right 0 while its child $/sub/x has right 1. sub therefore stays in the
			// delta as the way to that child, but its changed file b.txt is left out.
			VaultRepUtil.DiffRepTrees(Rights(1, "$/sub", 0u, "$/sub/x", 1u), null, Rep(1, vfBase, true), Rep(2, vfTarget, true), ref rd, out nDiffs);

			Assert.Null(Find(rd.Root.Folders, 20).Files);
		}

		[Fact]
		public void ApplySecurityRights_DropsUnreadableFolders_AndFilesOfFoldersSeenOnlyThroughAChild()
		{
			VaultFolderDelta root = new VaultFolderDelta();
			root.Name = "$";
			VaultFolderDelta a = new VaultFolderDelta(); a.Name = "a"; a.Files = new VaultFileDelta[] { new VaultFileDelta() };
			VaultFolderDelta b = new VaultFolderDelta(); b.Name = "b"; b.Files = new VaultFileDelta[] { new VaultFileDelta() };
			a.Folders = new VaultFolderDelta[] { b };
			VaultFolderDelta c = new VaultFolderDelta(); c.Name = "c";
			VaultFolderDelta d = new VaultFolderDelta(); d.Name = "d"; d.Files = new VaultFileDelta[] { new VaultFileDelta() };
			root.Folders = new VaultFolderDelta[] { a, c, d };
			VaultRepositoryDelta rep = new VaultRepositoryDelta();
			rep.Root = root;

			// d is readable and has a readable child: it keeps its files
			VaultRepositoryDelta ret = VaultRepUtil.ApplySecurityRightsToDelta(rep, Rights(1, "$/a", 0u, "$/a/b", 1u, "$/c", 0u, "$/d/e", 1u));

			// a has right 0 but its child b has right 1, so a is kept without its own files while
			// b keeps its file. c has right 0 and no readable child, so it is dropped. d falls
			// under the default right 1.
			Assert.Equal(new[] { "a", "d" }, Array.ConvertAll(ret.Root.Folders, f => f.Name));
			Assert.Null(ret.Root.Folders[0].Files);
			Assert.Single(ret.Root.Folders[0].Folders[0].Files);
			Assert.Single(ret.Root.Folders[1].Files);
		}
	}
}
