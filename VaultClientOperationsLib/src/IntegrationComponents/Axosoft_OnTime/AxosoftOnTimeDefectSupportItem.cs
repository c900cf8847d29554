namespace VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime
{
	/// <summary>One of the tracker's lookup values for defects (a status type): its ID, name and list order.</summary>
	public class AxosoftOnTimeDefectSupportItem
	{
		/// <summary>The value's ID.</summary>
		public int GenID;
		/// <summary>Its name.</summary>
		public string Name;
		/// <summary>Where it is listed (lower first).</summary>
		public int DisplayOrder;

		public AxosoftOnTimeDefectSupportItem( int nGenID, string strName, int nDisplayOrder )
		{
			GenID = nGenID;
			Name = ( strName != null ) ? strName : string.Empty;
			DisplayOrder = nDisplayOrder;
		}
	}
}
