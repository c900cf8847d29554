/*
 * Receives the raw body of an HTTP upload into a temp file for one pending item held in the
 * caller's session. A cookie, whose name comes from the AuthHeader setting, must pass
 * ValidateToken. If a ShelveToken parameter is present, the item is looked up in the session's
 * shelveset object. Otherwise it is an add-file or check-in request inside the session's
 * transaction object, found by the file token. While holding a lock on that item, the page copies
 * the body to a temp file and records the file's path on the item. It then checks the CRC or
 * processes the check-in, and sets FileUploaded only on success. Any failure deletes the temp
 * file, logs the error, writes it to the body and a VaultError header, and throws
 * VaultSoapException.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;

using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;

namespace VaultService
{
    public partial class VaultFileUpload : System.Web.UI.Page
    {
        /// <summary>
        /// Wired to Load in InitializeComponent. Each stage runs only while iStatus still equals
        /// vsSuccess. The first failing stage sets the error code, the log message and the HTTP
        /// status, and the shared ending at the bottom acts on them.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            ShelvesetItem siShelvesetItem = null;
            VaultRequestAddFile vraAddFileReq = null;

            string strFullFilePathLocal = null;
            string strLogMessage = null;

            // The cookie's name is not fixed; it is read from application settings. If the setting
            // is null, no token can be checked and the request ends with 401.
            string strAuthHeader = VaultServiceAPISystem.GetApplicationSettingString("AuthHeader", false);
            
            bool bIsValidToken = false;

            int iStatus = 0;

            // Clears anything already buffered. 404 stays the status only until a branch below
            // sets its own.
            Response.Clear();
            Response.StatusCode = 404;

            VaultServiceAPISystem.LogMessage(VaultLogEntryType.information, "Receiving an uploaded file.");

            // SECURITY CHECK WITH HEADER COOKIE
            if (Request.Cookies != null && strAuthHeader != null)
            {
                HttpCookie CookieAuth = Request.Cookies[strAuthHeader];
                if (CookieAuth != null)
                {       
                    try
                    {
                        // ValidateToken signals an invalid token with -1; any other return counts
                        // as valid. An exception is also treated as an invalid login.
                        bIsValidToken = !(global::VaultService.VaultServiceSystem.ValidateToken(CookieAuth.Value) == -1);
                    }
                    catch
                    {
                        // didn't work, so this is not a valid login
                        bIsValidToken = false;
                    }
                }
            }

            if (bIsValidToken) // SECURITY CHECK 
            {
                string strTxSessionID = null; 
                string strFileToken = null;
                string strShelveToken = null;

                if (Request.QueryString != null)
                {
                    // The names of the transaction-id and file-token parameters come from the
                    // TxQryParam and FileQryParam settings. ShelveToken is a fixed name.
                    strTxSessionID = Request.QueryString[VaultServiceAPISystem.GetApplicationSettingString("TxQryParam", false)];
                    strShelveToken = Request.QueryString["ShelveToken"];
                    strFileToken = Request.QueryString[VaultServiceAPISystem.GetApplicationSettingString("FileQryParam", false)];
                }
                // If ShelveToken is present, the shelveset branch is taken even when a transaction
                // id is also supplied.
                if (strShelveToken != null)
                {
                    VaultIntShelve vis = (VaultIntShelve)Session["SessionShelve"];
                    VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.information, "Uploading a file for shelveset.  Shelveset Token: " + strShelveToken);
                    // These two checks only log. The decision is made by the combined test below.
                    if (vis == null)
                    {
                        VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.information, "vis is null");
                    }

                    if (strFileToken == null)
                    {
                        VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.information, "strFileToken is null");
                    }

                    // Three things are all required: the session holds a shelve object, its
                    // ShelveSessionID equals the ShelveToken, and a file token was given.
                    // Otherwise the request gets 400, and the log message tells a missing session
                    // object apart from mismatched parameters.
                    if (vis != null && strShelveToken != null && vis.ShelveSessionID == strShelveToken && strFileToken != null)
                    {
                        // Lookup returns null when no item carries the token. Each item's path and
                        // token is then logged to help trace the mismatch.
                        siShelvesetItem = vis.Lookup(strFileToken);

                        if (siShelvesetItem == null)
                        {
                            VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.information, "Weird, shelveset has " + vis.ShelvesetDetails.Items.Length + " items, but none of them have the token: " + strFileToken);
                            foreach (ShelvesetItem si in vis.ShelvesetDetails.Items)
                            {
                                VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.information, "Shelveset item: " + si.RepositoryPath + " has token: " + (si.FileToken != null ? si.FileToken : "null"));
                            }
                        }
                        else
                        {
                            VaultServiceAPILib.VaultServiceAPISystem.LogMessage(VaultLogEntryType.information, "Uploading Shelveset item: " + siShelvesetItem.RepositoryPath + " which has token: " + (siShelvesetItem.FileToken != null ? siShelvesetItem.FileToken : "null"));
                        }

                        if (siShelvesetItem != null)
                        {
                            // Uploads for the same item run one at a time because each locks the
                            // item itself. FileUploaded is reset first, so the flag reads false
                            // until this upload has been checked.
                            lock (siShelvesetItem)
                            {
                                // mark as false at the beginning of the upload
                                // will be set to true after the upload has been processed
                                siShelvesetItem.FileUploaded = false;

                                // The token is compared again on the returned item. A mismatch
                                // gives status 2105 and HTTP 400.
                                if (siShelvesetItem.FileToken == strFileToken)
                                {
                                    // Success and 200 are set before any stream work. Each later
                                    // failure overwrites both values.
                                    Response.StatusCode = 200;
                                    iStatus = (int)ServiceErrors.vsSuccess;

                                    // open the request stream

                                    Stream sInput = null;

                                    try
                                    {
                                        sInput = Request.InputStream;
                                    }
                                    catch (Exception ex)
                                    {
                                        iStatus = 1;
                                        strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + " an exception while opening up the request's input stream: " + ex.Message;
                                        Response.StatusCode = 500;
                                    }
                                    if (iStatus == (int)ServiceErrors.vsSuccess)
                                    {
                                        try
                                        {
                                            // A thrown exception and a null return both end in
                                            // vsITempFileError. After a throw the exception's text
                                            // is kept, because strLogMessage is only filled in
                                            // when it is still null.
                                            strFullFilePathLocal = VaultServiceAPISystem.GetTempFileName(null);
                                        }
                                        catch (Exception ex)
                                        {
                                            strFullFilePathLocal = null;
                                            strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + " an exception creating the temp file : " + ex.Message + "  Please check for permissions, disk space, etc in the server's WorkingDirectory.";
                                        }

                                        if (strFullFilePathLocal == null)
                                        {
                                            iStatus = (int)ServiceErrors.vsITempFileError;
                                            if (strLogMessage == null)
                                            {
                                                strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + " creating the temporary upload file.  Please check for permissions, disk space, etc in the server's WorkingDirectory: " + VaultServiceAPISystem.GetErrorString(iStatus);
                                            }
                                            Response.StatusCode = 500;
                                        }


                                    }

                                    if (iStatus == (int)ServiceErrors.vsSuccess)
                                    {
                                        // The path is recorded on the item before the copy.
                                        // Processing later reads the file from UploadedFilename.
                                        siShelvesetItem.UploadedFilename = strFullFilePathLocal;
                                        // FileMode.Create truncates any existing file at this
                                        // path. FileShare.None keeps the file exclusive while it
                                        // is written.
                                        FileStream fs = new FileStream(strFullFilePathLocal, FileMode.Create, FileAccess.Write, FileShare.None);

                                        try
                                        {
                                            // Copies the whole request body in chunks of the
                                            // configured web buffer size.
                                            VaultStreamCopy.CopyStream(sInput, fs, VaultServiceAPISystem.GetWebBufferSize());
                                            Response.StatusCode = 200;
                                            iStatus = (int)ServiceErrors.vsSuccess;
                                        }
                                        catch (Exception exCopy)
                                        {
                                            iStatus = (int)ServiceErrors.vsIWebLastError;
                                            strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + "an exception while copying the request's input stream." + exCopy.Message;
                                            Response.StatusCode = 500;
                                        }
                                        finally
                                        {
                                            // The handle is closed before the CRC check reads the
                                            // file and before the final cleanup may delete it.
                                            if (fs != null) fs.Close();
                                        }

                                        if (iStatus == (int)ServiceErrors.vsSuccess)
                                        {
                                            try
                                            {
                                                // now pass this information off to the delta processor
                                                iStatus = VaultDelta.CheckCRCForAddFile(siShelvesetItem.UploadedFilename, siShelvesetItem.FileCRC);
                                                // Only a successful CRC comparison against the
                                                // item's FileCRC marks the item uploaded.
                                                siShelvesetItem.FileUploaded = (iStatus == (int)ServiceErrors.vsSuccess);
                                            }
                                            catch (Exception ex)
                                            {
                                                // A VaultDbException supplies its own status code.
                                                // Any other exception maps to vsIInvalidCrc. Neither
                                                // sets the HTTP status here; the ending turns the
                                                // leftover 200 into 500.
                                                if (ex is VaultLib.VaultDbException)
                                                {
                                                    VaultDbException vdbExpt = (VaultDbException)ex;
                                                    iStatus = vdbExpt.StatusCode;
                                                    strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + "an exception while calculating the CRC for AddFile.  " + vdbExpt.Message;
                                                }
                                                else
                                                {
                                                    iStatus = (int)ServiceErrors.vsIInvalidCrc;
                                                    strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + "an exception while calculating the CRC for AddFile.  " + ex.Message;
                                                }
                                            }

                                        }
                                    }
                                }
                                else
                                {
                                    iStatus = 2105;
                                    strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + " a problem looking up the request's response object: " +
                                        VaultServiceAPISystem.GetErrorString(iStatus);
                                    Response.StatusCode = 400;
                                }
                            }
                        }
                        else
                        {
                            // Reached when the session object matched but no shelveset item has
                            // this file token.
                            iStatus = (int)ServiceErrors.vsIHttpError;
                            strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + " a problem looking up the file token within the intermediate transaction object: " +
                                VaultServiceAPISystem.GetErrorString(iStatus);
                            Response.StatusCode = 400;
                        }
                    }
                    else
                    {
                        iStatus = (int)ServiceErrors.vsIHttpError;
                        if (vis == null)
                        {
                            strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + " an error looking up the session's intermediate transaction object: " +
                            VaultServiceAPISystem.GetErrorString(iStatus);
                        }
                        else
                        {
                            strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + " an error looking up the session's query parameters: " +
                            VaultServiceAPISystem.GetErrorString(iStatus);
                        }
                        Response.StatusCode = 400;
                    }
                }

                else // It's for a transaction checkin
                {
                    // The transaction branch: the session's VaultIntTx must exist and its
                    // TxSessionID must equal the TxQryParam value.
                    VaultIntTx vitIntTx = (VaultIntTx)Session["TransactionID"];

                    if (vitIntTx != null &&
                        strTxSessionID != null && vitIntTx.TxSessionID == strTxSessionID &&
                        strFileToken != null)
                    {
                        vraAddFileReq = vitIntTx.Lookup(strFileToken);

                        // if we were able to locate the request, work with it directly
                        if (vraAddFileReq != null)
                        {
                            lock (vraAddFileReq)
                            {
                                // mark as false at the beginning of the upload
                                // will be set to true after the upload has been processed
                                vraAddFileReq.FileUploaded = false;

                                // get the response for the request
                                VaultResponseAddFile vraAddFileRes = (VaultResponseAddFile)vraAddFileReq.Response;

                                if (vraAddFileRes != null && vraAddFileRes.FileToken == strFileToken)
                                {
                                    Response.StatusCode = 200;
                                    iStatus = (int)ServiceErrors.vsSuccess;

                                    // open the request stream

                                    Stream sInput = null;

                                    try
                                    {
                                        sInput = Request.InputStream;
                                    }
                                    catch (Exception ex)
                                    {
                                        iStatus = 1;
                                        strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + " an exception while opening up the request's input stream: " + ex.Message;
                                        Response.StatusCode = 500;
                                    }
                                    if (iStatus == (int)ServiceErrors.vsSuccess)
                                    {
                                        try
                                        {
                                            strFullFilePathLocal = VaultServiceAPISystem.GetTempFileName(null);
                                        }
                                        catch (Exception ex)
                                        {
                                            strFullFilePathLocal = null;
                                            strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + " an exception creating the temp file : " + ex.Message + "  Please check for permissions, disk space, etc in the server's WorkingDirectory.";
                                        }

                                        if (strFullFilePathLocal == null)
                                        {
                                            iStatus = (int)ServiceErrors.vsITempFileError;
                                            if (strLogMessage == null)
                                            {
                                                strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + " creating the temporary upload file.  Please check for permissions, disk space, etc in the server's WorkingDirectory: " + VaultServiceAPISystem.GetErrorString(iStatus);
                                            }
                                            Response.StatusCode = 500;
                                        }


                                    }
                                    if (iStatus == (int)ServiceErrors.vsSuccess)
                                    {

                                        vraAddFileReq.UploadedFilename = strFullFilePathLocal;
                                        FileStream fs = new FileStream(strFullFilePathLocal, FileMode.Create, FileAccess.Write, FileShare.None);

                                        try
                                        {
                                            VaultStreamCopy.CopyStream(sInput, fs, VaultServiceAPISystem.GetWebBufferSize());
                                            Response.StatusCode = 200;
                                            iStatus = (int)ServiceErrors.vsSuccess;
                                        }
                                        catch (Exception exCopy)
                                        {
                                            // Unlike the shelveset branch, failures here are also
                                            // stored in the response object's Status, where the
                                            // transaction can see them.
                                            iStatus = vraAddFileRes.Status = (int)ServiceErrors.vsIWebLastError;
                                            strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + "an exception while copying the request's input stream." + exCopy.Message;
                                            Response.StatusCode = 500;
                                        }
                                        finally
                                        {
                                            if (fs != null) fs.Close();
                                        }

                                        if (iStatus == (int)ServiceErrors.vsSuccess)
                                        {
                                            // Requests of any type other than add-file or check-in
                                            // keep the success status from the copy, so they are
                                            // marked uploaded straight away.
                                            int reqType = vraAddFileReq.Type;

                                            // vrtAddFile has its uploaded file's CRC checked
                                            // vrtCheckIn has its modified file processed
                                            // all other request types only need the upload itself
                                            if (reqType == VaultRequestType.vrtAddFile)
                                            {
                                                try
                                                {
                                                    // now pass this information off to the delta processor
                                                    iStatus = VaultDelta.CheckCRCForAddFile(vraAddFileReq.UploadedFilename, vraAddFileReq.FileCRC);
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (ex is VaultLib.VaultDbException)
                                                    {
                                                        VaultDbException vdbExpt = (VaultDbException)ex;
                                                        iStatus = vraAddFileRes.Status = vdbExpt.StatusCode;
                                                        strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + "an exception while calculating the CRC for AddFile.  " + vdbExpt.Message;
                                                    }
                                                    else
                                                    {
                                                        iStatus = vraAddFileRes.Status = (int)ServiceErrors.vsIInvalidCrc;
                                                        strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + "an exception while calculating the CRC for AddFile.  " + ex.Message;
                                                    }
                                                }
                                            }
                                            else if (reqType == VaultRequestType.vrtCheckIn)
                                            {
                                                // A check-in is cast to VaultRequestCheckIn and
                                                // processed against the transaction's repository.
                                                // The returned status alone decides FileUploaded.
                                                iStatus = VaultServiceAPI.ProcessModifiedFileForCheckin(
                                                    vitIntTx.RepID,
                                                    (VaultRequestCheckIn)vraAddFileReq);
                                            }
                                            // the upload has been processed: EndTx takes the file
                                            vraAddFileReq.FileUploaded = (iStatus == (int)ServiceErrors.vsSuccess);
                                        }
                                    }
                                }
                                else
                                {
                                    iStatus = 2105;
                                    strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + " a problem looking up the request's response object: " +
                                        VaultServiceAPISystem.GetErrorString(iStatus);
                                    Response.StatusCode = 400;
                                }
                            }
                        }
                        else
                        {
                            iStatus = (int)ServiceErrors.vsIHttpError;
                            strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + " a problem looking up the file token within the intermediate transaction object: " +
                                VaultServiceAPISystem.GetErrorString(iStatus);
                            Response.StatusCode = 400;
                        }
                    }
                    else
                    {
                        iStatus = (int)ServiceErrors.vsIHttpError;
                        if (vitIntTx == null)
                        {
                            strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + " an error looking up the session's intermediate transaction object: " +
                            VaultServiceAPISystem.GetErrorString(iStatus);
                        }
                        else
                        {
                            strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + " an error looking up the session's query parameters: " +
                            VaultServiceAPISystem.GetErrorString(iStatus);
                        }
                        Response.StatusCode = 400;
                    }
                }
            }
            else
            {
                // Covers a missing cookie collection, an unset AuthHeader setting, an absent
                // cookie and a rejected token.
                iStatus = (int)ServiceErrors.vsMissingCredentials;
                Response.StatusCode = 401;
            }

            if (iStatus == (int)ServiceErrors.vsSuccess)
            {
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.information, VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + " " + VaultServiceAPISystem.GetErrorString((int)ServiceErrors.vsSuccess));
            }
            else
            {
                // clean up any files if it is necessary
                if (strFullFilePathLocal != null)
                {
                    // On any failure the temp file is removed, even when the copy finished and
                    // only the CRC check failed. Errors from the delete are ignored.
                    if (File.Exists(strFullFilePathLocal))
                    {
                        try
                        {
                            File.Delete(strFullFilePathLocal);
                        }
                        catch
                        {
                            // don't bother logging it;  this would have already logged an error
                        }
                    }
                }

                // This fallback applies when no branch wrote a message, e.g. the 401 path, or a
                // CRC check that returned a non-success code without throwing.
                if (strLogMessage == null)
                {
                    strLogMessage = VaultServiceAPISystem.GetLogEvent("VaultFileUploadPage") + " " + VaultServiceAPISystem.GetErrorString(iStatus);
                }

                // A failure that left the optimistic 200 in place, such as a CRC mismatch returned
                // as a code, is reported as 500.
                if (Response.StatusCode == 200)
                {
                    Response.StatusCode = 500;
                }

                VaultServiceAPISystem.LogMessage(VaultLogEntryType.error, strLogMessage);
                // put the error into its own response header as well
                Response.AppendHeader("VaultError", VaultServiceAPISystem.GetErrorString(iStatus));
                Response.Write(strLogMessage);
                // Thrown after the header and body are written, carrying the same status code.
                throw new VaultServiceAPILib.VaultSoapException(iStatus);
            }
        }

        /// <summary>
        /// Load is hooked before base.OnInit runs.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
