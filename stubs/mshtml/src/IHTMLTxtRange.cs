// Stands in for mshtml.IHTMLTxtRange of Microsoft.mshtml (the MSHTML interop assembly, not served). Declared as a dispatch
// interface with the MSHTML interface ID: on Windows the WebBrowser's Document.DomDocument is an MSHTML COM object, the
// cast asks it for this interface and each member is called by name through IDispatch. Under Mono the WebBrowser has
// no MSHTML engine (its Document is null here, and never a COM object), so nothing implements these interfaces there
// and the callers find no document.
using System.Runtime.InteropServices;

namespace mshtml
{
	/// <summary>A range of text in a document.</summary>
	[ComImport, Guid("3050F220-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IHTMLTxtRange
	{
		/// <summary>The range's plain text.</summary>
		string text { get; set; }

		/// <summary>The element that contains the whole range.</summary>
		IHTMLElement parentElement();

		/// <summary>Shrinks the range to its start (true) or its end (false).</summary>
		void collapse(bool Start);

		/// <summary>Makes the range the user's selection.</summary>
		void select();

		/// <summary>Scrolls the range into view, aligned at the top (true) or bottom (false).</summary>
		void scrollIntoView(bool fStart);

		/// <summary>Moves the range to cover the element's text.</summary>
		void moveToElementText(IHTMLElement element);

		/// <summary>Runs an editing command (e.g. "CreateLink", "Unlink") on the range.</summary>
		bool execCommand(string cmdID, bool showUI, object value);
	}
}
