namespace VaultLib
{
   /// <summary>
   /// One version of a file system object (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultObjectVersionInfo
   {
      public VaultObjectVersionInfo()
      {
      }

      /// <summary>
      /// Version nVersion (object version nObjVerID) of object nID.
      /// </summary>
      public VaultObjectVersionInfo(long nObjVerID, long nID, long nVersion, VaultDateTime dtTxDate, long nOriginTxID,
                                    string strUserLogin, VaultDateTime dtModDate, uint nProperties)
      {
         ObjVerID = nObjVerID;
         ID = nID;
         Version = nVersion;
         TxDate = dtTxDate;
         OriginTxID = nOriginTxID;
         UserLogin = strUserLogin;
         ModDate = dtModDate;
         Properties = nProperties;
      }

      /// <summary>The object version.</summary>
      public long ObjVerID { get; set; }
      /// <summary>The object.</summary>
      public long ID { get; set; }
      /// <summary>The version number.</summary>
      public long Version { get; set; }
      /// <summary>The time of the transaction that made it.</summary>
      public VaultDateTime TxDate { get; set; }
      /// <summary>That transaction.</summary>
      public long OriginTxID { get; set; }
      /// <summary>Who made it.</summary>
      public string UserLogin { get; set; }
      /// <summary>The modification time.</summary>
      public VaultDateTime ModDate { get; set; }
      /// <summary>The version's property bits.</summary>
      public uint Properties { get; set; }
      /// <summary>Extended properties of the version, as {name, value} pairs (when asked for).</summary>
      public string[][] ExtendedProps { get; set; }
   }
}
