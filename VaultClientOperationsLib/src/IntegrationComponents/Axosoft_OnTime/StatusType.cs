using System;

namespace VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime
{
	/// <summary>A status type of the tracker, as its type web service sends it.</summary>
	[Serializable]
	[System.Xml.Serialization.XmlType( Namespace = OnTimeService.NS )]
	public class StatusType
	{
		/// <summary>The type's ID.</summary>
		public int StatusTypeId;
		/// <summary>The type's name.</summary>
		public string Name;
		/// <summary>Where it is listed (lower first).</summary>
		public int DisplayOrder;
	}
}
