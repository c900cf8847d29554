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
         nameList = Append(nameList, strName);
         valueList = Append(valueList, strValue);
      }
      private static string[] Append(string[] ar, string str)
      {
         string[] arNew = new string[ar.Length + 1];
         ar.CopyTo(arNew, 0);
         arNew[ar.Length] = str;
         return arNew;
      }
      /// <summary>The option names (the web service returns them as they are).</summary>
      public string[] nameList = new string[0];
      /// <summary>The option values, in the order of nameList.</summary>
      public string[] valueList = new string[0];
   }
}
