using System;

namespace VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime.DefectService
{
	/// <summary>A defect of the OnTime tracker, as its defect web service sends it.</summary>
	[Serializable]
	[System.Xml.Serialization.XmlType( Namespace = OnTimeService.NS )]
	public class Defect : OnTimeItem
	{
		/// <summary>The defect's number.</summary>
		public int DefectId;
		/// <summary>When it was found.</summary>
		public DateTime DateFound;
	}
}
