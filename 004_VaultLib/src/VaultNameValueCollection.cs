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
   }
}
