/*
 * Checks three parts of the plugin library against fixed inputs. VaultConnectString decrypts the
 * password entry of a connect string with a VaultCrypto. VaultUserSecurityRightsBase resolves the
 * rights for a path from entries keyed by hashed paths. A trigger event survives an XML serializer
 * round trip made through its base type. Each test builds its own objects, and the rights test
 * fills its entries through AddItem.
 */
using System.IO;
using System.Xml.Serialization;
using VaultLib;
using VaultPluginLib;
using Xunit;

namespace VaultPluginLib.Tests
{
  public class ConnectStringAndRightsTests
  {
    [Fact]
    public void ConnectString_DecryptsThePassword_AndKeepsPlainText()
    {
      // The same key and salt both encrypt here and decrypt inside VaultConnectString, so the
      // round trip returns the plain password.
      VaultCrypto vc = new VaultCrypto("p4ss", "s4lt");
      string strEnc = vc.Encrypt("secret");

      // With the flag false, the password entry is replaced by its decrypted text and the other
      // entries are kept as given.
      Assert.Equal("Server=s;Database=d;Pwd=secret", new VaultConnectString(vc, "Server=s;Database=d;Pwd=" + strEnc, false).ConnectString);
      // With the flag true, the blank before the key and the blank after the equals sign are
      // dropped, the blank between key and equals stays, and the key keeps its case.
      Assert.Equal("Server=s;PWD =secret", new VaultConnectString(vc, "Server=s; PWD = " + strEnc, true).ConnectString);
      // A password that does not decrypt is kept as plain text when the flag is false.
      Assert.Equal("Server=s;Pwd=plain", new VaultConnectString(vc, "Server=s;Pwd=plain", false).ConnectString);
      // Kept encrypted but not decryptable: no connect string at all.
      Assert.Null(new VaultConnectString(vc, "Server=s;Pwd=plain", true).ConnectString);
      // A different key also makes decryption fail, which gives the same null result.
      Assert.Null(new VaultConnectString(new VaultCrypto("other", "s4lt"), "Server=s;Pwd=" + strEnc, true).ConnectString);
    }

    [Fact]
    public void ConnectString_PasswordBeforeOtherEntries_KeepsTheSeparator()
    {
      VaultCrypto vc = new VaultCrypto("p4ss", "s4lt");
      // The encrypted value sits mid-string, so the decrypted password moves to the end while the
      // entry after it keeps its own semicolon; the result does not keep the input order.
      Assert.Equal("Server=s;User ID=u;Application Name='a';pwd=secret",
        new VaultConnectString(vc, "Server=s;User ID=u;pwd=" + vc.Encrypt("secret") + ";Application Name='a'", false).ConnectString);
    }

    /// <summary>
    /// Items are keyed by the MD5 hex of the lower-cased path, so the mixed-case lookup
    /// "$/A/B/c.txt" below can still reach the "$/a/b" entry.
    /// </summary>
    static void AddItem(VaultUserSecurityRightsBase rights, string strType, string strPath, uint nRight)
    {
      rights.VaultUserSecurityItems[Misc.GetStringMD5HashCodeHexString(strPath.ToLower())] =
        new VaultUserSecurityRightItem(strType, 1, 1, strPath, nRight);
    }

    [Fact]
    public void GetRights_UserEntryAnywhereBeatsGroups_NearestGroupBeatsFartherOnes()
    {
      VaultUserSecurityRightsBase rights = new VaultUserSecurityRightsBase(1, false);
      // DefaultRight applies when no entry on the path's chain of parent folders matches.
      rights.DefaultRight = 1;
      AddItem(rights, VaultUserSecurityRightsBase.DBSecurityTypeGroup, "$/a", 3);
      AddItem(rights, VaultUserSecurityRightsBase.DBSecurityTypeGroup, "$/a/b", 5);

      // The lookup ignores case and takes the deepest group entry above the path: both $/a (3) and
      // $/a/b (5) lie above $/A/B/c.txt, and 5 wins.
      Assert.Equal(5u, rights.GetRights("$/A/B/c.txt"));
      Assert.Equal(3u, rights.GetRights("$/a/x"));
      // Nothing lies above $/z, so the default 1 comes back; an empty path gives 0, not the
      // default.
      Assert.Equal(1u, rights.GetRights("$/z"));
      Assert.Equal(0u, rights.GetRights(""));

      // A user entry at the root outranks both deeper group entries, so the same file now gets 7.
      AddItem(rights, VaultUserSecurityRightsBase.DBSecurityTypeUser, "$", 7);
      Assert.Equal(7u, rights.GetRights("$/a/b/c.txt"));
    }

    [Fact]
    public void TriggerEvent_TravelsOverSoapAsItsOwnKind()
    {
      // The serializer is built for the base type, yet deserializing must give back the derived
      // ENDTX event with all its fields and its timestamp.
      XmlSerializer xs = new XmlSerializer(typeof(VaultTriggerEvent));
      VaultTriggerEventEndTx vte = new VaultTriggerEventEndTx(3, 120, 119, 7);
      StringWriter sw = new StringWriter();
      xs.Serialize(sw, vte);

      VaultTriggerEventEndTx back = Assert.IsType<VaultTriggerEventEndTx>(xs.Deserialize(new StringReader(sw.ToString())));
      Assert.Equal(VaultTriggerEventType.ENDTX, back.Type);
      Assert.Equal(3, back.RepID);
      Assert.Equal(120L, back.TxID);
      Assert.Equal(119L, back.PrevTxID);
      Assert.Equal(7, back.UserID);
      Assert.Equal(vte.EventOccurred.GetDateTime(), back.EventOccurred.GetDateTime());
    }
  }
}
