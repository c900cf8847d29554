// Stands in for mshtml.IHTMLElement of Microsoft.mshtml (the MSHTML interop assembly, not served). Declared as a dispatch
// interface with the MSHTML interface ID: on Windows the WebBrowser's Document.DomDocument is an MSHTML COM object, the
// cast asks it for this interface and each member is called by name through IDispatch. Under Mono the WebBrowser has
// no MSHTML engine (its Document is null here, and never a COM object), so nothing implements these interfaces there
// and the callers find no document.
using System.Runtime.InteropServices;

namespace mshtml
{
	/// <summary>An element of a document.</summary>
	[ComImport, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IHTMLElement
	{
		/// <summary>The tag name in upper case (e.g. "A").</summary>
		string tagName { get; }

		/// <summary>The direct child elements (an IHTMLElementCollection).</summary>
		object children { get; }

		/// <summary>The attribute's value, or null; lFlags 0 matches the name without regard to case.</summary>
		object getAttribute(string strAttributeName, int lFlags);

		/// <summary>Sets the attribute; lFlags 0 matches the name without regard to case.</summary>
		void setAttribute(string strAttributeName, object AttributeValue, int lFlags);
	}
}
