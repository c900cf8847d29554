/*
 * Hosts a WebBrowser in design mode under a toolbar to act as a rich-text HTML editor control.
 * Content comes in through the HTML property or AppendHTML. When no document exists yet, the page
 * is built through DocumentText, and the DocumentCompleted handler then attaches DOM event
 * handlers and applies any body style that AppendHTML had to defer. Toolbar clicks run MSHTML
 * editing commands only while the ReadOnly setter has turned editing on. Selection and key events
 * keep the buttons' checked and enabled state in step with the document. While the control has
 * focus, each parent form's AcceptButton is held aside and restored on leave.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web;

using VaultLib;

namespace VaultClientUILib
{
	public class WebBrowserEdit: UserControl
	{
		#region Private data members
		private System.ComponentModel.IContainer components;
		private ToolStrip toolStrip;
		private WebBrowser webBrowser;
		private ToolStripButton toolbtnBold;
		private ToolStripButton toolbtnItalic;
		private ToolStripButton toolbtnUnderline;
		private ToolStripSeparator toolSep1;
		private ToolStripButton toolbtnUndo;
		private ToolStripButton toolbtnRedo;
		private ToolStripSeparator toolSep2;
		private ToolStripButton toolbtnUnorderedList;
		private ToolStripButton toolbtnOrderedList;
		private ToolStripSeparator toolSep3;
		private ToolStripButton toolbtnLink;
		private ToolStripButton toolbtnUnlink;
		private ToolStripSeparator toolSep4;
		private ToolStripButton toolbtnHTMLSource;
		private ToolStripButton toolbtnCode;

		/// <summary>
		/// Last DOM document seen by GetHtmlDoc2; it keeps the previous document when
		/// webBrowser.Document is null.
		/// </summary>
		private mshtml.IHTMLDocument2 _iHtmlDoc2 = null;
		/// <summary>
		/// Taken around GetHtmlDoc2 and the edit flag in ReadOnly, the HTML setter,
		/// DocumentCompleted, the link handler and the selection helpers.
		/// </summary>
		private object _objLock = new object();
		/// <summary>
		/// False until the ReadOnly setter has run once, so the first assignment always applies
		/// toolbar state and designMode, even when the value matches the current flag.
		/// </summary>
		private bool _bInitialized = false;
		/// <summary>
		/// True while designMode is on; every toolbar command handler and both browser event
		/// handlers test it before touching the document.
		/// </summary>
		private bool _bCanEditDocument = false;
		/// <summary>
		/// Each ancestor form mapped to the AcceptButton it had when focus entered this control, so
		/// Leave can put it back.
		/// </summary>
		private Dictionary<Form, IButtonControl> _hashParentAcceptButtons = new Dictionary<Form,IButtonControl>();
		/// <summary>
		/// Default family, used in the initial page's body style and restored when FontFamily is
		/// set to null or empty.
		/// </summary>
		private string _strFontFamily = "MS Sans Serif";
		private int _nFontSize = 8; // pt
		/// <summary>
		/// Style string from AppendHTML waiting for a body to exist; DocumentCompleted applies it
		/// once and resets it to null.
		/// </summary>
		private string _strPendingBodyStyle = null;

		/// <summary>
		/// The delegate instances given to AttachEventHandler are kept so the same objects can
		/// later be handed to DetachEventHandler.
		/// </summary>
		private EventHandler _onBrowserSelectionChangeHandler = null;
		private EventHandler _onBrowserContentChanged = null;
		#endregion

		/// <summary>
		/// Navigation is off so clicking a link in the edited content does not leave the page, and
		/// drop is off so dragged items cannot replace the document. Link and Unlink stay disabled
		/// until a selection event enables them.
		/// </summary>
		public WebBrowserEdit()
		{
			InitializeComponent();

			webBrowser.Dock = DockStyle.Fill;
			webBrowser.WebBrowserShortcutsEnabled = true;
			webBrowser.ScriptErrorsSuppressed = true;
			webBrowser.AllowWebBrowserDrop = false;
			webBrowser.AllowNavigation = false;
			toolbtnLink.Enabled = false;
			toolbtnUnlink.Enabled = false;
		}

		#region Get methods
		/// <summary>
		/// The current DOM document is cached on each call, so a newly loaded page replaces the
		/// old one. Callers take _objLock around this call.
		/// </summary>
		private mshtml.IHTMLDocument2 GetHtmlDoc2()
		{
			if (null != webBrowser.Document)
			{
				_iHtmlDoc2 = (mshtml.IHTMLDocument2)webBrowser.Document.DomDocument;
			}
			return _iHtmlDoc2;
		}

		private bool GetEditDocumentFlag()
		{
			return _bCanEditDocument;
		}
		#endregion

		#region UI
		/// <summary>
		/// Switch between edit and read mode
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				// The flag is reset first, so a missing document or a COM failure in the try block
				// leaves it false.
				_bCanEditDocument = false;
				try
				{
					lock (_objLock)
					{
						if (null != GetHtmlDoc2())
						{
							// designMode is compared without regard to case, since the setter
							// writes "On" and "Off" but the document may report another casing.
							_bCanEditDocument = (0 == String.Compare(_iHtmlDoc2.designMode, "on", true));
						}
					}
				}
				catch
				{}
				return _bCanEditDocument;
			}

			set
			{
				try
				{
					lock (_objLock)
					{
						// Work is skipped when the flag already matches the requested edit state,
						// except on the very first call. Example: the flag starts false, so
						// ReadOnly = false compares false with false, but !_bInitialized still
						// forces the update.
						if (_bCanEditDocument != value || !_bInitialized)
						{
							// Enable toolbar buttons
							if (value)
							{
								// Document in read only mode, disable all toolstrip items
								foreach (ToolStripItem item in toolStrip.Items)
								{
									item.Enabled = false;
								}
							}
							else
							{
								// Undo, Redo, Link and Unlink are left as they are; the
								// content-change and selection-change handlers set them from the
								// document's command state.
								toolbtnBold.Enabled = true;
								toolbtnItalic.Enabled = true;
								toolbtnUnderline.Enabled = true;
								toolbtnOrderedList.Enabled = true;
								toolbtnUnorderedList.Enabled = true;
								toolbtnHTMLSource.Enabled = true;
								toolbtnCode.Enabled = true;
							}
							
							// The flag is the inverse of the ReadOnly value. designMode is then
							// switched to match; with no document, only the flag and the buttons
							// change.
							_bCanEditDocument = !value;
							mshtml.IHTMLDocument2 htmlDoc2 = GetHtmlDoc2();
							if (null != htmlDoc2)
							{
								htmlDoc2.designMode = ((_bCanEditDocument) ? "On" : "Off");
							}
						}
						_bInitialized = true;
					}
				}
				catch
				{}
			}
		}
		#endregion

		/// <summary>
		/// Merges new values into the body's inline style. Each semicolon-separated entry of the
		/// current style is matched against each uppercased key by prefix. A declaration is
		/// rewritten only when nothing but whitespace lies between the matched name and its colon.
		/// </summary>
		private void _addStyleToBody(System.Collections.Specialized.NameValueCollection nvc)
		{
			if (null != webBrowser.Document && null != webBrowser.Document.Body &&
				null != nvc && nvc.Count > 0)
			{
				System.Text.StringBuilder sbStyle = new System.Text.StringBuilder();
				string strCurrentStyle = webBrowser.Document.Body.Style;
				if (null != strCurrentStyle)
				{
					System.Collections.Specialized.NameValueCollection nvcNewStyle = new System.Collections.Specialized.NameValueCollection(nvc.Count);
					for (int i = 0; i < nvc.Count; i++)
					{
						nvcNewStyle.Add(nvc.GetKey(i).Trim().ToUpper(), nvc.Get(i));
					}
					string[] saStyleAttributes = strCurrentStyle.Split(new char[]{';'});
					for (int i = 0, n = saStyleAttributes.Length; i < n; ++i)
					{
						for (int j = 0; j < nvcNewStyle.Count; ++j)
						{
							string strCurStyleName = nvcNewStyle.GetKey(j);
							string strStyleAtrribName = saStyleAttributes[i].TrimStart(new char[] {' ', '\t', '\r', '\n'}).ToUpper();
							if (strStyleAtrribName.StartsWith(strCurStyleName))
							{
								// Index just past the name in the untrimmed entry, found as
								// leading whitespace length plus key length. Example: entry "
								// font-size:8pt" with key FONT-SIZE gives 1 + 9 = 10, which is the
								// colon's index, so the gap is empty and the entry becomes "
								// font-size:" plus the new value.
								int nStart = saStyleAttributes[i].Length - saStyleAttributes[i].TrimStart(new char[] {' ', '\t', '\r', '\n'}).Length + strCurStyleName.Length;
								int n1 = saStyleAttributes[i].IndexOf(':', nStart);
								// IndexOf returns -1 when the entry has no colon after the name,
								// which sends it to the no-value branch.
								if (n1 > 0)
								{
									// A key such as FONT checked against "font-size:8pt" fails
									// here because "-size" lies before the colon, so only the
									// exact property is rewritten.
									if (0 == saStyleAttributes[i].Substring(nStart, n1 - nStart).Trim().Length)
									{
										saStyleAttributes[i] = string.Format("{0}:{1}",
											saStyleAttributes[i].Substring(0, n1), nvcNewStyle.Get(j));
									}
								}
								else if (strStyleAtrribName == strCurStyleName) // no value
								{
									// An entry that is just the property name, with no colon, gets
									// ":value" appended.
									saStyleAttributes[i] = string.Format("{0}:{1}", saStyleAttributes[i], nvcNewStyle.Get(j));
								}
							}
							// Every entry is written back with a trailing semicolon once per key;
							// the single-pair overload is the only shown caller and passes one
							// key, so each entry is written once.
							sbStyle.AppendFormat("{0};", saStyleAttributes[i]);
						}
					}
					// nvc.Count > 0 and Split returning at least one entry mean something was
					// appended, so trimming one character is always possible here.
					sbStyle.Length -= 1; // remove ';'
				}
				else
				{
					// With no inline style at all, the pairs are written as given, without the
					// uppercasing used in the merge path.
					for (int i = 0; i < nvc.Count; i++)
					{
						sbStyle.AppendFormat("{0}:{1};", nvc.GetKey(i), nvc.Get(i));
					}
					sbStyle.Length -= 1; // remove ';'
				}
				webBrowser.Document.Body.Style = sbStyle.ToString();
			}
		}

		/// <summary>
		/// Wraps one name/value pair for the collection overload, turning a null value into an
		/// empty string; a null or empty name makes this do nothing.
		/// </summary>
		private void _addStyleToBody(string strStyleAttribute, string strNewStyleAttrValue)
		{
			if (!string.IsNullOrEmpty(strStyleAttribute)) // empty string is allowed for new style value
			{
				System.Collections.Specialized.NameValueCollection nvc = new System.Collections.Specialized.NameValueCollection(1);
				nvc.Add(strStyleAttribute, (null != strNewStyleAttrValue) ? strNewStyleAttrValue : string.Empty);
				_addStyleToBody(nvc);
			}
		}

		/// <summary>
		/// Each entry goes through the single-pair overload, so the body style is merged one
		/// property at a time.
		/// </summary>
		private void _addStyleStringToBody(string strStyle)
		{
			// "color:red;font-size:10pt" is split at the first colon of each entry. Entries with
			// no colon, or a colon first, are skipped.
			string[] aStyles = strStyle.Split(new char[] {';'});
			foreach (string strStyleAttrib in aStyles)
			{
				int n = strStyleAttrib.IndexOf(':');
				if (n > 0)
				{
					_addStyleToBody(strStyleAttrib.Substring(0, n), strStyleAttrib.Substring(n + 1));
				}
			}
		}

		/// <summary>
		/// Handlers are detached only while a body exists; without one, the stored delegates are
		/// kept as they are.
		/// </summary>
		private void DetachBrowserEventHandlers()
		{
			if (null != webBrowser.Document && null != webBrowser.Document.Body)
			{
				if (null != _onBrowserSelectionChangeHandler)
				{
					webBrowser.Document.DetachEventHandler("onselectionchange", _onBrowserSelectionChangeHandler);
					_onBrowserSelectionChangeHandler = null;
				}
				if (null != _onBrowserContentChanged)
				{
					webBrowser.Document.DetachEventHandler("onkeydown", _onBrowserContentChanged);
					webBrowser.Document.DetachEventHandler("oncut", _onBrowserContentChanged);
					webBrowser.Document.DetachEventHandler("onpaste", _onBrowserContentChanged);
					_onBrowserContentChanged = null;
				}
			}
		}

		/// <summary>
		/// The HTML setter detaches first and passes false. DocumentCompleted passes true because
		/// it can fire after handlers were already attached, and attaching again without detaching
		/// would register a second delegate.
		/// </summary>
		private void AttachBrowserEventHandlers(bool bDetachExistingHandlers)
		{
			if (null != webBrowser.Document && null != webBrowser.Document.Body)
			{
				if (bDetachExistingHandlers)
				{
					if (null != _onBrowserSelectionChangeHandler)
					{
						webBrowser.Document.DetachEventHandler("onselectionchange", _onBrowserSelectionChangeHandler);
						_onBrowserSelectionChangeHandler = null;
					}
					if (null != _onBrowserContentChanged)
					{
						webBrowser.Document.DetachEventHandler("onkeydown", _onBrowserContentChanged);
						webBrowser.Document.DetachEventHandler("oncut", _onBrowserContentChanged);
						webBrowser.Document.DetachEventHandler("onpaste", _onBrowserContentChanged);
						_onBrowserContentChanged = null;
					}
				}

				// Selection changes drive the formatting and link buttons. Key presses, cuts and
				// pastes share one delegate that refreshes Undo and Redo.
				_onBrowserSelectionChangeHandler = new EventHandler(this.OnBrowserSelectionChange);
				webBrowser.Document.AttachEventHandler("onselectionchange", _onBrowserSelectionChangeHandler);

				_onBrowserContentChanged = new EventHandler(this.OnBrowserContentChanged);
				webBrowser.Document.AttachEventHandler("onkeydown", _onBrowserContentChanged);
				webBrowser.Document.AttachEventHandler("oncut", _onBrowserContentChanged);
				webBrowser.Document.AttachEventHandler("onpaste", _onBrowserContentChanged);
			}
		}

		#region Public properties
		public string FontFamily
		{
			get { return _strFontFamily; }
			set
			{
				// Null or empty falls back to the default. The value is applied to the body at
				// once when a body exists; otherwise it is only stored, and the next page the HTML
				// setter builds uses it.
				_strFontFamily = (!string.IsNullOrEmpty(value)) ? value : "MS Sans Serif";
				_addStyleToBody("font-family", _strFontFamily);
			}
		}

		public int FontSize
		{
			get { return _nFontSize; }
			set
			{
				// Clamped to 6 through 32: 40 becomes 32 and 3 becomes 6. The number is passed as
				// plain text to the body style.
				_nFontSize = Math.Min(Math.Max(value, 6), 32);
				_addStyleToBody("font-size", _nFontSize.ToString());
			}
		}
		#endregion

		#region Set/Get Html
		public string HTML
		{
			get
			{
				// Only the body's inner HTML is returned, so head content and the body's own style
				// are not part of the result; with no body, the result is empty.
				string html = string.Empty;
				if (null != webBrowser.Document && null != webBrowser.Document.Body)
				{
					html = webBrowser.Document.Body.InnerHtml;
				}
				return html;
			}
			set
			{
				lock (_objLock)
				{
					// Handlers are detached before the content is replaced and attached again
					// after. When no body exists yet, the attach call does nothing, and
					// DocumentCompleted attaches them once the new page loads.
					DetachBrowserEventHandlers();
                        
					if (null != value)
					{
						if (null == webBrowser.Document || null == webBrowser.Document.Body)
						{
							// With no document yet, a full page is built with the current font as
							// the body's inline style. DocumentText loads asynchronously, so Body
							// is not available right after this assignment.
							webBrowser.DocumentText = string.Format(
													"<html>" +
													"<head>" +
													"<meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\"/>" +
													"</head>" +
													"<body style=\"font-size:{0}pt; font-family:{1}\">" +
													"{2}" +
													"</body>" +
													"</html>",
													_nFontSize, _strFontFamily, (null != value) ? value : string.Empty);
						}
						else
						{
							// An existing body keeps its style; only its inner HTML is swapped.
							webBrowser.Document.Body.InnerHtml = value;
						}
					}
					else
					{
						// A null value loads a blank page, and DocumentCompleted then attaches
						// handlers to it.
						webBrowser.Navigate("about:blank");
					}
					AttachBrowserEventHandlers(false);
				}
			}
		}
		#endregion

		/// <summary>
		/// Each formatting button runs the matching MSHTML command on the current selection, and
		/// only while editing is enabled.
		/// </summary>
		private void toolbtnBold_Click(object sender, EventArgs e)
		{
			if (_bCanEditDocument && null != webBrowser.Document)
			{
				webBrowser.Document.ExecCommand("Bold", false, null);
			}
		}

		private void toolbtnItalic_Click(object sender, EventArgs e)
		{
			if (_bCanEditDocument && null != webBrowser.Document)
			{
				webBrowser.Document.ExecCommand("Italic", false, null);
			}
		}

		private void toolbtnUnderline_Click(object sender, EventArgs e)
		{
			if (_bCanEditDocument && null != webBrowser.Document)
			{
				webBrowser.Document.ExecCommand("Underline", false, null);
			}
		}

		private void toolbtnUndo_Click(object sender, EventArgs e)
		{
			if (_bCanEditDocument && null != webBrowser.Document)
			{
				webBrowser.Document.ExecCommand("Undo", false, null);
			}
		}

		private void toolbtnRedo_Click(object sender, EventArgs e)
		{
			if (_bCanEditDocument && null != webBrowser.Document)
			{
				webBrowser.Document.ExecCommand("Redo", false, null);
			}
		}

		private void toolbtnUnorderedList_Click(object sender, EventArgs e)
		{
			if (_bCanEditDocument && null != webBrowser.Document)
			{
				webBrowser.Document.ExecCommand("InsertUnorderedList", false, null);
			}
		}

		private void toolbtnOrderedList_Click(object sender, EventArgs e)
		{
			if (_bCanEditDocument && null != webBrowser.Document)
			{
				webBrowser.Document.ExecCommand("InsertOrderedList", false, null);
			}
		}

		#region Browser selection
		/// <summary>
		/// When htmlDoc2 is null, the control's own document is fetched under the lock. The result
		/// is null when there is no document or no selection object.
		/// </summary>
		public mshtml.IHTMLTxtRange GetBrowserSelectionRange(mshtml.IHTMLDocument2 htmlDoc2)
		{
			mshtml.IHTMLTxtRange htmlTextRange = null;
			if (null == htmlDoc2)
			{
				lock (_objLock)
				{
					htmlDoc2 = GetHtmlDoc2();
				}
			}
			if (null != htmlDoc2)
			{
				mshtml.IHTMLSelectionObject selObj = htmlDoc2.selection;
				if (null != selObj)
				{
					htmlTextRange = (mshtml.IHTMLTxtRange)selObj.createRange();
				}
			}
			return htmlTextRange;
		}

		/// <summary>
		/// Returns an empty string, never null, when there is no document, no range or no selected
		/// text.
		/// </summary>
		public string GetSelectedText(mshtml.IHTMLDocument2 htmlDoc2)
		{
			string strText = string.Empty;
			if (null == htmlDoc2)
			{
				lock (_objLock)
				{
					htmlDoc2 = GetHtmlDoc2();
				}
			}
			if (null != htmlDoc2)
			{
				mshtml.IHTMLTxtRange htmlTextRange = GetBrowserSelectionRange(htmlDoc2);
				if (null != htmlTextRange)
				{
					strText = !string.IsNullOrEmpty(htmlTextRange.text) ? htmlTextRange.text : string.Empty;
				}
			}
			return strText;
		}
		#endregion

		/// <summary>
		/// Focusing the document's window puts the caret inside the content; the browser control
		/// itself is focused only when no document window exists.
		/// </summary>
		public void FocusOnWebControl()
		{
			if (null != webBrowser.Document && null != webBrowser.Document.Window)
			{
				webBrowser.Document.Window.Focus();
			}
			else
			{
				webBrowser.Focus();
			}
		}

		public void AppendHTML(string strHTMLText, string strStyle, bool bMoveInsertionPointToEndOfBody)
		{
			if (!string.IsNullOrEmpty(strHTMLText))
			{
				if (null != webBrowser.Document && null != webBrowser.Document.Body)
				{
					// With a body present, the fragment goes into a new div appended at the end of
					// the body, and strStyle styles only that div.
					HtmlElement htmlDiv = webBrowser.Document.CreateElement("div");
					htmlDiv.InnerHtml = strHTMLText;
					if (!string.IsNullOrEmpty(strStyle))
					{
						htmlDiv.Style = strStyle;
					}
					htmlDiv = webBrowser.Document.Body.AppendChild(htmlDiv);
				}
				else
				{
					// With no body, the fragment becomes the whole content through the HTML
					// setter, which starts an asynchronous page load.
					HTML = strHTMLText;
					if (!string.IsNullOrEmpty(strStyle))
					{
						// With no body yet, the style is applied to the body instead of to a
						// wrapper div, once the page has finished loading.
						if (null != webBrowser.Document && null != webBrowser.Document.Body)
						{
							_addStyleStringToBody(strStyle);
						}
						else
						{
							_strPendingBodyStyle = strStyle;
						}
					}
				}
				if (bMoveInsertionPointToEndOfBody)
				{
					// Collapsing a body-wide range to its end and selecting it puts the caret
					// after the last content and scrolls there. While the page is still loading
					// there is no body, and this step is skipped.
					mshtml.IHTMLDocument2 htmlDocument2 = GetHtmlDoc2();
					if (null != htmlDocument2 && null != htmlDocument2.body)
					{
						mshtml.IHTMLTxtRange rng = ((mshtml.IHTMLBodyElement)htmlDocument2.body).createTextRange();
						rng.collapse(false); // false = move to the end of document
						rng.select();
						rng.scrollIntoView(true);
					}
				}
			}
		}

		private void toolbtnLink_Click(object sender, EventArgs e)
		{
			if (_bCanEditDocument && null != webBrowser.Document)
			{
				mshtml.IHTMLDocument2 htmlDoc2 = null;
				lock (_objLock)
				{
					htmlDoc2 = GetHtmlDoc2();
				}
				if (null != htmlDoc2)
				{
					mshtml.IHTMLTxtRange htmlTextRange = GetBrowserSelectionRange(htmlDoc2);
					mshtml.IHTMLElement htmlElement = null;
					if (null != htmlTextRange)
					{
						htmlElement = (mshtml.IHTMLElement)htmlTextRange.parentElement();
					}
					string strURL = string.Empty;
					VaultClientUILib.Framework2_0Components.FormWebBrowserEditLink.TargetType enumTargetAttrib = VaultClientUILib.Framework2_0Components.FormWebBrowserEditLink.TargetType.None;
					string strTitle = string.Empty;
					// Existing href, target and title are read only when Unlink is enabled, that
					// is when the selection sits in a link. Each read has its own guard, so one
					// failing attribute does not stop the others.
					if (toolbtnUnlink.Enabled && null != htmlElement)
					{
						object objValue = null;
						try
						{
							objValue = htmlElement.getAttribute("href", 0);
							if (null != objValue)
							{
								strURL = HttpUtility.HtmlDecode(objValue.ToString());
							}
						}
						catch
						{ }
						char[] acDoubleQuote = new char[] {'\"'};
						try
						{
							objValue = htmlElement.getAttribute("target", 0);
							if (null != objValue)
							{
								// Surrounding double quotes are stripped. Only _blank and _self
								// are mapped; any other target leaves the dialog at None.
								string strTargetAttrib = objValue.ToString().TrimEnd(acDoubleQuote).TrimStart(acDoubleQuote);
								if (0 == string.Compare(strTargetAttrib, "_blank", true))
								{
									enumTargetAttrib = VaultClientUILib.Framework2_0Components.FormWebBrowserEditLink.TargetType.NewWindow;
								}
								else if (0 == string.Compare(strTargetAttrib, "_self", true))
								{
									enumTargetAttrib = VaultClientUILib.Framework2_0Components.FormWebBrowserEditLink.TargetType.ExistingWindow;
								}
							}
						}
						catch
						{ }
						try
						{
							objValue = htmlElement.getAttribute("title", 0);
							if (null != objValue)
							{
								strTitle = HttpUtility.HtmlDecode(objValue.ToString().TrimEnd(acDoubleQuote).TrimStart(acDoubleQuote));
							}
						}
						catch
						{ }
					}
					VaultClientUILib.Framework2_0Components.FormWebBrowserEditLink dlg = new VaultClientUILib.Framework2_0Components.FormWebBrowserEditLink();
					dlg.LinkURL = strURL;
					dlg.LinkTargetAttribute = enumTargetAttrib;
					dlg.LinkTitle = strTitle;
					// Cancelling leaves the document unchanged, and so does a missing selection
					// range.
					if (DialogResult.OK == dlg.ShowDialog(this) && null != htmlTextRange)
					{
						// With an empty selection, such as a caret inside an existing link, the
						// range is widened to the whole text of its parent element so the new link
						// covers it.
						if (string.IsNullOrEmpty(htmlTextRange.text))
						{
							htmlTextRange.moveToElementText(htmlElement);
						}
						if (toolbtnUnlink.Enabled)
						{
							// An existing link is removed first, then CreateLink wraps the range
							// with the HTML-encoded URL.
							htmlTextRange.execCommand("Unlink", false, null);
						}
						htmlTextRange.execCommand("CreateLink", false, HttpUtility.HtmlEncode(dlg.LinkURL));
						htmlElement = (mshtml.IHTMLElement)htmlTextRange.parentElement();
						if (null != htmlElement)
						{
							// When the range's parent is an anchor, target and title are set on
							// it. A target of None leaves the target attribute as it was, and an
							// empty title leaves the title as it was.
							if (0 == string.Compare(htmlElement.tagName, "A", true))
							{
								string strTagValue;
								if (dlg.LinkTargetAttribute == VaultClientUILib.Framework2_0Components.FormWebBrowserEditLink.TargetType.NewWindow)
								{
									strTagValue = "_blank";
									htmlElement.setAttribute("target", strTagValue, 0);
								}
								else if (dlg.LinkTargetAttribute == VaultClientUILib.Framework2_0Components.FormWebBrowserEditLink.TargetType.ExistingWindow)
								{
									strTagValue = "_self";
									htmlElement.setAttribute("target", strTagValue, 0);
								}
								if (dlg.LinkTitle.Length > 0)
								{
									htmlElement.setAttribute("title", HttpUtility.HtmlEncode(dlg.LinkTitle), 0);
								}
							}
							else
							{
								// Otherwise each direct child anchor of the parent element gets
								// the same target and title, with the same rules for None and an
								// empty title.
								string strTagValue = string.Empty;
								if (dlg.LinkTargetAttribute == VaultClientUILib.Framework2_0Components.FormWebBrowserEditLink.TargetType.NewWindow)
								{
									strTagValue = "_blank";
								}
								else if (dlg.LinkTargetAttribute == VaultClientUILib.Framework2_0Components.FormWebBrowserEditLink.TargetType.ExistingWindow)
								{
									strTagValue = "_self";
								}
								mshtml.IHTMLElementCollection htmlElemCol = (mshtml.IHTMLElementCollection)htmlElement.children;
								foreach(mshtml.IHTMLElement elem in htmlElemCol)
								{
									if (0 == string.Compare(elem.tagName, "A", true))
									{
										if (strTagValue.Length > 0)
										{
											elem.setAttribute("target", strTagValue, 0);
										}
										if (dlg.LinkTitle.Length > 0)
										{
											elem.setAttribute("title", HttpUtility.HtmlEncode(dlg.LinkTitle), 0);
										}
									}
								}
							}
						}
						htmlTextRange.select();
					}
					dlg.Dispose();
				}
			}
		}

		/// <summary>
		/// Removes the link around the current selection, and only while editing is enabled.
		/// </summary>
		private void toolbtnUnlink_Click(object sender, EventArgs e)
		{
			if (_bCanEditDocument && null != webBrowser.Document)
			{
				webBrowser.Document.ExecCommand("Unlink", false, null);
			}
		}

		/// <summary>
		/// Edits the raw body HTML in a dialog. OK writes it back through the HTML setter, which
		/// also re-attaches the browser handlers. There is no edit-flag check here; the button
		/// itself is disabled while read only.
		/// </summary>
		private void toolbtnHTMLSource_Click(object sender, EventArgs e)
		{
			VaultClientUILib.Framework2_0Components.FormWebBrowserEditHTML dlg =
					new VaultClientUILib.Framework2_0Components.FormWebBrowserEditHTML();

			dlg.HTMLText = this.HTML;
			if (DialogResult.OK == dlg.ShowDialog(this))
			{
				this.HTML = dlg.HTMLText;
			}
			dlg.Dispose();
		}

		private void toolbtnCode_Click(object sender, EventArgs e)
		{
			// Not in use
		}

		#region Browser Events
		/// <summary>
		/// Keeps Bold, Italic and Underline checked to match the selection. Link is enabled either
		/// inside a link, where Unlink is available, or when any text is selected, so that a new
		/// link can be made from it.
		/// </summary>
		private void OnBrowserSelectionChange(object sender, EventArgs e)
		{
			if (_bCanEditDocument)
			{
				mshtml.IHTMLDocument2 htmlDoc2 = null;
				lock (_objLock)
				{
					htmlDoc2 = GetHtmlDoc2();
				}
				toolbtnBold.Checked = Convert.ToBoolean(htmlDoc2.queryCommandValue("Bold"));
				toolbtnItalic.Checked = Convert.ToBoolean(htmlDoc2.queryCommandValue("Italic"));
				toolbtnUnderline.Checked = Convert.ToBoolean(htmlDoc2.queryCommandValue("Underline"));
				toolbtnUnlink.Enabled = Convert.ToBoolean(htmlDoc2.queryCommandEnabled("Unlink"));
				toolbtnLink.Enabled = toolbtnUnlink.Enabled;
				if (!toolbtnLink.Enabled && GetSelectedText(htmlDoc2).Length > 0)
				{
					toolbtnLink.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Raised on keydown, cut and paste. It copies the document's Undo and Redo availability
		/// into the two buttons.
		/// </summary>
		private void OnBrowserContentChanged(object sender, EventArgs e)
		{
			if (_bCanEditDocument)
			{
				mshtml.IHTMLDocument2 htmlDoc2 = null;
				lock (_objLock)
				{
					htmlDoc2 = GetHtmlDoc2();
				}
				toolbtnUndo.Enabled = Convert.ToBoolean(htmlDoc2.queryCommandEnabled("Undo"));
				toolbtnRedo.Enabled = Convert.ToBoolean(htmlDoc2.queryCommandEnabled("Redo"));
			}
		}
		#endregion

		/// <summary>
		/// Runs after every page load, including loads started by DocumentText and about:blank. The
		/// pending style is copied and cleared before it is applied, so it takes effect once.
		/// </summary>
		private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			if (null != webBrowser.Document)
			{
				lock (_objLock)
				{
					AttachBrowserEventHandlers(true);
					if (null != _strPendingBodyStyle && null != webBrowser.Document.Body)
					{
						string strStyle = _strPendingBodyStyle;
						_strPendingBodyStyle = null;
						_addStyleStringToBody(strStyle);
					}
				}
			}
		}

		/// <summary>
		/// Walks every ancestor. Each Form found has its AcceptButton stored and cleared, so the
		/// Enter key goes to the editor instead of triggering the form's default button.
		/// </summary>
		private void WebBrowserEdit_Enter(object sender, EventArgs e)
		{
			_hashParentAcceptButtons.Clear();
			for (Control cnt = this.Parent; null != cnt; cnt = cnt.Parent)
			{
				if (cnt is Form)
				{
					Form frm = (Form)cnt;
					_hashParentAcceptButtons.Add(frm, frm.AcceptButton);
					frm.AcceptButton = null;
				}
			}
		}

		/// <summary>
		/// Restores every stored AcceptButton, including null ones, and then empties the map.
		/// </summary>
		private void WebBrowserEdit_Leave(object sender, EventArgs e)
		{
			foreach (KeyValuePair<Form, IButtonControl> frm_btn in _hashParentAcceptButtons)
			{
				frm_btn.Key.AcceptButton = frm_btn.Value;
			}
			_hashParentAcceptButtons.Clear();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer-created components are disposed only on an explicit dispose, before the base
		/// control is released.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the toolbar in display order and docks the browser below it. Bold, Italic and
		/// Underline use CheckOnClick, so a click toggles them before the selection handler syncs
		/// them again. Link and Unlink start disabled, and the code button is hidden.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebBrowserEdit));
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.toolbtnBold = new System.Windows.Forms.ToolStripButton();
			this.toolbtnItalic = new System.Windows.Forms.ToolStripButton();
			this.toolbtnUnderline = new System.Windows.Forms.ToolStripButton();
			this.toolSep1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolbtnUndo = new System.Windows.Forms.ToolStripButton();
			this.toolbtnRedo = new System.Windows.Forms.ToolStripButton();
			this.toolSep2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolbtnUnorderedList = new System.Windows.Forms.ToolStripButton();
			this.toolbtnOrderedList = new System.Windows.Forms.ToolStripButton();
			this.toolSep3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolbtnLink = new System.Windows.Forms.ToolStripButton();
			this.toolbtnUnlink = new System.Windows.Forms.ToolStripButton();
			this.toolSep4 = new System.Windows.Forms.ToolStripSeparator();
			this.toolbtnHTMLSource = new System.Windows.Forms.ToolStripButton();
			this.toolbtnCode = new System.Windows.Forms.ToolStripButton();
			this.webBrowser = new System.Windows.Forms.WebBrowser();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip
			// 
			this.toolStrip.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolbtnBold,
            this.toolbtnItalic,
            this.toolbtnUnderline,
            this.toolSep1,
            this.toolbtnUndo,
            this.toolbtnRedo,
            this.toolSep2,
            this.toolbtnUnorderedList,
            this.toolbtnOrderedList,
            this.toolSep3,
            this.toolbtnLink,
            this.toolbtnUnlink,
            this.toolSep4,
            this.toolbtnHTMLSource,
            this.toolbtnCode});
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip.Size = new System.Drawing.Size(150, 25);
			this.toolStrip.TabIndex = 0;
			// 
			// toolbtnBold
			// 
			this.toolbtnBold.CheckOnClick = true;
			this.toolbtnBold.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbtnBold.Image = ((System.Drawing.Image)(resources.GetObject("toolbtnBold.Image")));
			this.toolbtnBold.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.toolbtnBold.Name = "toolbtnBold";
			this.toolbtnBold.Size = new System.Drawing.Size(23, 22);
			this.toolbtnBold.Text = "Bold";
			this.toolbtnBold.ToolTipText = "Bold (Ctrl + B)";
			this.toolbtnBold.Click += new System.EventHandler(this.toolbtnBold_Click);
			// 
			// toolbtnItalic
			// 
			this.toolbtnItalic.CheckOnClick = true;
			this.toolbtnItalic.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbtnItalic.Image = ((System.Drawing.Image)(resources.GetObject("toolbtnItalic.Image")));
			this.toolbtnItalic.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.toolbtnItalic.Name = "toolbtnItalic";
			this.toolbtnItalic.Size = new System.Drawing.Size(23, 22);
			this.toolbtnItalic.Text = "Italic";
			this.toolbtnItalic.ToolTipText = "Italic (Ctrl + I)";
			this.toolbtnItalic.Click += new System.EventHandler(this.toolbtnItalic_Click);
			// 
			// toolbtnUnderline
			// 
			this.toolbtnUnderline.CheckOnClick = true;
			this.toolbtnUnderline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbtnUnderline.Image = ((System.Drawing.Image)(resources.GetObject("toolbtnUnderline.Image")));
			this.toolbtnUnderline.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.toolbtnUnderline.Name = "toolbtnUnderline";
			this.toolbtnUnderline.Size = new System.Drawing.Size(23, 22);
			this.toolbtnUnderline.Text = "Underline";
			this.toolbtnUnderline.ToolTipText = "Underline (Ctrl + U)";
			this.toolbtnUnderline.Click += new System.EventHandler(this.toolbtnUnderline_Click);
			// 
			// toolSep1
			// 
			this.toolSep1.Name = "toolSep1";
			this.toolSep1.Size = new System.Drawing.Size(6, 25);
			// 
			// toolbtnUndo
			// 
			this.toolbtnUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbtnUndo.Image = ((System.Drawing.Image)(resources.GetObject("toolbtnUndo.Image")));
			this.toolbtnUndo.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.toolbtnUndo.Name = "toolbtnUndo";
			this.toolbtnUndo.Size = new System.Drawing.Size(23, 22);
			this.toolbtnUndo.Text = "Undo";
			this.toolbtnUndo.ToolTipText = "Undo (Ctrl + Z)";
			this.toolbtnUndo.Click += new System.EventHandler(this.toolbtnUndo_Click);
			// 
			// toolbtnRedo
			// 
			this.toolbtnRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbtnRedo.Image = ((System.Drawing.Image)(resources.GetObject("toolbtnRedo.Image")));
			this.toolbtnRedo.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.toolbtnRedo.Name = "toolbtnRedo";
			this.toolbtnRedo.Size = new System.Drawing.Size(23, 22);
			this.toolbtnRedo.Text = "Redo";
			this.toolbtnRedo.ToolTipText = "Redo (Ctrl + Y)";
			this.toolbtnRedo.Click += new System.EventHandler(this.toolbtnRedo_Click);
			// 
			// toolSep2
			// 
			this.toolSep2.Name = "toolSep2";
			this.toolSep2.Size = new System.Drawing.Size(6, 25);
			// 
			// toolbtnUnorderedList
			// 
			this.toolbtnUnorderedList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbtnUnorderedList.Image = ((System.Drawing.Image)(resources.GetObject("toolbtnUnorderedList.Image")));
			this.toolbtnUnorderedList.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.toolbtnUnorderedList.Name = "toolbtnUnorderedList";
			this.toolbtnUnorderedList.Size = new System.Drawing.Size(23, 20);
			this.toolbtnUnorderedList.Text = "Unordered list";
			this.toolbtnUnorderedList.Click += new System.EventHandler(this.toolbtnUnorderedList_Click);
			// 
			// toolbtnOrderedList
			// 
			this.toolbtnOrderedList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbtnOrderedList.Image = ((System.Drawing.Image)(resources.GetObject("toolbtnOrderedList.Image")));
			this.toolbtnOrderedList.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.toolbtnOrderedList.Name = "toolbtnOrderedList";
			this.toolbtnOrderedList.Size = new System.Drawing.Size(23, 20);
			this.toolbtnOrderedList.Text = "Ordered list";
			this.toolbtnOrderedList.Click += new System.EventHandler(this.toolbtnOrderedList_Click);
			// 
			// toolSep3
			// 
			this.toolSep3.Name = "toolSep3";
			this.toolSep3.Size = new System.Drawing.Size(6, 6);
			// 
			// toolbtnLink
			// 
			this.toolbtnLink.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbtnLink.Enabled = false;
			this.toolbtnLink.Image = ((System.Drawing.Image)(resources.GetObject("toolbtnLink.Image")));
			this.toolbtnLink.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.toolbtnLink.Name = "toolbtnLink";
			this.toolbtnLink.Size = new System.Drawing.Size(23, 20);
			this.toolbtnLink.Text = "Insert/Edit Link";
			this.toolbtnLink.Click += new System.EventHandler(this.toolbtnLink_Click);
			// 
			// toolbtnUnlink
			// 
			this.toolbtnUnlink.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbtnUnlink.Enabled = false;
			this.toolbtnUnlink.Image = ((System.Drawing.Image)(resources.GetObject("toolbtnUnlink.Image")));
			this.toolbtnUnlink.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.toolbtnUnlink.Name = "toolbtnUnlink";
			this.toolbtnUnlink.Size = new System.Drawing.Size(23, 20);
			this.toolbtnUnlink.Text = "Unlink";
			this.toolbtnUnlink.Click += new System.EventHandler(this.toolbtnUnlink_Click);
			// 
			// toolSep4
			// 
			this.toolSep4.Name = "toolSep4";
			this.toolSep4.Size = new System.Drawing.Size(6, 6);
			// 
			// toolbtnHTMLSource
			// 
			this.toolbtnHTMLSource.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbtnHTMLSource.Image = ((System.Drawing.Image)(resources.GetObject("toolbtnHTMLSource.Image")));
			this.toolbtnHTMLSource.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.toolbtnHTMLSource.Name = "toolbtnHTMLSource";
			this.toolbtnHTMLSource.Size = new System.Drawing.Size(23, 20);
			this.toolbtnHTMLSource.Text = "Edit HTML Source";
			this.toolbtnHTMLSource.Click += new System.EventHandler(this.toolbtnHTMLSource_Click);
			// 
			// toolbtnCode
			// 
			this.toolbtnCode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbtnCode.Image = ((System.Drawing.Image)(resources.GetObject("toolbtnCode.Image")));
			this.toolbtnCode.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.toolbtnCode.Name = "toolbtnCode";
			this.toolbtnCode.Size = new System.Drawing.Size(23, 20);
			this.toolbtnCode.Text = "Insert code block";
			this.toolbtnCode.Visible = false;
			this.toolbtnCode.Click += new System.EventHandler(this.toolbtnCode_Click);
			// 
			// webBrowser
			// 
			this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowser.Location = new System.Drawing.Point(0, 25);
			this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.Size = new System.Drawing.Size(150, 125);
			this.webBrowser.TabIndex = 1;
			this.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted);
			// 
			// WebBrowserEdit
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.webBrowser);
			this.Controls.Add(this.toolStrip);
			this.Name = "WebBrowserEdit";
			this.Leave += new System.EventHandler(this.WebBrowserEdit_Leave);
			this.Enter += new System.EventHandler(this.WebBrowserEdit_Enter);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
