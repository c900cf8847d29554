/*
 * Drives VaultShadowFolderRepository's private ScanForDeletionsAndNewEmptyFolders and
 * DeleteDirectoryRecursive through reflection, with no server. The constructor gives the worker a
 * client instance set to repository 3 with Shadow_Read access and a temp cache. Each scan test
 * builds a VaultClientFolder tree as it stood before a transaction, maps a repository folder to a
 * local one with SetWorkingFolder, and hands the scan a delta for that transaction. The scan fills
 * four lists: folder deletions, file deletions, folder renames and added empty folders. The tests
 * compare these lists with the expected local paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultLib;
using VaultShadowFolder;
using Xunit;

/// <summary>
/// How a shadow folder follows a transaction on disk: repository paths map into the association's
/// local folder, and the scan of the transaction's delta lists what has to go (deleted and renamed
/// files and folders) and which empty folders have to be made.
/// </summary>
public class ScanForDeletionsTests : IDisposable
{
	private readonly string _strTemp = Path.Combine(Path.GetTempPath(), "vsf-" + Guid.NewGuid().ToString("N"));
	private readonly string _strShadow;
	private readonly ClientInstance _ci = new ClientInstance();
	private readonly VaultShadowFolderRepository _vsfr;

	public ScanForDeletionsTests()
	{
		_strShadow = Path.Combine(_strTemp, "shadow");
		Directory.CreateDirectory(_strShadow);
		_ci.InitFromShadowFolders(VaultConnection.AccessLevelType.Shadow_Read, Path.Combine(_strTemp, "cache"));
		_ci.SetActiveRepositoryID(3, "shadow", "rep3", false, false);
		_vsfr = new VaultShadowFolderRepository(Path.Combine(_strTemp, "web"), null, 3, null);
		// The worker's _ci field is set to this client by reflection, so the working folders each
		// test sets through _ci.TreeCache are the ones the scan reads.
		typeof(VaultShadowFolderRepository).GetField("_ci", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_vsfr, _ci);
	}

	public void Dispose()
	{
		// Removes the cache, the shadow folder and everything the tests made under the temp
		// folder.
		Directory.Delete(_strTemp, true);
	}

	private static VaultFileDelta File(long nID, string strName, int nChange)
	{
		VaultFileDelta fd = new VaultFileDelta();
		fd.ID = nID;
		fd.Name = strName;
		fd.Change = nChange;
		return fd;
	}

	/// <summary>
	/// Builds a delta node. The same helper also builds the tree before the transaction, because
	/// VaultClientFolder is constructed from a VaultFolderDelta.
	/// </summary>
	private static VaultFolderDelta Folder(long nID, string strName, int nChange, VaultFileDelta[] files, params VaultFolderDelta[] folders)
	{
		VaultFolderDelta fd = new VaultFolderDelta();
		fd.ID = nID;
		fd.Name = strName;
		fd.Change = nChange;
		fd.Files = files;
		fd.Folders = folders;
		return fd;
	}

	[Fact]
	public void DeltaOfATransactionGivesTheLocalPathsToDeleteRenameAndCreate()
	{
		// the tree before the transaction: $/src with a.cs, b.cs, old/ and lib/; $/src is shadowed
		VaultClientFolder root = new VaultClientFolder(Folder(1, "$", VaultChange.unchanged, null,
			Folder(2, "src", VaultChange.unchanged, new[] { File(3, "a.cs", 0), File(4, "b.cs", 0) },
				Folder(5, "old", VaultChange.unchanged, new[] { File(9, "x.txt", 0) }),
				Folder(8, "lib", VaultChange.unchanged, null))), null);
		// Only $/src is mapped to a local folder, so every expected path lies under strLocal.
		string strLocal = Path.Combine(_strShadow, "src");
		_ci.TreeCache.SetWorkingFolder("$/src", strLocal);

		// the transaction: a.cs deleted, b.cs renamed, old/ deleted, lib/ renamed to lib2/, empty/ and docs/ (with a file) added
		VaultFolderDelta delta = Folder(1, "$", VaultChange.modified, null,
			Folder(2, "src", VaultChange.modified, new[] { File(3, "a.cs", VaultChange.deleted), File(4, "b2.cs", VaultChange.renamed) },
				Folder(5, "old", VaultChange.deleted, null),
				Folder(8, "lib2", VaultChange.renamed, null),
				Folder(6, "empty", VaultChange.added, null),
				Folder(7, "docs", VaultChange.added, new[] { File(10, "readme.txt", VaultChange.added) })));

		List<string> listFolderDeletions = new List<string>();
		List<string> listFileDeletions = new List<string>();
		List<string> listFolderRenames = new List<string>();
		List<string> listAddedEmptyFolders = new List<string>();
		// The working folder argument, second in the list, is null here; the rename test passes
		// GetBestWorkingFolder's result instead.
		typeof(VaultShadowFolderRepository).GetMethod("ScanForDeletionsAndNewEmptyFolders", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(_vsfr, new object[] { root, null, delta, listFolderDeletions, listFileDeletions, listFolderRenames, listAddedEmptyFolders });

		// The renamed b.cs is listed as a file deletion under its old name, taken from the tree
		// before the transaction. The added docs folder is not listed as empty because it holds a
		// file.
		Assert.Equal(new[] { Path.Combine(strLocal, "a.cs"), Path.Combine(strLocal, "b.cs") }, listFileDeletions);
		Assert.Equal(new[] { Path.Combine(strLocal, "old") }, listFolderDeletions);
		// Renames come as pairs in one list: the old local path first, then the bare new name,
		// such as the src/lib path followed by lib2.
		Assert.Equal(new[] { Path.Combine(strLocal, "lib"), "lib2" }, listFolderRenames);
		Assert.Equal(new[] { Path.Combine(strLocal, "empty") }, listAddedEmptyFolders);
	}

	[Fact]
	public void FolderOutsideTheShadowedPathsIsLeftAlone()
	{
		VaultClientFolder root = new VaultClientFolder(Folder(1, "$", VaultChange.unchanged, null,
			Folder(2, "src", VaultChange.unchanged, new[] { File(3, "a.cs", 0) }),
			Folder(5, "other", VaultChange.unchanged, new[] { File(6, "o.txt", 0) })), null);
		_ci.TreeCache.SetWorkingFolder("$/src", Path.Combine(_strShadow, "src"));
		// The delta touches only $/other and the new $/new, neither of which lies under the mapped
		// $/src, so the lists checked below stay empty.
		VaultFolderDelta delta = Folder(1, "$", VaultChange.modified, null,
			Folder(5, "other", VaultChange.modified, new[] { File(6, "o.txt", VaultChange.deleted) }),
			Folder(7, "new", VaultChange.added, null));

		List<string> listFolderDeletions = new List<string>();
		List<string> listFileDeletions = new List<string>();
		List<string> listFolderRenames = new List<string>();
		List<string> listAddedEmptyFolders = new List<string>();
		typeof(VaultShadowFolderRepository).GetMethod("ScanForDeletionsAndNewEmptyFolders", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(_vsfr, new object[] { root, null, delta, listFolderDeletions, listFileDeletions, listFolderRenames, listAddedEmptyFolders });

		Assert.Empty(listFileDeletions);
		Assert.Empty(listAddedEmptyFolders);
		Assert.Empty(listFolderDeletions);
	}

	[Fact]
	public void RenamingTheShadowedFolderItselfLeavesTheShadowDirectoryWhereItIs()
	{
		VaultClientFolder root = new VaultClientFolder(Folder(1, "$", VaultChange.unchanged, null,
			Folder(2, "src", VaultChange.unchanged, new[] { File(3, "a.cs", 0) })), null);
		_ci.TreeCache.SetWorkingFolder("$/src", Path.Combine(_strShadow, "src"));
		VaultFolderDelta delta = Folder(1, "$", VaultChange.modified, null, Folder(2, "src2", VaultChange.renamed, null));

		List<string> listFolderRenames = new List<string>();
		typeof(VaultShadowFolderRepository).GetMethod("ScanForDeletionsAndNewEmptyFolders", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(_vsfr, new object[] { root, _ci.TreeCache.GetBestWorkingFolder(root), delta, new List<string>(), new List<string>(), listFolderRenames, new List<string>() });

		Assert.Empty(listFolderRenames);
	}

	[Fact]
	public void DeletingAShadowedFolderRemovesReadOnlyFilesToo()
	{
		string strFolder = Path.Combine(_strShadow, "gone");
		Directory.CreateDirectory(Path.Combine(strFolder, "sub"));
		string strFile = Path.Combine(strFolder, "sub", "ro.txt");
		System.IO.File.WriteAllText(strFile, "x");
		// A read-only file two levels down is what the recursive delete has to get past, while the
		// shadow folder above the deleted one must survive.
		System.IO.File.SetAttributes(strFile, FileAttributes.ReadOnly);

		typeof(VaultShadowFolderRepository).GetMethod("DeleteDirectoryRecursive", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(_vsfr, new object[] { new DirectoryInfo(strFolder) });

		Assert.False(Directory.Exists(strFolder));
		Assert.True(Directory.Exists(_strShadow));
	}
}
