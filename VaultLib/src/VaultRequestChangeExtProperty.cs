using System;

namespace VaultLib
{
   /// <summary>
   /// A request to change an object's extended properties; its Response is a
   /// VaultResponseChangeExtProperty.
   /// </summary>
   public class VaultRequestChangeExtProperty : VaultRequestItem
   {
      public VaultRequestChangeExtProperty()
      {
         _mtType = VaultRequestType.ChangeExtProperty;
      }

      /// <summary>The transaction comment.</summary>
      public string Comment;
      /// <summary>First extra information.</summary>
      public string MiscInfo1;
      /// <summary>Second extra information.</summary>
      public string MiscInfo2;
      /// <summary>The properties to set: {names, values}, a value for each name.</summary>
      public string[][] NameValuePairs;
   }
}
