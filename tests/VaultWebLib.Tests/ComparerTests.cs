/*
 * Sorts rows of the admin data types with their private nested comparers, each built from a sort
 * expression string. The order is checked by reading one string property from each sorted row.
 * Rows and comparers are created through reflection, including non-public constructors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using MantisLib;
using VaultLib;
using VaultWebLib;
using Xunit;

/// <summary>
/// The admin data sources sort their rows with their own Comparers, built from the grid's sort
/// expression ("Field" or "Field DESC"). The rows and comparers are private, so they are made here
/// as Select makes them.
/// </summary>
public class ComparerTests
{
	private static object Row(Type t, params object[] args)
	{
		// Both public and non-public binding flags are passed so private constructors are found;
		// the argument types pick the overload.
		return Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, args, null);
	}

	private static List<string> Sorted(Type t, string strSort, string strProperty, params object[] rows)
	{
		// The nested Comparer's constructor takes the sort expression, such as "Status" or "Name
		// DESC".
		IComparer cmp = (IComparer)Row(t.GetNestedType("Comparer", BindingFlags.NonPublic), strSort);
		ArrayList al = new ArrayList(rows);
		// ArrayList.Sort takes the non-generic IComparer that the Comparer implements.
		al.Sort(cmp);
		List<string> l = new List<string>();
		foreach (object o in al)
			l.Add((string)t.GetProperty(strProperty).GetValue(o, null));
		return l;
	}

	private static object User(string strLogin, string strEmail, string strStatus)
	{
		return Row(typeof(UserData), 1, strLogin, strLogin, strEmail, "", strStatus);
	}

	[Fact]
	public void Users_ByStatus_LoggedInFirstAndInactiveLast()
	{
		List<string> l = Sorted(typeof(UserData), "Status", "Login",
			User("a", "", "Inactive"), User("b", "", ""), User("c", "", "Logged In"), User("d", "", "logged in"));

		// "Logged In" matches in either case and comes first, an empty status comes next, and
		// "Inactive" is last.
		Assert.Equal(new[] { "c", "d", "b", "a" }, l);
	}

	[Fact]
	public void Users_ByEmail_WithoutAddressComeLast()
	{
		List<string> l = Sorted(typeof(UserData), "Email", "Login",
			User("a", "", ""), User("b", "z@x", ""), User("c", "m@x", ""));

		// Rows without an email go last; the rest sort ascending, so "m@x" comes before "z@x".
		Assert.Equal(new[] { "c", "b", "a" }, l);
	}

	[Fact]
	public void Groups_DescReversesTheWholeOrder()
	{
		object[] rows = {
			Row(typeof(GroupData), 1, "alpha", "", "same", false),
			Row(typeof(GroupData), 2, "beta", "", "same", false),
			Row(typeof(GroupData), 3, "gamma", "", "other", false) };

		// Alpha and beta tie on "same". Ascending puts gamma's "other" first and breaks the tie by
		// name. DESC reverses that whole list, tie-break included, giving beta, alpha, gamma.
		Assert.Equal(new[] { "beta", "alpha", "gamma" }, Sorted(typeof(GroupData), "Description DESC", "Name", rows));
		Assert.Equal(new[] { "gamma", "alpha", "beta" }, Sorted(typeof(GroupData), "Description", "Name", rows));
		Assert.Equal(new[] { "gamma", "beta", "alpha" }, Sorted(typeof(GroupData), "Name DESC", "Name", rows));
	}

	[Fact]
	public void ExternalSources_UserNameSortsDescending()
	{
		List<string> l = Sorted(typeof(ExternalSource), "ExternalUsername", "Path",
			Row(typeof(ExternalSource), 1, (short)1, "$/a", "ann", "", "", ""),
			Row(typeof(ExternalSource), 2, (short)1, "$/b", "zed", "", "", ""));

		// No DESC is given, yet "zed" sorts before "ann".
		Assert.Equal(new[] { "$/b", "$/a" }, l);
	}

	[Fact]
	public void ProjectAccess_ByRights_NoAccessFirstFullAdminLast()
	{
		Type t = typeof(ProjectAccessForUserData);
		List<string> l = Sorted(t, "Rights", "Rights",
			Row(t, 1, "u1", PermissionVal.FullAccess, PermissionType.USER, null),
			Row(t, 4, "u4", PermissionVal.Modify, PermissionType.USER, null),
			Row(t, 2, "u2", PermissionVal.ReadOnly, PermissionType.USER, null),
			Row(t, 3, "u3", PermissionVal.NoAccess, PermissionType.USER, null));

		// The Rights property yields display text, but the order follows the permission level
		// rather than the text's alphabet.
		Assert.Equal(new[] { "No Access", "Read Only", "Modify", "Full Admin" }, l);
	}

	[Fact]
	public void CheckedOutFiles_SplitPathAndSortByFileNameDescending()
	{
		Type t = typeof(CheckedOutFileData);
		List<CheckedOutFileData> l = new List<CheckedOutFileData> {
			(CheckedOutFileData)Row(t, 1L, "$/b/x.txt", "ann", new VaultDateTime(2020, 1, 1), false),
			(CheckedOutFileData)Row(t, 2L, "$/a/y.txt", "bob", new VaultDateTime(2020, 1, 2), true) };
		l.Sort((IComparer<CheckedOutFileData>)Row(t.GetNestedType("CheckedOutFileDataComparer", BindingFlags.NonPublic), "FileName DESC"));

		Assert.Equal("y.txt", l[0].FileName);
		// The full path "$/a/y.txt" is split into the folder "$/a" and the file name "y.txt".
		Assert.Equal("$/a", l[0].FolderPath);
		Assert.Equal("x.txt", l[1].FileName);
	}

	[Fact]
	public void CheckedOutFiles_ByWhenSortChronologically()
	{
		Type t = typeof(CheckedOutFileData);
		List<CheckedOutFileData> l = new List<CheckedOutFileData> {
			(CheckedOutFileData)Row(t, 1L, "$/a.txt", "ann", new VaultDateTime(2020, 2, 1), false),
			(CheckedOutFileData)Row(t, 2L, "$/b.txt", "ann", new VaultDateTime(2020, 10, 1), false),
			(CheckedOutFileData)Row(t, 3L, "$/c.txt", "ann", new VaultDateTime(2019, 12, 1), false) };
		l.Sort((IComparer<CheckedOutFileData>)Row(t.GetNestedType("CheckedOutFileDataComparer", BindingFlags.NonPublic), "When"));

		// The earliest checkout comes first: row 3, then row 1, then row 2.
		Assert.Equal(new long[] { 3, 1, 2 }, l.ConvertAll(f => f.FileID));
	}
}
