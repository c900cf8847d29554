using System;

namespace VaultLib
{
   /// <summary>
   /// A name/value collection that travels between client and server (e.g. object IDs mapped to the transactions that branched them).
   /// </summary>
   public class VaultNameValueCollection : System.Collections.Specialized.NameValueCollection
   {
      /// <summary>
      /// The collection as {name, value} pairs, one per value (a name with several values gives
      /// several pairs), in the collection's order.
      /// </summary>
      public string[][] GetNameValuesArray()
      {
         System.Collections.Generic.List<string[]> list = new System.Collections.Generic.List<string[]>();
         for (int i = 0; i < Count; i++)
         {
            string[] arValues = GetValues(i);
            if (arValues == null)
            {
               list.Add(new string[] { GetKey(i), null });
               continue;
            }
            foreach (string strValue in arValues)
            {
               list.Add(new string[] { GetKey(i), strValue });
            }
         }
         return list.ToArray();
      }
   
      /// <summary>An empty collection.</summary>
      public VaultNameValueCollection()
      {
      }

      /// <summary>A copy of nvc (names and all their values).</summary>
      public VaultNameValueCollection(VaultNameValueCollection nvc) : base(nvc)
      {
      }

      /// <summary>
      /// Writes the collection as a count of pairs, then each name and value (a null value after a
      /// false flag); ReadVersion2 reads it back.
      /// </summary>
      public void WriteVersion2(System.IO.BinaryWriter bw)
      {
         string[][] arPairs = GetNameValuesArray();
         bw.Write(arPairs.Length);
         foreach (string[] arPair in arPairs)
         {
            bw.Write(arPair[0] ?? string.Empty);
            bw.Write(arPair[1] != null);
            if (arPair[1] != null)
            {
               bw.Write(arPair[1]);
            }
         }
      }

      /// <summary>
      /// Replaces the contents with the pairs WriteVersion2 wrote.
      /// </summary>
      public void ReadVersion2(System.IO.BinaryReader br)
      {
         Clear();
         int nPairs = br.ReadInt32();
         for (int i = 0; i < nPairs; i++)
         {
            string strName = br.ReadString();
            Add(strName, br.ReadBoolean() ? br.ReadString() : null);
         }
      }
}
}
