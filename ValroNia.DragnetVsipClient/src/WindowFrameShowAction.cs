using System;

namespace ValroNia.DragnetVsipClient
{
	/// <summary>
	/// What DragnetDocumentManager.Open does with the new document window.
	/// </summary>
	public enum WindowFrameShowAction
	{
		Show,
		ShowNoActivate,
		Hide,
		DontShow
	}
}
