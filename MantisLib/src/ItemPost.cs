using System;

namespace MantisLib
{
	/// <summary>
	/// Base of what is posted to an item (comments, attachments). The Dragnet web service proxy
	/// names it as a known type for XML serialization; it carries no data of its own.
	/// </summary>
	[Serializable]
	public class ItemPost
	{
	}
}
