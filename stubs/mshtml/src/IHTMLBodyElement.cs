// Stands in for mshtml.IHTMLBodyElement of Microsoft.mshtml (the MSHTML interop assembly, not served). Declared as a dispatch
// interface with the MSHTML interface ID: on Windows the WebBrowser's Document.DomDocument is an MSHTML COM object, the
// cast asks it for this interface and each member is called by name through IDispatch. Under Mono the WebBrowser has
// no MSHTML engine (its Document is null here, and never a COM object), so nothing implements these interfaces there
// and the callers find no document.
using System.Runtime.InteropServices;

namespace mshtml
{
	/// <summary>The body element of a document.</summary>
	[ComImport, Guid("3050F1D8-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IHTMLBodyElement
	{
		/// <summary>A text range over the whole body.</summary>
		IHTMLTxtRange createTextRange();
	}
}
