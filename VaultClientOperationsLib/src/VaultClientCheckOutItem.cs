namespace VaultClientOperationsLib
{
	/// <summary>
	/// The check outs of one file.
	/// </summary>
	public class VaultClientCheckOutItem
	{
		public long FileID;
		public VaultClientCheckOutUser[] CheckOutUsers;

		public VaultClientCheckOutItem( long nFileID, VaultClientCheckOutUser[] users )
		{
			FileID = nFileID;
			CheckOutUsers = ( users != null ) ? users : new VaultClientCheckOutUser[0];
		}
	}
}
