/*
 * Builds small folder trees in memory with AddFolderEntry and checks three things: path lookup,
 * the reverse search for every path of a shared file, and the bubbling of a change up through
 * parent folders. NewFolder sets only a name and an ID, so each tree is linked by hand. Bubbling
 * depends on the parent table passed to AddFolderEntry. The lookup tests pass null, while the
 * bubble test passes a HybridDictionary keyed by each folder's hash code and seeded with an entry
 * for the root.
 */
using System;
using System.Collections.Specialized;
using VaultLib;
using VaultServiceBase;
using Xunit;

namespace VaultServiceBase.Tests
{
	public class RepositoryTreeTests
	{
		static VaultFolder NewFolder(string strName, long nID)
		{
			VaultFolder vf = new VaultFolder();
			vf.Name = strName;
			vf.ID = nID;
			return vf;
		}

		[Fact]
		public void GetObjectsByPath_WalksTheTreeIgnoringCase_AndRefusesMissingItems()
		{
			VaultFolder root = NewFolder("$", 1);
			VaultFolder docs = NewFolder("Docs", 2);
			VaultFile readme = new VaultFile(30, 3, 1);
			readme.Name = "Readme.txt";
			root.AddFolderEntry(null, docs);
			docs.AddFolderEntry(null, readme);

			VaultFSObjects fsoList;
			int nPins;
			// Names match regardless of case. The returned list holds every object on the path
			// starting from the root, so three segments give three entries, with no pins met on
			// the way.
			Assert.Equal(VaultOpStatus.VLT_OK, VaultFolder.GetObjectsByPath("$/docs/README.TXT", root, out fsoList, out nPins));
			Assert.Equal(3, fsoList.Count);
			Assert.Same(docs, fsoList[1]);
			Assert.Same(readme, fsoList[2]);
			Assert.Equal(0, nPins);
			// A trailing slash still resolves to the folder, which sits at index 1 after the root.
			Assert.Equal(VaultOpStatus.VLT_OK, VaultFolder.GetObjectsByPath("$/docs/", root, out fsoList, out nPins));
			Assert.Same(docs, fsoList[1]);

			// A missing last segment returns 1206, and the out list is null on this failure. A
			// path that does not start at $ returns the same code.
			Assert.Equal(1206, VaultFolder.GetObjectsByPath("$/docs/missing.txt", root, out fsoList, out nPins));
			Assert.Null(fsoList);
			Assert.Equal(1206, VaultFolder.GetObjectsByPath("x/docs", root, out fsoList, out nPins));
		}

		[Fact]
		public void FindAllPathsByID_ReportsEveryFolderSharingTheFile()
		{
			VaultFolder root = NewFolder("$", 1);
			VaultFolder a = NewFolder("A", 2);
			VaultFolder b = NewFolder("B", 3);
			VaultFile shared = new VaultFile(100, 10, 1);
			shared.Name = "f.txt";
			root.AddFolderEntry(null, a);
			root.AddFolderEntry(null, b);
			a.AddFolderEntry(null, shared);
			b.AddFolderEntry(null, shared);

			StringCollection sc = new StringCollection();
			// The search walks down from the root and collects one full path for each folder that
			// holds the same file object. Both A and B hold it, giving two paths.
			root.FindAllPathsByID(shared, ref sc);

			Assert.Equal(2, sc.Count);
			Assert.True(sc.Contains("$/A/f.txt"));
			Assert.True(sc.Contains("$/B/f.txt"));
		}

		[Fact]
		public void BubbleChange_MarksUntouchedAncestors_AndKeepsTheirOwnActions()
		{
			HybridDictionary htParents = new HybridDictionary();
			VaultFolder root = NewFolder("$", 1);
			VaultFolder a = NewFolder("a", 2);
			VaultFolder b = NewFolder("b", 3);
			// Every folder on the way up needs an entry in this table, because the loose folder
			// below, which has none, throws. The root's list is empty because it has no parent.
			htParents[root.GetHashCode()] = new VaultFolders();
			root.AddFolderEntry(htParents, a);
			a.AddFolderEntry(htParents, b);
			// a already carries its own action 5, which bubbling must leave alone.
			a.TxAction = 5;

			// Starting at b, bubbling climbs through the parent table and marks b and root as
			// Bubbled, while a keeps its 5.
			b.BubbleChange(htParents);

			Assert.Equal(VaultStatusTxActionType.Bubbled, b.TxAction);
			Assert.Equal(5, a.TxAction);
			Assert.Equal(VaultStatusTxActionType.Bubbled, root.TxAction);

			VaultFolders bubbled = new VaultFolders();
			// Only folders whose action is Bubbled are collected, so a, which holds 5, is left out
			// and the count is 2.
			root.GetBubbledFolders(ref bubbled);
			Assert.Equal(2, bubbled.Count);
			Assert.True(bubbled.Contains(root));
			Assert.True(bubbled.Contains(b));

			// A folder that was never linked to its parents cannot be bubbled.
			Assert.Throws<Exception>(() => NewFolder("loose", 9).BubbleChange(htParents));
		}
	}
}
