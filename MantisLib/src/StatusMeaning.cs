using System;

namespace MantisLib
{
	/// <summary>
	/// The names the web pages give a status's meaning; the values are those of ItemStatusType
	/// (Pending is Resolved, Closed is Completed).
	/// </summary>
	public enum StatusMeaning
	{
		Open = ItemStatusType.Open,
		Pending = ItemStatusType.Resolved,
		Closed = ItemStatusType.Completed
	}
}
