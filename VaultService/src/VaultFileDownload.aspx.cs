/*
 * Streams the files of a download already prepared in session state to the client as one binary
 * response. The request needs a cookie, named by the AuthHeader setting, holding a token that
 * ValidateToken accepts; otherwise an auth exception is thrown and the status stays 404. The
 * tokens in the session's VaultIntDnld are sent in list order. Each is sent either as a
 * VaultStreamHeader followed by raw file bytes or as data written by GetVaultFile or
 * GetShelvedFile, and some may be followed by a 4-byte CRC. Once the running byte count passes
 * MaxDownload, the tokens already sent are removed from the session object and the loop stops, so
 * a later request continues with the rest.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using System.IO;

using VaultLib;
using VaultServiceBase;
using VaultServiceAPILib;

namespace VaultService
{
	public class VaultFileDownload : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
            // The status starts as 404 and becomes 200 only after authentication succeeds, so any
            // exception thrown before that point leaves the client with a 404.
            Response.StatusCode = 404;
            try
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryTypeConstants.vltINFO, "VaultFileDownload starting");
                Response.Clear();
                // With buffering off, bytes reach the client as they are written. The 256 KiB
                // BufferedStream below groups the many small writes, so it has to be flushed
                // before the response ends.
                Response.BufferOutput = false;
                Response.StatusCode = 404;
                BufferedStream writer = new BufferedStream(Response.OutputStream, 256 * 1024);
                long totalBytesWritten = 0;
                bool authenticated = false;
                // The call passes 10 MiB, and 1 MiB with Int64.MaxValue / 2, for the MaxDownload
                // setting. The limit is compared with the running total before each file, not
                // during it, so one response can go past it by up to the size of the last file
                // written.
                long maxdownload = VaultServiceAPISystem.GetApplicationSettingLong("MaxDownload", false, 10 * 1024 * 1024, true, 1024 * 1024, System.Int64.MaxValue / 2);
                string auth = VaultServiceAPISystem.GetApplicationSettingString("AuthHeader", false);

                string token;
                // A missing cookie collection or an unset AuthHeader setting throws error 2102. A
                // collection that lacks the named cookie only leaves authenticated false, which
                // ends in the 1000 error further down.
                if (Request.Cookies != null && auth != null)
                {
                    HttpCookie aCookie = Request.Cookies[auth];
                    if (aCookie != null)	//must be unencrypted cookie
                    {

                        try
                        {
                            token = aCookie.Value;
                            // ValidateToken returns -1 for a token it rejects; any other value
                            // counts as authenticated.
                            int officalClient = VaultServiceSystem.ValidateToken(token);
                            authenticated = officalClient != -1;

                        }
                        catch (Exception e1)
                        {
                            VaultServiceAPISystem.LogException(e1);
                            throw e1;
                        }
                    }
                }
                else
                    throw new VaultAuthException(2102);

                if (authenticated)
                {
                    uint crc = 0;
                    // Marshal.SizeOf of a uint is 4, so each appended CRC adds exactly four bytes
                    // after its file's data.
                    int sizecrc = System.Runtime.InteropServices.Marshal.SizeOf(crc);
                    bool isdoingcrc = false;

                    try
                    {
                        auth = Request.QueryString["CRC"];
                        // CRC values are appended only when the query string has CRC=1; any other
                        // value, or no parameter, turns them off. From here on auth is reused as
                        // scratch and no longer holds the cookie name.
                        isdoingcrc = ((auth != null) && (auth.Length == 1) && (auth == "1"));
                    }
                    catch { }

                    // The download list comes from session state under the key Download, which is
                    // also where this page writes back the tokens still to be sent.
                    VaultIntDnld intDnld = (VaultIntDnld)Session["Download"];

                    auth = Request.QueryString[VaultServiceAPISystem.GetApplicationSettingString("DownloadQryParam", false)];

                    int nSessionUserID = VaultServiceAPISystem.GetSessionUserID();


                    Response.ContentType = VaultServiceAPISystem.GetApplicationSettingString("VaultContentType", false);
                    Response.StatusCode = 200;

                    VaultIntDnldItem dItem = null;
                    VaultIntDnldShelvedItem dsItem = null;



                    // fileTokens sets the order in which files are sent. intDnld.Items maps each
                    // token to its item, and the item's runtime type picks the branch below.
                    ArrayList fileTokens = intDnld.FileTokens;
                    // Collects the tokens whose data was fully written, so that only those are
                    // dropped from the session if the limit is hit.
                    ArrayList downloaded = new ArrayList(fileTokens.Count);
                    
                    foreach (string fileToken in fileTokens)
                    {
                        // check if we're over the limit already
                        if (totalBytesWritten <= maxdownload)
                        {
                            try
                            {
                                if (intDnld.Items[fileToken] is VaultIntDnldItem)
                                {
                                    dItem = (VaultIntDnldItem)intDnld.Items[fileToken];
                                    // A repository delta already sits in a file on disk. It is
                                    // copied as is, behind a header whose length is the file's
                                    // length and which is marked as gzip-stored data.
                                    if (dItem.IsRepositoryDelta)
                                    {
                                        using (FileStream streamFile = new FileStream(dItem.FileName, FileMode.Open, FileAccess.Read))
                                        {
                                            VaultStreamHeader header = new VaultStreamHeader(streamFile.Length, fileToken, (long)VaultStreamTypeConstants.vltStreamData, (long)VaultStorageTypeConstants.vltStorageGZip);
                                            header.WriteToStream(writer);
                                            VaultStreamCopy.CopyStream(streamFile, writer, 100 * 1024);
                                        }
                                    }
                                    else
                                    {
                                        VaultServiceAPISystem.LogMessage(VaultLogEntryTypeConstants.vltINFO, String.Format("Downloading delta for {0} from {1} to {2}", dItem.ItemPath, dItem.BaseObjVerID, dItem.TargetObjVerID));
                                        // GetVaultFile writes the item's data to writer itself and
                                        // sets crc; dItem is passed by ref. Only this branch and
                                        // the shelved branch add to totalBytesWritten, and they
                                        // add the item's FileDeltaLength rather than a count of
                                        // bytes written.
                                        VaultServiceAPI.GetVaultFile(intDnld.RepID, ref dItem, fileToken, writer, false, isdoingcrc, out crc);
                                        totalBytesWritten += dItem.FileDeltaLength;

                                        if (isdoingcrc)
                                        {
                                            VaultServiceAPISystem.LogMessage(VaultLogEntryTypeConstants.vltINFO, "Server Side CRC for " + dItem.FileName + " = " + crc.ToString());
                                            // The CRC follows the file's data, in the byte order
                                            // BitConverter produces on this machine.
                                            writer.Write(BitConverter.GetBytes(crc), 0, sizecrc);
                                        }
                                    }

                                }
                                else if (intDnld.Items[fileToken] is VaultIntDnldShelvedItem)
                                {
                                    dsItem = (VaultIntDnldShelvedItem)intDnld.Items[fileToken];
                                    VaultServiceAPISystem.LogMessage(VaultLogEntryTypeConstants.vltINFO, String.Format("Downloading shelved file {0}", dsItem.ItemPath));
                                    // Shelved files go through GetShelvedFile, which writes to the
                                    // same stream. Its crc output is not appended, even when CRC=1
                                    // was asked for.
                                    VaultServiceAPI.GetShelvedFile(intDnld.RepID, ref dsItem, fileToken, writer, false, out crc);
                                    totalBytesWritten += dsItem.FileDeltaLength;
                                }
                                else if (intDnld.Items[fileToken] is VaultIntDnldExternalItem)
                                {
                                    VaultIntDnldExternalItem dIExternalItem = (VaultIntDnldExternalItem)intDnld.Items[fileToken];
                                    // An external item that is not a repository delta is read from
                                    // IntermediateFilePath, and its header length is
                                    // FileDeltaLength. Otherwise it is copied from FileName with
                                    // the file's own length.
                                    if (!dIExternalItem.IsRepositoryDelta)
                                    {
                                        using (FileStream streamFile = new FileStream(dIExternalItem.IntermediateFilePath, FileMode.Open, FileAccess.Read))
                                        {
                                            VaultStreamHeader header = new VaultStreamHeader(dIExternalItem.FileDeltaLength, fileToken, (long)VaultStreamTypeConstants.vltStreamData, (long)VaultStorageTypeConstants.vltStorageGZip);
                                            header.WriteToStream(writer);
                                            VaultStreamCopy.CopyStream(streamFile, writer, 100 * 1024);
                                        }
                                    }
                                    else
                                    {
                                        using (FileStream streamFile = new FileStream(dIExternalItem.FileName, FileMode.Open, FileAccess.Read))
                                        {
                                            VaultStreamHeader header = new VaultStreamHeader(streamFile.Length, fileToken, (long)VaultStreamTypeConstants.vltStreamData, (long)VaultStorageTypeConstants.vltStorageGZip);
                                            header.WriteToStream(writer);
                                            VaultStreamCopy.CopyStream(streamFile, writer, 100 * 1024);
                                        }
                                    }

                                }
                                // Reached only when nothing threw. This includes a token whose
                                // item matched none of the three types: nothing is sent for it,
                                // but it still counts as downloaded.
                                downloaded.Add(fileToken);
                            }
                            catch (VaultDbException ede)
                            {
                                VaultServiceAPISystem.LogException(ede);
                                throw ede;
                            }
                            catch (Exception e1)
                            {
                                // Any failure stops the whole response. The exception goes on to
                                // the outer handler, which logs it again before rethrowing.
                                string strMsg = string.Format("Critical Error downloading file! {0}\r\n{1}", e1.Message, e1.StackTrace);
                                VaultServiceAPISystem.LogMessage(VaultLogEntryTypeConstants.vltERROR, strMsg);
                                throw;
                            }
                        }
                        else
                        {
                            // update session state
                            foreach (string alreadyDownloaded in downloaded)
                            {
                                // fileTokens is changed here while the outer foreach is
                                // enumerating it. This only works because the loop breaks right
                                // after, without moving that enumerator again.
                                fileTokens.Remove(alreadyDownloaded);
                                intDnld.Items.Remove(alreadyDownloaded);
                            }
                            intDnld.FileTokens = fileTokens;
                            // Writing the trimmed object back lets the next request go on with the
                            // remaining tokens. When the loop ends without reaching the limit, the
                            // session keeps the full list unchanged.
                            Session["Download"] = intDnld;
                            break;
                        }

                    }
                    
                    // Pushes out whatever is still held in the 256 KiB buffer; without this the
                    // tail of the last file would never reach the client.
                    writer.Flush();
                    VaultServiceAPISystem.LogMessage(VaultLogEntryTypeConstants.vltINFO, "GetLatest wrote " + totalBytesWritten.ToString() + " bytes to the Response Stream");
                }
                else
                {
                    VaultAuthException ex = new VaultAuthException(1000);
                    VaultServiceAPISystem.LogException(ex);
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                VaultServiceAPISystem.LogException(ex);
                throw;
            }

            // Response.End sits outside the try, so the exception it raises to stop the request is
            // not logged by the catch above.
            Response.End();

		}

		#region Web Form Designer generated code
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
