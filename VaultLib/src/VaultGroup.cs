namespace VaultLib
{
   /// <summary>
   /// A group of users (travels over SOAP).
   /// </summary>
   public class VaultGroup
   {
      protected int _nGroupID;
      protected string _strName;

      public VaultGroup()
      {
      }

      public int GroupID
      {
         get { return _nGroupID; }
         set { _nGroupID = value; }
      }

      public string Name
      {
         get { return _strName; }
         set { _strName = value; }
      }

      /// <summary>
      /// A group with the given ID, name and description.
      /// </summary>
      public VaultGroup(int nGroupID, string strName, string strDescription)
      {
         _nGroupID = nGroupID;
         _strName = strName;
         Description = strDescription;
      }

      /// <summary>A description of the group.</summary>
      public string Description { get; set; }
      /// <summary>The group's members.</summary>
      public VaultUser[] GroupMembers { get; set; }
   }
}
