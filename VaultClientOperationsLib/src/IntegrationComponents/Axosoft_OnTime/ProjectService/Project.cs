using System;

namespace VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime.ProjectService
{
	/// <summary>A tracker project, as its project web service sends it (0: no parent).</summary>
	[Serializable]
	[System.Xml.Serialization.XmlType( Namespace = OnTimeService.NS )]
	public class Project
	{
		/// <summary>The project's ID.</summary>
		public int ProjectId;
		/// <summary>The project it is part of (0 for a top project).</summary>
		public int ParentId;
		/// <summary>The project's name.</summary>
		public string Name;
	}
}
