/*
 * Runs an administrator's wizard that imports a chosen VSS path into a chosen repository folder
 * and shows the import's progress. Page_Load fills the repository list, and the tree selection
 * handlers store both chosen paths in the static SessionHash, which every request in the
 * application domain and the background import thread share. WorkingLoaded checks the choices,
 * copies the IDs into SessionHash and starts the timer. KickOffImport, a script-callable page
 * method, starts a single WorkerThread that runs ThreadCallBack, whose output WriteMessage and
 * WriteError collect for GetMessages to render. Timer_Tick moves to the finish step once
 * bStillImporting is cleared, and FinishedLoaded then summarises the run and clears the entries.
 */
using System;
using System.Collections;
using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;
using VaultWebLib;
using System.Web;
using AjaxControlToolkit;
using System.Web.Script.Services;
using System.Web.Services;
using System.Text;
using System.Web.UI;
using System.Web.Configuration;
using System.Threading;
using System.Web.UI.WebControls;

namespace VaultService.Admin
{
    public partial class Handoff : VaultPage
    {
        /// <summary>
        /// Set true by WorkingLoaded before the timer starts, and cleared by ThreadCallBack after a
        /// normal return or by GetMessages once the worker has finished. Timer_Tick uses it to
        /// decide when to leave the processing step.
        /// </summary>
        public static bool bStillImporting = false;
        /// <summary>
        /// Static, so one table holds the selected paths, IDs, messages and errors for every
        /// request and for the worker thread, rather than being kept per user session.
        /// </summary>
        public static Hashtable SessionHash = new Hashtable();
        /// <summary>
        /// Non-null from KickOffImport until Timer_Tick sees the import end; PreviousButtonClicked
        /// and the SessionHash resets check it to tell whether an import is running.
        /// </summary>
        private static WorkerThread worker = null;
        private static readonly object workerLock = new object();
        /// <summary>
        /// Read only by FinishedLoaded; the catch in GetMessages declares a local variable of the
        /// same name, so that block does not assign this field.
        /// </summary>
        public static Exception workerException = null;

        /// <summary>
        /// Instance field, true only after Page_Load has run in the current request; VSSPathLoaded
        /// checks it to skip calls made before that point.
        /// </summary>
        private bool bLoaded = false;

        protected void Page_Load(object sender, EventArgs e)
        {
            bLoaded = true;
            Page.Title = "Handoff";
            // The popup's target uses UniqueID, while its panel and cancel button use ClientID.
            ModalPopupExtender1.TargetControlID = LinkButton1.UniqueID;
            ModalPopupExtender1.PopupControlID = Panel2.ClientID;
            ModalPopupExtender1.CancelControlID = Button2.ClientID;

            ModalPopupExtender2.TargetControlID = LinkButton2.UniqueID;
            ModalPopupExtender2.PopupControlID = Panel3.ClientID;
            ModalPopupExtender2.CancelControlID = Button4.ClientID;
            // Builds script that fills TextBox2 with the selected path plus a trailing slash.
            // Backslashes are doubled before quotes are escaped so that the added escapes are not
            // doubled again; for example a path of a'b becomes a\'b/ inside the script literal.
            LinkButton2.OnClientClick =
               "document.getElementById('" + TextBox2.ClientID + "').value='" +
               (WebRepository1.SelectedPath + (WebRepository1.SelectedPath != string.Empty ? "/" : "")).Replace("\\", "\\\\").Replace("'", "\\'") + "';";

            Helpers.RequireGlobalAdmin();
            VaultRepositoryInfoColl r = null;
            VaultServiceAPI.GetRepositories(VaultServiceAPISystem.GetSessionUserID(), ref r);

            // The list is rebuilt on every request, so the current selection is saved before the
            // clear and put back afterwards.
            string keepSelection = DropDownList1.SelectedValue;
            DropDownList1.Items.Clear();
            foreach (VaultRepositoryInfo repInfo in r)
            {
                DropDownList1.Items.Add(repInfo.RepName);
                DropDownList1.Items[DropDownList1.Items.Count - 1].Value = repInfo.RepID.ToString();
            }
            DropDownList1.SelectedValue = keepSelection;
            WebRepository1.RepID = Int32.Parse(DropDownList1.SelectedValue);
            // Handlers are attached on each load so that the tree selections reach SessionHash
            // during this request.
            WebRepository1.NotifySelectionChanged += WebRepository1_SelectedNodeChanged;
            WebRepository2.NotifySelectionChanged += WebRepository2_SelectedNodeChanged;

            // Renders the current progress and errors into the label on every load, including
            // timer postbacks.
            LabelImportResult.Text = GetMessages("");
            if (!Page.IsPostBack)
            {
                // A first visit gets a new table only when no import is running, so opening the
                // page does not wipe the state of an import still in progress.
                if (worker == null || worker.Finished)
                    SessionHash = new Hashtable();
                Wizard1.ActiveStepIndex = 0;
            }

            // Caching is turned off so that progress and wizard state are fetched fresh on each
            // request.
            Response.Expires = 0;
            Response.Cache.SetNoStore();
            Response.AppendHeader("Pragma", "no-cache");
        }

        public void WebRepository1_SelectedNodeChanged(object sender, System.EventArgs e)
        {
            SessionHash["WebRepository1_SelectedPath"] = WebRepository1.SelectedPath;
        }

        public void WebRepository2_SelectedNodeChanged(object sender, System.EventArgs e)
        {
            SessionHash["WebRepository2_SelectedPath"] = WebRepository2.SelectedPath;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            AdminMaster master = Page.Master as AdminMaster;
            master.InnerPageTitle = "Handoff";
        }

        protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
        {
            WebRepository1.RepID = Int32.Parse(DropDownList1.SelectedValue);
        }

        protected void LinkButton1_Click(object sender, EventArgs e) { }

        protected void LinkButton2_Click(object sender, EventArgs e)
        {
            TextBox2.Text = WebRepository1.SelectedPath + "/";
        }

        /// <summary>
        /// Creates a repository named in TextBox1. For example "My Repo-1" is accepted, while "a.b"
        /// is rejected by the character check.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            if (TextBox1.Text == string.Empty)
            {
                ShowErrorMessage("You must enter a repository name.");
                return;
            }
            foreach (char c in TextBox1.Text)
            {
                if (!(char.IsLetterOrDigit(c) || c == ' ' || c == '-' || c == '_'))
                {
                    ShowErrorMessage("Repository names can only consist of alphanumeric characters, spaces, dashes, and underscores.");
                    return;
                }
            }

            // Any value other than zero is a server error code, which is turned into text by
            // GetErrorString.
            int result = 1;

            try
            {
                result = VaultAdminServiceAPI.AddRepository(TextBox1.Text, false);
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex.Message);
                return;
            }

            // On success the list is rebuilt and the new repository is selected by matching its
            // name, then the text box is cleared.
            if (result == 0)
            {
                VaultRepositoryInfoColl r = null;
                VaultServiceAPI.GetRepositories(VaultServiceAPISystem.GetSessionUserID(), ref r);
                DropDownList1.Items.Clear();
                foreach (VaultRepositoryInfo repInfo in r)
                {
                    DropDownList1.Items.Add(repInfo.RepName);
                    DropDownList1.Items[DropDownList1.Items.Count - 1].Value = repInfo.RepID.ToString();
                    if (repInfo.RepName == TextBox1.Text)
                    {
                        DropDownList1.Items[DropDownList1.Items.Count - 1].Selected = true;
                    }
                }
                TextBox1.Text = string.Empty;
            }
            else
            {
                ShowErrorMessage("Error creating " + TextBox1.Text + ". The server gave the error code: " + VaultServiceAPISystem.GetErrorString(result));
            }
        }

        /// <summary>
        /// Adds the folder typed in TextBox2 to the current repository with a single commit. Only
        /// VaultSoapException is caught; in that case result stays 1, so the error branch reports
        /// the exception's message.
        /// </summary>
        protected void Button3_Click(object sender, EventArgs e)
        {
            ArrayList items = new ArrayList();
            VaultRequestAddFolder folder = new VaultRequestAddFolder();
            folder.ItemPath = TextBox2.Text;
            items.Add(folder);
            Exception ex = null;
            int result = 1;
            try
            {
                result = VaultServiceAPI.CommitRequests(VaultServiceAPISystem.GetSessionUserID(), WebRepository1.RepositoryDataSource1.RepID,
                  items, null, "Added as part of a VSS Handoff");
            }
            catch (VaultSoapException soapEx)
            {
                ex = soapEx;
            }
            if (result == 0)
            {
                int currentID = WebRepository1.RepositoryDataSource1.RepID;
                // Setting RepID to 0 and back to the same ID means the setter receives a different
                // value before the original one, and then the tree is opened to the new folder.
                WebRepository1.RepID = 0;
                WebRepository1.RepID = currentID;
                WebRepository1.RepositoryTree1.OpenToPath(TextBox2.Text);
            }
            else
            {
                if (ex != null)
                    ShowErrorMessage("Error creating " + folder.ItemPath + ". The server gave the error code: " + ex.Message);
                else
                    ShowErrorMessage("Error creating " + folder.ItemPath + ". The server gave the error code: " + VaultServiceAPISystem.GetErrorString(result));
            }
        }

        protected void Timer_Tick(object sender, EventArgs e)
        {
            // While the worker runs, the start button is hidden and the first control of
            // PanelStartMessage, which must be a LiteralControl for the cast to work, is given the
            // wait text.
            if (worker != null && worker.Finished == false)
            {
                Button5.Visible = false;
                LiteralControl literalStartMessage = (LiteralControl)PanelStartMessage.Controls[0];
                literalStartMessage.Text = "<h2>Please wait while the Handoff is performed.</h2>";

            }
            UpdatePanel1.Update();

            // When the import is over, the wizard jumps to step 4, the worker is dropped so that a
            // later KickOffImport can start a new one, and polling stops.
            if (bStillImporting == false)
            {
                Wizard1.ActiveStepIndex = 4;
                worker = null;
                Timer1.Enabled = false;
            }
        }

        /// <summary>
        /// Builds the result text for the finish step: follow-up links when no errors were logged,
        /// otherwise the error list and any exception stored in workerException. It then clears the
        /// per-run entries so that the next handoff starts empty; RepID and ExternalID are kept.
        /// </summary>
        protected void FinishedLoaded(Object sender, EventArgs e)
        {
            ArrayList Errors = (ArrayList)SessionHash["Errors"];
            StringBuilder sb = new StringBuilder();
            if (Errors == null || Errors.Count == 0)
                sb.Append("No errors were encountered during the Handoff. Next, you may want to: <ul><li><a target=\"_blank\" href=Handoff.aspx?externalID=" + WebRepository1.GetExternalID() +
                  ">Perform a New Handoff from the same VSS database.</a><li><a target=\"_blank\" href=ExternalUsers.aspx?externalID=" +
                  WebRepository1.GetExternalID() + ">Import VSS User Names from this database</a><li><a target=\"_blank\" href=Rebind.aspx?repID=" + GetRepID() +
                  ">Rebind Visual Studio projects and solutions in this repository.</a><li><a target=\"_blank\" href=HandoffSources.aspx>Add a new VSS Database</a></ul>");
            else
            {
                sb.Append("The following errors were encountered during the handoff:<br>");
                sb.Append("<font color=red>");
                if (Errors != null)
                    lock (Errors)
                    {
                        foreach (String i in Errors)
                            sb.AppendLine(i.Replace("\r\n", "<br>"));
                    }
                if (workerException != null)
                {
                    String message = workerException.Message + "<br>";

                    for (Exception inner = workerException.InnerException; inner != null; inner = inner.InnerException)
                        message += "Inner Exception: " + inner.Message + "<br>";

                    sb.AppendLine(message);

                    VaultServiceAPISystem.LogMessage(VaultLogEntryType.Failure, "Handoff Error: " + message);

                    sb.AppendLine("</font><br>");
                }

            }

            LabelFinished.Text = sb.ToString();

            SessionHash["Errors"] = null;
            SessionHash["Messages"] = null;
            SessionHash["WebRepository2_SelectedPath"] = null;
            SessionHash["WebRepository1_SelectedPath"] = null;
        }

        private int GetRepID()
        {
            // Unboxing throws if RepID was never stored, so this depends on WorkingLoaded having
            // run earlier in the same application domain.
            return (int)SessionHash["RepID"];
        }

        /// <summary>
        /// Step 0 needs a VSS path and step 2 needs a repository path before moving on. Next is
        /// always cancelled on step 3, so only Timer_Tick leaves the processing step.
        /// </summary>
        protected void NextButtonClicked(Object sender, WizardNavigationEventArgs e)
        {
            if (e.CurrentStepIndex == 0)
            {//VSS step
                if (SessionHash["WebRepository2_SelectedPath"] == null || (string)SessionHash["WebRepository2_SelectedPath"] == string.Empty)
                {
                    ShowErrorMessage("Please select a VSS path");
                    e.Cancel = true;
                    return;
                }
            }

            if (e.CurrentStepIndex == 2)
            {//Repository step
                if (SessionHash["WebRepository1_SelectedPath"] == null || (string)SessionHash["WebRepository1_SelectedPath"] == string.Empty)
                {
                    ShowErrorMessage(string.Format("Please select a {0} repository path", VaultLib.Brander.ProductName));
                    e.Cancel = true;
                    return;
                }
            }

            if (e.CurrentStepIndex == 3)
            {//Processing time!

                e.Cancel = true;
                return;
            }

            // Navigation is going ahead, so any earlier validation message is cleared.
            ShowErrorMessage("");
        }

        protected void PreviousButtonClicked(Object sender, WizardNavigationEventArgs e)
        {
            // Going back is blocked from the processing step once a worker exists, and from the
            // finish step in every case.
            if ((e.CurrentStepIndex == 3 && worker != null) ||
              e.CurrentStepIndex == 4)
            {
                e.Cancel = true;
            }
        }

        protected void VSSPathLoaded(Object sender, EventArgs e)
        {
            // Mono activates the first step on every request, before the wizard's state is loaded
            if (IsPostBack && !bLoaded)
                return;
            //Reset selections if we came back to the VSS page
            SessionHash["WebRepository1_SelectedPath"] = null;
            // Coming back to the VSS step also clears the repository path, which must then be
            // chosen again.
            WebRepository1.SelectedPath = "";
            Wizard1.ActiveStepIndex = 0;
            // The message and error lists are replaced only when no import is running, so a
            // running import keeps writing to the lists the page displays.
            if (worker == null || worker.Finished)
            {
                SessionHash["Messages"] = new ArrayList();
                SessionHash["Errors"] = new ArrayList();
            }
            SessionHash["ExternalID"] = WebRepository1.GetExternalID();
            SessionHash["VaultUserID"] = VaultServiceAPISystem.GetSessionUserID();
        }

        /// <summary>
        /// Runs when the processing step loads. It checks both paths again, shows an HTML-encoded
        /// preview, and stores the repository ID and user for the worker.
        /// </summary>
        protected void WorkingLoaded(Object sender, EventArgs e)
        {
            if (SessionHash["WebRepository2_SelectedPath"] == null || (string)SessionHash["WebRepository2_SelectedPath"] == string.Empty)
            {
                ShowErrorMessage("Please select a VSS path");
                return;
            }

            if (SessionHash["WebRepository1_SelectedPath"] == null || (string)SessionHash["WebRepository1_SelectedPath"] == string.Empty)
            {
                ShowErrorMessage("Please select a repository path");
                return;
            }
            LabelImportPreview.Text = "Selected VSS path: " + HttpUtility.HtmlEncode((string)SessionHash["WebRepository2_SelectedPath"])
              + "<br>Selected Repository: " + HttpUtility.HtmlEncode(DropDownList1.SelectedItem.Text)
              + "<br>" + string.Format("{0}path: ", VaultLib.Brander.ShortProductName) + HttpUtility.HtmlEncode((string)SessionHash["WebRepository1_SelectedPath"]) + "<br>";

            SessionHash["Messages"] = new ArrayList();
            SessionHash["Errors"] = new ArrayList();

            SessionHash["ExternalID"] = WebRepository1.GetExternalID();
            SessionHash["RepID"] = Int32.Parse(DropDownList1.SelectedValue);
            SessionHash["VaultUserID"] = VaultServiceAPISystem.GetSessionUserID();

            // The flag is set before the timer starts; otherwise the first tick would see false
            // and jump straight to the finish step.
            bStillImporting = true;
            Timer1.Enabled = true;
        }

        /// <summary>
        /// Body of the worker thread. It reads all of its inputs from SessionHash and unboxes the
        /// three IDs as ints. It nulls the lists so that WriteMessage and WriteError create fresh
        /// ones on their first call. If RunCannedImport throws, the flag is not cleared here, and
        /// the finally in GetMessages clears it instead.
        /// </summary>
        public static object ThreadCallBack(Object state)
        {
            SessionHash["Messages"] = null;
            SessionHash["Errors"] = null;
            VaultServiceAPI.RunCannedImport((int)SessionHash["ExternalID"],
              (int)SessionHash["RepID"],
              (int)SessionHash["VaultUserID"],
              (string)SessionHash["WebRepository2_SelectedPath"],
              (string)SessionHash["WebRepository1_SelectedPath"],
              WriteMessage, WriteError);

            bStillImporting = false;
            return null;
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod]
        public static string KickOffImport(string contextKey)
        {
            // The lock together with the null check means that concurrent calls start at most one
            // worker. contextKey is not used.
            lock (workerLock)
            {
                if (worker == null)
                {
                    ((ArrayList)SessionHash["Messages"]).Clear();
                    worker = new WorkerThread(new WorkerFunction(ThreadCallBack), null, ApartmentState.STA);
                }
            }
            return "The Handoff is commencing...";
        }

        /// <summary>
        /// Callback for import progress. It makes sure both lists exist, then appends the
        /// HTML-encoded message with a break and logs it. It locks the same list object that
        /// GetMessages locks while reading.
        /// </summary>
        public static void WriteMessage(string message)
        {
            if (SessionHash["Messages"] == null)
                SessionHash["Messages"] = new ArrayList();

            if (SessionHash["Errors"] == null)
                SessionHash["Errors"] = new ArrayList();

            lock (SessionHash["Messages"])
            {
                ((ArrayList)SessionHash["Messages"]).Add(HttpUtility.HtmlEncode(message) + "<br>");
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Information, "Handoff: " + message);
            }
        }

        /// <summary>
        /// Callback for import failures; it works like WriteMessage but writes to the error list
        /// and logs at Failure level.
        /// </summary>
        public static void WriteError(string message)
        {
            if (SessionHash["Errors"] == null)
                SessionHash["Errors"] = new ArrayList();

            lock (SessionHash["Errors"])
            {
                ((ArrayList)SessionHash["Errors"]).Add(HttpUtility.HtmlEncode(message) + "<br>");
                VaultServiceAPISystem.LogMessage(VaultLogEntryType.Failure, "Handoff Error: " + message);
            }
        }

        /// <summary>
        /// Returns HTML with the errors in red, the worker's exception chain once the worker has
        /// finished, and then the recent messages. If there are no messages, it returns an empty
        /// string and drops whatever error text was built.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod]
        public static string GetMessages(string contextKey)
        {
            StringBuilder sb = new StringBuilder();

            ArrayList Errors = (ArrayList)SessionHash["Errors"];

            sb.Append("<font color=red>");

            if (Errors != null)
                lock (Errors)
                {
                    foreach (String i in Errors)
                        sb.AppendLine(i.Replace("\r\n", "<br>"));
                }

            // Reading Result after the worker finishes either returns or throws; in both cases the
            // finally clears bStillImporting.
            if (worker != null && worker.Finished)
            {
                try
                {
                    // cause an exception to be thrown, if one occurred.
                    Object temp = worker.Result;
                }
                catch (Exception workerException)
                {
                    String message = workerException.Message + "\r\n";

                    // Adds each nested exception's message, innermost last, so the full cause
                    // chain is shown and logged.
                    for (Exception inner = workerException.InnerException; inner != null; inner = inner.InnerException)
                        message += "Inner Exception: " + inner.Message + "\r\n";

                    if (SessionHash["Errors"] == null)
                        SessionHash["Errors"] = new ArrayList();
                    ((ArrayList)SessionHash["Errors"]).Add(message + "\r\n");

                    sb.AppendLine(message);

                    VaultServiceAPISystem.LogMessage(VaultLogEntryType.Failure, "Handoff Error: " + message);
                }
                finally
                {
                    bStillImporting = false;
                }
            }

            sb.AppendLine("</font><br>");

            ArrayList messages = (ArrayList)SessionHash["Messages"];
            if (messages == null || messages.Count == 0)
                return "";

            lock (messages)
            {
                // only show the last 20 events.
                for (int i = (messages.Count > 20) ? messages.Count - 20 : 0; i < messages.Count; i++)
                {
                    sb.AppendLine((String)messages[i]);
                }
            }

            return sb.ToString();
        }
    }
}
