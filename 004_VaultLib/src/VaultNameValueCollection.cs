using System;

namespace VaultLib
{
   /// <summary>
   /// A name/value collection that travels between client and server (e.g. object IDs mapped to the transactions that branched them).
   /// </summary>
   public class VaultNameValueCollection : System.Collections.Specialized.NameValueCollection
   {
   }
}
