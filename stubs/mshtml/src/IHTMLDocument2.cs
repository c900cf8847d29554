// Stands in for mshtml.IHTMLDocument2 of Microsoft.mshtml (the MSHTML interop assembly, not served). Declared as a dispatch
// interface with the MSHTML interface ID: on Windows the WebBrowser's Document.DomDocument is an MSHTML COM object, the
// cast asks it for this interface and each member is called by name through IDispatch. Under Mono the WebBrowser has
// no MSHTML engine (its Document is null here, and never a COM object), so nothing implements these interfaces there
// and the callers find no document.
using System.Runtime.InteropServices;

namespace mshtml
{
	/// <summary>An HTML document: its body, edit mode, selection and editing-command state.</summary>
	[ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IHTMLDocument2
	{
		/// <summary>The body element (an IHTMLElement that is also an IHTMLBodyElement).</summary>
		IHTMLElement body { get; }

		/// <summary>"On" lets the user edit the document, "Off" makes it read-only ("Inherit" when never set).</summary>
		string designMode { get; set; }

		/// <summary>The user's current selection.</summary>
		IHTMLSelectionObject selection { get; }

		/// <summary>Whether the editing command (e.g. "Unlink", "Undo") can run now.</summary>
		bool queryCommandEnabled(string cmdID);

		/// <summary>The editing command's current value (e.g. true when "Bold" applies to the selection).</summary>
		object queryCommandValue(string cmdID);
	}
}
