using System;

namespace ClassicService
{
	/// <summary>
	/// One entry of an item's SourceSafe history.
	/// </summary>
	public interface IVSStoSOSVersion : IDisposable
	{
		string Action { get; }
		string Comment { get; }
		DateTime Date { get; }
		string Label { get; }

		/// <summary>The label's comment; empty when the entry carries no label.</summary>
		string LabelComment { get; }

		string Username { get; }
		int VersionNumber { get; }

		/// <summary>The spec of the item as it was at this version.</summary>
		string VersionSpec { get; }

		/// <summary>The item as it was at this version.</summary>
		IVSStoSOSItem GetVSSItem();
	}
}
