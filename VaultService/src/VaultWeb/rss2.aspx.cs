/*
 * Serves an RSS 2.0 feed of recent transactions in one repository. Login details, repository name
 * and day count come from the query string. Login gets a token, Page_Load validates it and finds
 * the repository, then fetches the transaction history. It writes one feed item per transaction,
 * holding an HTML table of that transaction's changes. Authentication failure, an unknown
 * repository or any exception each produce a feed with a single Error item instead. The login
 * session is ended only after an authenticated request.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;

using VaultLib;
using VaultServiceBase;
using VaultServiceAPILib;
using VaultServiceSQL;

namespace VaultService.VaultWeb
{
	public class rss2 : System.Web.UI.Page 
	{
		/// <summary>
		/// Treats result 0 and VaultError.Login alike as success and returns the token DoLogin
		/// wrote into strAuthToken. Any other code is logged with the LoginFailed event text and
		/// error string, then thrown as a VaultSoapException carrying that code.
		/// </summary>
		private string Login(string strUsername, string strPassword, out string strAuthToken)
		{
			int err = 0;
			strAuthToken = null;
			err = VaultServiceAPISystem.DoLogin(true, false, Session, Request.Url.Host, strUsername, strPassword, null, ref strAuthToken );
			switch ( err )
			{
				case 0:
				case VaultError.Login:
					return strAuthToken;
			}

			string szErr = VaultServiceAPISystem.GetLogEvent("LoginFailed") + " " + VaultServiceAPISystem.GetErrorString(err);

			VaultServiceAPISystem.LogMessage( VaultLogEntryType.LogError, szErr);
			throw new VaultSoapException(err);
		}

		/// <summary>
		/// Attached to the page's Load event by InitializeComponent.
		/// </summary>
		private void Page_Load(object sender, EventArgs e)
		{
			int err = 0;

			// Clears anything already buffered so the body holds only the XML written below.
			Response.Clear();
			Response.ContentEncoding = Encoding.UTF8;
			Response.ContentType = "text/xml";

			// int.Parse throws on a missing or non-numeric value, and the catch keeps the default.
			// Values below 1 become 1: "days=abc" gives 1, "days=0" gives 1, "days=7" gives 7.
			int days = 1;
			try
			{
				days = int.Parse(Request.QueryString["days"]);
			}
			catch
			{
				// Use our default.
			}
			if ( days < 1 )
				days = 1;

			// Null when the parameter is absent, which selects the first repository below.
			string szRepName = Request.QueryString["repository"];

			// Keeps the request URI up to the page name, so the scheme, host and folder end in a
			// slash; the history and diff links are built on it.
			string szBaseUrl = Request.Url.AbsoluteUri.Substring(0, Request.Url.AbsoluteUri.IndexOf("rss2.aspx"));
			
			bool fAuthenticated = false;
			int iUserID = -1;
			try
			{
				string szLogin = Request.QueryString["login"];
				string szPass = Request.QueryString["password"];
				string stoken = null;
				// Any exception from Login is swallowed here, so a bad login gives the
				// authentication failure feed, not the internal error feed.
				try
				{
					string szToken = Login(szLogin, szPass, out stoken);
					if ( szToken != null )
					{
						// The token counts only if ValidateToken does not return -1; the user ID
						// is read afterwards for the repository lookup.
						fAuthenticated = ( VaultServiceSystem.ValidateToken(szToken ) != -1 );
						iUserID = VaultServiceAPISystem.GetSessionUserID();
					}
				}
				catch
				{
					// Login failed.
				}

				if ( fAuthenticated )
				{
					VaultRepositoryInfo work = null;

					VaultRepositoryInfoColl repinfocoll = null;
					err = VaultServiceAPILib.VaultServiceAPI.GetRepositories(iUserID, ref repinfocoll);
					if ( err == VaultError.Success && repinfocoll != null )
					{
						if ( szRepName == null ) // no name provided.  Use the first one
						{
							work = repinfocoll[0];
						}
						else
						{
							// Names are compared after ToLower on both sides, and the first match
							// wins.
							foreach ( VaultRepositoryInfo info in (ArrayList)repinfocoll )
							{
								if ( info.RepName.ToLower() == szRepName.ToLower() )
								{
									work = info;
									break;
								}
							}
						}
					}

					// work stays null when the listing failed or no name matched, which leads to
					// the repository-not-found feed.
					if (work != null)
					{
						VaultSqlConn conn = null;
						// The connection is opened only to load the current tree; repo is used
						// later to test whether each changed path still exists.
						err = VaultServiceAPISystem.GetOpenSqlConn(out conn);
						
						VaultRepository repo = null;
						VaultServiceAPISystem.GetCurrentTree(conn, work.RepID, ref repo);
						conn.CloseConn();

						VaultTxHistoryItem[] arTxHistItems = null;
						VaultTxDetailHistoryItemColl[] arTxDetHistItems = null;
						// Fills two arrays covering the root folder over the last days; entry i of
						// the detail array belongs to transaction i. Any other result writes no
						// XML at all.
						err = WebCommon.GetTxHistory(work.RepID, repo.Root.ID, days, ref arTxHistItems, ref arTxDetHistItems);
						if ( err == VaultError.Success )
						{
							XmlTextWriter writer = new XmlTextWriter(Response.Output);
							writer.WriteStartDocument();
							writer.WriteStartElement("rss");
							writer.WriteAttributeString("version", "2.0");
							writer.WriteStartElement("channel");
							writer.WriteElementString("title", String.Format("Vault Transaction Log: {0}", work.RepName));
							writer.WriteElementString("description", "Recent checkins");
							writer.WriteElementString("link", szBaseUrl);
							writer.WriteElementString("generator", "DorlaRen Vault");

							// An empty history still yields a valid channel with no items.
							if ( arTxHistItems != null && arTxHistItems.Length > 0 )
							{
								for ( int i = 0; i < arTxHistItems.Length; i++ )
								{
									VaultTxHistoryItem txitem = (VaultTxHistoryItem)arTxHistItems[i];
									VaultTxDetailHistoryItemColl txDetails = (VaultTxDetailHistoryItemColl)arTxDetHistItems[i];
									// A transaction with no detail collection is left out of the
									// feed.
									if ( txDetails == null )
										continue;
									writer.WriteStartElement("item");
									writer.WriteElementString("title", String.Format("Transaction {0}: {1}, {2}", txitem.TxID, txitem.UserLogin, txitem.Comment));
									// Converted to UTC and formatted with "r", the RFC 1123
									// pattern that RSS dates use.
									writer.WriteElementString("pubDate", txitem.TxDate.ToUniversalTime().ToString("r"));

									// The table goes in as CDATA so readers render it as HTML;
									// paths and comments are HtmlEncoded inside it.
									writer.WriteStartElement("description");
									StringBuilder desc = new StringBuilder();
									desc.Append("\r\n<table cellpadding=\"2\" border=\"1\">");
									desc.Append("\r\n<tr>");
										desc.Append("<th>Operation</th>");
										desc.Append("<th>Item</th>");
										desc.Append("<th>Version</th>");
										desc.Append("<th>Comment</th>");
									desc.Append("</tr>");
									
									foreach (VaultTxDetailHistoryItem item in (ArrayList)txDetails)
									{
										desc.Append("\r\n<tr>");
										desc.AppendFormat("<td align=\"center\">{0}</td>", VaultRequestType.GetRequestTypeName(item.RequestType) );
										
										string szPath = WebCommon.GetPathFromDetails(item);
										
										// The repository ID runs straight into the encoded path:
										// ID 3 with path "$/a b.txt" gives "File=3%24%2fa+b.txt".
										string szUrl = String.Format("{0}VaultHistory.aspx?File={1}{2}", szBaseUrl, work.RepID, System.Web.HttpUtility.UrlEncode(szPath) );
										VaultFSObjects fsos;
										int nPinCount;
										// an item deleted since is at no path, so its history cannot be shown: no link
										if ( repo.GetObjectsByPath(szPath, out fsos, out nPinCount) == 0 )
											desc.AppendFormat("<td><a href=\"{0}\">{1}</a></td>", szUrl, System.Web.HttpUtility.HtmlEncode(szPath));
										else
											desc.AppendFormat("<td>{0}</td>", System.Web.HttpUtility.HtmlEncode(szPath));
										
										// Only checkins get a diff link, which passes the version
										// and object ID.
										if ( item.RequestType == VaultRequestType.Checkin )
										{
											string szDiffUrl = String.Format("{0}VaultDiff.aspx?File={1}{2}&Version={3}&Object={4}", 
												szBaseUrl, work.RepID, System.Web.HttpUtility.UrlEncode(szPath), item.Version, item.ID );
											desc.AppendFormat("<td align=\"center\"><a href=\"{0}\">{1}</a></td>", szDiffUrl, item.Version);
										}
										else
										{
											desc.AppendFormat("<td align=\"center\">{0}</td>", item.Version);
										}
										desc.AppendFormat("<td>{0}</td>", System.Web.HttpUtility.HtmlEncode(item.Comment));
										
										desc.Append("</tr>");
									}

									desc.Append("\r\n</table>");

									writer.WriteCData(desc.ToString());
									writer.WriteEndElement();
									
									// Closes the item opened for this transaction.
									writer.WriteEndElement();
								}
							}

							// Closes channel, then rss, then the document, and flushes before
							// closing the writer.
							writer.WriteEndElement();
							writer.WriteEndElement();
							writer.WriteEndDocument();
							writer.Flush();
							writer.Close();
						}
					}
					else
					{
						// Repository not found.
						XmlTextWriter writer = new XmlTextWriter(Response.Output);
						// Echoes the requested name; an absent name prints as empty.
						writer.WriteStartDocument();
						writer.WriteStartElement("rss");
						writer.WriteAttributeString("version", "2.0");
						writer.WriteStartElement("channel");
						writer.WriteElementString("title", "Vault Transaction Log");
						writer.WriteElementString("generator", "DorlaRen Vault");

						writer.WriteStartElement("item");
						writer.WriteElementString("title", "Error");
						writer.WriteElementString("pubDate", DateTime.Now.ToUniversalTime().ToString("r") );
						writer.WriteElementString("description", String.Format("Unable to get RSS: Repository not found: {0}", szRepName));
						writer.WriteEndElement();

						writer.WriteEndElement();
						writer.WriteEndElement();
						writer.WriteEndDocument();
						writer.Flush();
						writer.Close();
					}
					// Reached after either repository branch, not after failed authentication or
					// an exception.
					WebCommon.WebLogout(Session);
				}
				else
				{
					// Same feed shape as the other error cases, with only the message differing.
					XmlTextWriter writer = new XmlTextWriter(Response.Output);
					writer.WriteStartDocument();
					writer.WriteStartElement("rss");
					writer.WriteAttributeString("version", "2.0");
					writer.WriteStartElement("channel");
					writer.WriteElementString("title", "Vault Transaction Log");
					writer.WriteElementString("generator", "DorlaRen Vault");

					writer.WriteStartElement("item");
					writer.WriteElementString("title", "Error");
					writer.WriteElementString("pubDate", DateTime.Now.ToUniversalTime().ToString("r") );
					writer.WriteElementString("description", "Unable to get RSS: Authentication failed");
					writer.WriteEndElement();

					writer.WriteEndElement();
					writer.WriteEndElement();
					writer.WriteEndDocument();
					writer.Flush();
					writer.Close();
				}
			}
			catch (Exception ex)
			{
				// The full exception goes to the log; the feed itself shows only a generic
				// message.
				XmlTextWriter writer = new XmlTextWriter(Response.Output);
				writer.WriteStartDocument();
				writer.WriteStartElement("rss");
				writer.WriteAttributeString("version", "2.0");
				writer.WriteStartElement("channel");
				writer.WriteElementString("title", "Vault Transaction Log");
				writer.WriteElementString("generator", "DorlaRen Vault");

				writer.WriteStartElement("item");
				writer.WriteElementString("title", "Error");
				writer.WriteElementString("pubDate", DateTime.Now.ToUniversalTime().ToString("r") );

				VaultServiceAPISystem.LogMessage( VaultLogEntryType.LogError, ex.ToString() );
				writer.WriteElementString("description", "Unable to get RSS: An internal error occurred.");

				// Three closes here: the item, the channel, then rss.
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Flush();
				writer.Close();
			}
			// Placed after the try/catch so the abort that Response.End raises to stop page
			// processing is not caught as an internal error.
			Response.End();
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent must run before base.OnInit so Page_Load is attached before the Load
		/// event fires.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
