// Stands in for mshtml.IHTMLElementCollection of Microsoft.mshtml (the MSHTML interop assembly, not served). Declared as a dispatch
// interface with the MSHTML interface ID: on Windows the WebBrowser's Document.DomDocument is an MSHTML COM object, the
// cast asks it for this interface and each member is called by name through IDispatch. Under Mono the WebBrowser has
// no MSHTML engine (its Document is null here, and never a COM object), so nothing implements these interfaces there
// and the callers find no document.
using System.Collections;
using System.Runtime.InteropServices;

namespace mshtml
{
	/// <summary>A collection of elements, enumerated with foreach.</summary>
	[ComImport, Guid("3050F21F-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IHTMLElementCollection : IEnumerable
	{
		/// <summary>The enumerator over the elements (the collection's _newEnum).</summary>
		[DispId(-4)]
		new IEnumerator GetEnumerator();
	}
}
