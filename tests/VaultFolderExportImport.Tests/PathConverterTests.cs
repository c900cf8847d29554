using VaultClientOperationsLib;
using VaultFolderExportImport;
using VaultLib;
using Xunit;

namespace VaultFolderExportImport.Tests
{
	public class PathConverterTests
	{
		private static VaultFolderDelta Folder(long nID, string strName, VaultFolderDelta[] folders, VaultFileDelta[] files)
		{
			VaultFolderDelta f = new VaultFolderDelta();
			f.ID = nID; f.ObjVerID = nID * 10; f.Name = strName; f.Folders = folders; f.Files = files;
			return f;
		}

		[Fact]
		public void RenamesChainForwardAndMapBack()
		{
			// The tree after the transaction: $/c/f.txt, where $/c was $/a, renamed to $/b, then to $/c.
			VaultFileDelta file = new VaultFileDelta();
			file.ID = 8; file.ObjVerID = 80; file.Name = "f.txt";
			VaultRepositoryDelta delta = new VaultRepositoryDelta();
			delta.Root = Folder(1, "$", new VaultFolderDelta[] { Folder(5, "c", null, new VaultFileDelta[] { file }) }, null);
			VaultClientRepository tree = new VaultClientRepository();
			tree.Update(delta, null);

			PathConverter pc = new PathConverter();
			pc.AddChange("$/b", "$/c");
			pc.AddChange("$/a", "$/b");
			// $/e is not in the tree, so its rename is not mapped back.
			pc.AddChange("$/d", "$/e");
			pc.PopulateObjectPathsAndReverseMappings(tree);

			Assert.Equal("$/c/f.txt", pc.PostTxItemPath("$/a/f.txt"));
			Assert.Equal("$/a/f.txt", pc.PreTxItemPath("$/c/f.txt"));
			Assert.Equal("$/x/y", pc.PostTxItemPath("$/x/y"));
			Assert.Equal("$/e", pc.PreTxItemPath("$/e"));
		}
	}
}
