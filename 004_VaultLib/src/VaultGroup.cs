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
   }
}
