using System;

namespace VaultLib
{
   /// <summary>
   /// A user's options of one category, as parallel name and value lists.
   /// </summary>
   public class VaultUserOptions
   {
      /// <summary>Adds one option.</summary>
      public void Add(string strName, string strValue)
      {
         nameList.Add(strName);
         valueList.Add(strValue);
      }
      /// <summary>The option names.</summary>
      public System.Collections.ArrayList nameList = new System.Collections.ArrayList();
      /// <summary>The option values, in the order of nameList.</summary>
      public System.Collections.ArrayList valueList = new System.Collections.ArrayList();
   }
}
