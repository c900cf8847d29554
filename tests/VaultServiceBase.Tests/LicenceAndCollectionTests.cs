/*
 * Checks three things: how countem counts licences from the serial list in the shared application
 * state, and how the share-hint, folder-rights and deleted-object collections match and convert
 * their entries. Only countem reads global state, so its test must set the SimpleSerials entry
 * before calling it.
 */
using System;
using VaultLib;
using VaultServiceBase;
using Xunit;

namespace VaultServiceBase.Tests
{
	public class LicenceAndCollectionTests
	{
		[Fact]
		public void Countem_GivesOneLicenceWithoutSerials_AndNoneForAnySerial()
		{
			VaultStringColl serials = new VaultStringColl();
			// countem finds its serials through this application-state key. The database tests
			// overwrite the same key with their own empty list.
			ApplicationState.Instance["SimpleSerials"] = serials;
			DateTime dtExpires = new DateTime(2030, 1, 1);

			// With an empty list, the one-argument form yields one licence and the form given true
			// yields none.
			Assert.Equal(1, VaultServiceMisc.countem(ref dtExpires));
			Assert.Equal(0, VaultServiceMisc.countem(true, ref dtExpires));

			serials.Add("AAAAA-BBBBB-CCCCC-DDDDD-EEEEE");
			serials.Add("0000000000000000000000000");
			// Once the list holds these two entries the count falls to zero, and the expiry passed
			// by ref keeps its original value.
			Assert.Equal(0, VaultServiceMisc.countem(ref dtExpires));
			Assert.Equal(new DateTime(2030, 1, 1), dtExpires);
		}

		[Fact]
		public void ShareHints_CollapseRepeatedObjects_AndKeyByObjectAndParentHash()
		{
			VaultShareHints hints = new VaultShareHints();
			hints.Add(new VaultShareHint(42, 420, 7, 70, new byte[] { 0xAB, 0x01 }));
			hints.Add(new VaultShareHint(42, 421, 8, 80, new byte[] { 0xCD }));
			hints.Add(new VaultShareHint(43, 430, 7, 70, null));

			// Both hints for object 42 collapse into one key, so three hints give two object IDs.
			Assert.Equal(2, hints.GetObjIDs().Count);
			Assert.True(hints.GetObjIDs().ContainsKey(42L));
			// The key is the object ID, a dash, and the hash bytes in lowercase hex, so 42 with
			// {0xAB, 0x01} gives 42-ab01.
			Assert.Equal("42-ab01", VaultShareHint.GetHashKey(new byte[] { 0xAB, 0x01 }, 42));
		}

		[Fact]
		public void RightsAndDeletedCollections_MatchWholeEntries()
		{
			VaultFolderRightsItemColl rights = new VaultFolderRightsItemColl();
			VaultFolderRightsItem item = new VaultFolderRightsItem();
			item.UserID = 5;
			item.GroupID = 0;
			item.FolderID = 100;
			item.Path = "$/a";
			rights.Add(item);

			// A match needs user, group and folder to agree, so changing only the group to 1 finds
			// nothing.
			Assert.True(rights.Contains(5, 0, 100));
			Assert.False(rights.Contains(5, 1, 100));
			// Path lookup is case sensitive here, so $/A misses the entry stored as $/a.
			Assert.False(rights.Contains("$/A"));
			Assert.Empty(new VaultFolderRightsItemColl().ConvertToArray());

			VaultDeletedObjectColl deleted = new VaultDeletedObjectColl();
			// An empty deleted-object collection converts to null, whereas the empty rights
			// collection above converts to an empty array.
			Assert.Null(deleted.ToArray());
			VaultDeletedObjectColl more = new VaultDeletedObjectColl();
			more.Add(new VaultDeletedObject());
			more.Add(new VaultDeletedObject());
			// Adding a two-entry collection to an empty one returns 2.
			Assert.Equal(2, deleted.Add(more));
		}
	}
}
