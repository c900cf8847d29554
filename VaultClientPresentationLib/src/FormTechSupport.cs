/*
 * Builds a support dialog that, when it loads, collects a text report of client, server and
 * license details and shows it in a read-only box. The load handler first sets the localized
 * control texts, then calls GetInformation, which queries local WMI and the server connection held
 * in _gci. The same report lines are joined by FormatEmailMessageBody and appended to a resource
 * address to form the target of the second link label. Clicking either link hands its link data to
 * the shell. GetPrettySize is a public static helper that turns a byte count into a short size
 * string.
 */
using System;
using System.Collections;
using System.ComponentModel;
using VaultLib;
using vs;
using System.Management;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Dialog showing technical support links and system information.
	/// </summary>
	public class FormTechSupport : FormDialogBase_Fixed
	{
		/// <summary>
		/// Binary units, each 1024 times the one before; GetPrettySize uses them as strict lower
		/// bounds when picking a unit.
		/// </summary>
		private const long _kilobyte = 1024;
		private const long _megabyte = 1024 * _kilobyte;
		private const long _gigabyte = 1024 * _megabyte;
		private const long _terabyte = 1024 * _gigabyte;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.LinkLabel linkLabelEmail;
		private System.Windows.Forms.TextBox textBoxSystemInfo;
		private System.Windows.Forms.LinkLabel linkLabelAutoEmail;
		private System.Windows.Forms.Button buttonOK;
        /// <summary>
        /// Source of the server connection that GetInformation uses for the server and
        /// serial-number sections.
        /// </summary>
        GUIClientInstance _gci;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Only stores the client instance; nothing is queried until the Load event runs.
		/// </summary>
		public FormTechSupport(GUIClientInstance gci)
		{
            _gci = gci;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormTechSupport));
			this.label1 = new System.Windows.Forms.Label();
			this.linkLabelEmail = new System.Windows.Forms.LinkLabel();
			this.textBoxSystemInfo = new System.Windows.Forms.TextBox();
			this.linkLabelAutoEmail = new System.Windows.Forms.LinkLabel();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
            this.label1.AccessibleDescription = resources.GetString("label1.AccessibleDescription");
            this.label1.AccessibleName = resources.GetString("label1.AccessibleName");
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("label1.Anchor")));
            this.label1.AutoSize = ((bool)(resources.GetObject("label1.AutoSize")));
            this.label1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("label1.Dock")));
            this.label1.Enabled = ((bool)(resources.GetObject("label1.Enabled")));
            this.label1.Font = ((System.Drawing.Font)(resources.GetObject("label1.Font")));
            this.label1.Image = ((System.Drawing.Image)(resources.GetObject("label1.Image")));
            this.label1.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.ImageAlign")));
            this.label1.ImageIndex = ((int)(resources.GetObject("label1.ImageIndex")));
            this.label1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("label1.ImeMode")));
            this.label1.Location = ((System.Drawing.Point)(resources.GetObject("label1.Location")));
            this.label1.Name = "label1";
            this.label1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("label1.RightToLeft")));
            this.label1.Size = ((System.Drawing.Size)(resources.GetObject("label1.Size")));
            this.label1.TabIndex = ((int)(resources.GetObject("label1.TabIndex")));
            this.label1.Text = resources.GetString("label1.Text");
            this.label1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.TextAlign")));
            this.label1.Visible = ((bool)(resources.GetObject("label1.Visible")));
			// 
			// linkLabelEmail
			// 
            this.linkLabelEmail.AccessibleDescription = resources.GetString("linkLabelEmail.AccessibleDescription");
            this.linkLabelEmail.AccessibleName = resources.GetString("linkLabelEmail.AccessibleName");
            this.linkLabelEmail.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("linkLabelEmail.Anchor")));
            this.linkLabelEmail.AutoSize = ((bool)(resources.GetObject("linkLabelEmail.AutoSize")));
            this.linkLabelEmail.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("linkLabelEmail.Dock")));
            this.linkLabelEmail.Enabled = ((bool)(resources.GetObject("linkLabelEmail.Enabled")));
            this.linkLabelEmail.Font = ((System.Drawing.Font)(resources.GetObject("linkLabelEmail.Font")));
            this.linkLabelEmail.Image = ((System.Drawing.Image)(resources.GetObject("linkLabelEmail.Image")));
            this.linkLabelEmail.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("linkLabelEmail.ImageAlign")));
            this.linkLabelEmail.ImageIndex = ((int)(resources.GetObject("linkLabelEmail.ImageIndex")));
            this.linkLabelEmail.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("linkLabelEmail.ImeMode")));
            this.linkLabelEmail.LinkArea = ((System.Windows.Forms.LinkArea)(resources.GetObject("linkLabelEmail.LinkArea")));
            this.linkLabelEmail.Location = ((System.Drawing.Point)(resources.GetObject("linkLabelEmail.Location")));
            this.linkLabelEmail.Name = "linkLabelEmail";
            this.linkLabelEmail.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("linkLabelEmail.RightToLeft")));
            this.linkLabelEmail.Size = ((System.Drawing.Size)(resources.GetObject("linkLabelEmail.Size")));
            this.linkLabelEmail.TabIndex = ((int)(resources.GetObject("linkLabelEmail.TabIndex")));
            this.linkLabelEmail.TabStop = true;
            this.linkLabelEmail.Text = resources.GetString("linkLabelEmail.Text");
            this.linkLabelEmail.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("linkLabelEmail.TextAlign")));
            this.linkLabelEmail.Visible = ((bool)(resources.GetObject("linkLabelEmail.Visible")));
            this.linkLabelEmail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelEmail_LinkClicked);
			// 
			// textBoxSystemInfo
			// 
            this.textBoxSystemInfo.AccessibleDescription = resources.GetString("textBoxSystemInfo.AccessibleDescription");
            this.textBoxSystemInfo.AccessibleName = resources.GetString("textBoxSystemInfo.AccessibleName");
            this.textBoxSystemInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("textBoxSystemInfo.Anchor")));
            this.textBoxSystemInfo.AutoSize = ((bool)(resources.GetObject("textBoxSystemInfo.AutoSize")));
            this.textBoxSystemInfo.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("textBoxSystemInfo.BackgroundImage")));
            this.textBoxSystemInfo.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("textBoxSystemInfo.Dock")));
            this.textBoxSystemInfo.Enabled = ((bool)(resources.GetObject("textBoxSystemInfo.Enabled")));
            this.textBoxSystemInfo.Font = ((System.Drawing.Font)(resources.GetObject("textBoxSystemInfo.Font")));
            this.textBoxSystemInfo.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("textBoxSystemInfo.ImeMode")));
            this.textBoxSystemInfo.Location = ((System.Drawing.Point)(resources.GetObject("textBoxSystemInfo.Location")));
            this.textBoxSystemInfo.MaxLength = ((int)(resources.GetObject("textBoxSystemInfo.MaxLength")));
            this.textBoxSystemInfo.Multiline = ((bool)(resources.GetObject("textBoxSystemInfo.Multiline")));
            this.textBoxSystemInfo.Name = "textBoxSystemInfo";
            this.textBoxSystemInfo.PasswordChar = ((char)(resources.GetObject("textBoxSystemInfo.PasswordChar")));
            this.textBoxSystemInfo.ReadOnly = true;
            this.textBoxSystemInfo.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("textBoxSystemInfo.RightToLeft")));
            this.textBoxSystemInfo.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("textBoxSystemInfo.ScrollBars")));
            this.textBoxSystemInfo.Size = ((System.Drawing.Size)(resources.GetObject("textBoxSystemInfo.Size")));
            this.textBoxSystemInfo.TabIndex = ((int)(resources.GetObject("textBoxSystemInfo.TabIndex")));
            this.textBoxSystemInfo.Text = resources.GetString("textBoxSystemInfo.Text");
            this.textBoxSystemInfo.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("textBoxSystemInfo.TextAlign")));
            this.textBoxSystemInfo.Visible = ((bool)(resources.GetObject("textBoxSystemInfo.Visible")));
            this.textBoxSystemInfo.WordWrap = ((bool)(resources.GetObject("textBoxSystemInfo.WordWrap")));
			// 
			// linkLabelAutoEmail
			// 
            this.linkLabelAutoEmail.AccessibleDescription = resources.GetString("linkLabelAutoEmail.AccessibleDescription");
            this.linkLabelAutoEmail.AccessibleName = resources.GetString("linkLabelAutoEmail.AccessibleName");
            this.linkLabelAutoEmail.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("linkLabelAutoEmail.Anchor")));
            this.linkLabelAutoEmail.AutoSize = ((bool)(resources.GetObject("linkLabelAutoEmail.AutoSize")));
            this.linkLabelAutoEmail.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("linkLabelAutoEmail.Dock")));
            this.linkLabelAutoEmail.Enabled = ((bool)(resources.GetObject("linkLabelAutoEmail.Enabled")));
            this.linkLabelAutoEmail.Font = ((System.Drawing.Font)(resources.GetObject("linkLabelAutoEmail.Font")));
            this.linkLabelAutoEmail.Image = ((System.Drawing.Image)(resources.GetObject("linkLabelAutoEmail.Image")));
            this.linkLabelAutoEmail.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("linkLabelAutoEmail.ImageAlign")));
            this.linkLabelAutoEmail.ImageIndex = ((int)(resources.GetObject("linkLabelAutoEmail.ImageIndex")));
            this.linkLabelAutoEmail.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("linkLabelAutoEmail.ImeMode")));
            this.linkLabelAutoEmail.LinkArea = ((System.Windows.Forms.LinkArea)(resources.GetObject("linkLabelAutoEmail.LinkArea")));
            this.linkLabelAutoEmail.Location = ((System.Drawing.Point)(resources.GetObject("linkLabelAutoEmail.Location")));
            this.linkLabelAutoEmail.Name = "linkLabelAutoEmail";
            this.linkLabelAutoEmail.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("linkLabelAutoEmail.RightToLeft")));
            this.linkLabelAutoEmail.Size = ((System.Drawing.Size)(resources.GetObject("linkLabelAutoEmail.Size")));
            this.linkLabelAutoEmail.TabIndex = ((int)(resources.GetObject("linkLabelAutoEmail.TabIndex")));
            this.linkLabelAutoEmail.TabStop = true;
            this.linkLabelAutoEmail.Text = resources.GetString("linkLabelAutoEmail.Text");
            this.linkLabelAutoEmail.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("linkLabelAutoEmail.TextAlign")));
            this.linkLabelAutoEmail.Visible = ((bool)(resources.GetObject("linkLabelAutoEmail.Visible")));
            this.linkLabelAutoEmail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelAutoEmail_LinkClicked);
			// 
			// buttonOK
			// 
            this.buttonOK.AccessibleDescription = resources.GetString("buttonOK.AccessibleDescription");
            this.buttonOK.AccessibleName = resources.GetString("buttonOK.AccessibleName");
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonOK.Anchor")));
            this.buttonOK.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonOK.BackgroundImage")));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonOK.Dock")));
            this.buttonOK.Enabled = ((bool)(resources.GetObject("buttonOK.Enabled")));
            this.buttonOK.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonOK.FlatStyle")));
            this.buttonOK.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Font")));
            this.buttonOK.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Image")));
            this.buttonOK.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonOK.ImageAlign")));
            this.buttonOK.ImageIndex = ((int)(resources.GetObject("buttonOK.ImageIndex")));
            this.buttonOK.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonOK.ImeMode")));
            this.buttonOK.Location = ((System.Drawing.Point)(resources.GetObject("buttonOK.Location")));
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonOK.RightToLeft")));
            this.buttonOK.Size = ((System.Drawing.Size)(resources.GetObject("buttonOK.Size")));
            this.buttonOK.TabIndex = ((int)(resources.GetObject("buttonOK.TabIndex")));
            this.buttonOK.Text = resources.GetString("buttonOK.Text");
            this.buttonOK.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonOK.TextAlign")));
            this.buttonOK.Visible = ((bool)(resources.GetObject("buttonOK.Visible")));
			// 
			// FormTechSupport
			// 
            this.AcceptButton = this.buttonOK;
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.CancelButton = this.buttonOK;
            this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.linkLabelAutoEmail);
            this.Controls.Add(this.textBoxSystemInfo);
            this.Controls.Add(this.linkLabelEmail);
            this.Controls.Add(this.label1);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
            this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
            this.Name = "FormTechSupport";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
            this.Text = resources.GetString("$this.Text");
            this.Load += new System.EventHandler(this.FormTechSupport_Load);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Copies the list into an array in the same order; each element is cast to string, and
		/// GetInformation only ever adds strings.
		/// </summary>
		private string[] ConvertToStringArray(System.Collections.ArrayList list)
		{
			string[] strings = new string[list.Count];
			int count = 0;

			foreach (string item in list)
			{
				strings[count] = item;
				count++;
			}

			return strings;
		}

		/// <summary>
		/// Each section sits in its own try block, so a failing query adds one fallback line and
		/// the later sections still run. Section headers are unindented and their detail lines are
		/// indented with four spaces.
		/// </summary>
		private string[] GetInformation()
		{
			string tab = "    ";

			System.Collections.ArrayList list = new ArrayList();

			string machineName = "localhost";

			ManagementObjectSearcher searcher;
			ManagementObjectCollection queryCollection;
			ObjectQuery query;
			ConnectionOptions conn = new ConnectionOptions();

			list.Add("Client Information");

			// Client Version Information Section
			//
			ManagementScope scope = null;

			try
			{
                // The scope targets root\cimv2 on the local machine with default connection
                // options, and the three WMI queries below reuse it. Because the version line
                // shares this try, a failure while creating the scope is reported as the client
                // version being unavailable.
                scope = new ManagementScope(@"\\" + machineName + @"\root\cimv2", conn);

                list.Add(string.Format("{0}{1} Client Version: {2}", tab, Brander.ProductName, System.Windows.Forms.Application.ProductVersion));
			}
			catch (Exception e)
			{
                list.Add(string.Format("{0}{1} Client version not available: {2}", tab, Brander.ProductName, e.Message));
			}


            // .NET version

            string FourComponentVersion = String.Empty;
            string expectedClrVersion = String.Empty;

            if (String.IsNullOrEmpty(expectedClrVersion))
            {
                // Uses the version of the CLR that the client is running on.
                expectedClrVersion = Environment.Version.ToString();
            }

            try
            {
                list.Add(string.Format("{0}.NET Framework Version: {1}{2}", tab, expectedClrVersion, FourComponentVersion));
            }
            catch(Exception e)
            {
                list.Add(string.Format("{0}.NET Framework version not available: {1}", tab, e.Message));
            }
				
			// Client OS and OS Version Information Section
			//
			try
			{
				query = new ObjectQuery("SELECT Caption, Version, ServicePackMajorVersion, ServicePackMinorVersion FROM Win32_OperatingSystem");
				searcher = new ManagementObjectSearcher(scope, query);
				queryCollection = searcher.Get();

				// Adds three lines for each operating system instance returned; the build text is
				// a fixed label and is not queried.
				foreach (ManagementObject m1 in queryCollection)
				{
					string buildVersion = null; 

					buildVersion = "(Legacy Build)";
						
					list.Add(string.Format("{0}Operating System: {1} {2}", tab, m1["Caption"], buildVersion));

					list.Add(string.Format("{0}Service Pack: {1}.{2}", tab, m1["ServicePackMajorVersion"], m1["ServicePackMinorVersion"]));

					list.Add(string.Format("{0}OS Version: {1}", tab, m1["Version"]));
				}
			}
			catch
			{
				list.Add(string.Format("{0}No Operating System information is avaiable.", tab));
			}

			// Total Physical Memory (in bytes)
			//
			try
			{
				query = new ObjectQuery ("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem");
				searcher = new ManagementObjectSearcher(scope, query);
				queryCollection = searcher.Get();
	
				foreach (ManagementObject m1 in queryCollection)
				{
					// The memory value is parsed from its string form into a long for
					// GetPrettySize; a missing or unparsable value falls to the catch below.
					list.Add(string.Format("{0}Total Physical Memory: {1}", tab, GetPrettySize(long.Parse(m1["TotalPhysicalMemory"].ToString()))));
				}
			}
			catch
			{
				list.Add(string.Format("{0}No Computer System information is available.", tab));
			}


			// Timezone 
			//
			try
			{
				query = new ObjectQuery("SELECT Caption FROM Win32_timezone");
				searcher = new ManagementObjectSearcher(scope, query);
				queryCollection = searcher.Get();

				foreach (ManagementObject m1 in queryCollection)
				{
					list.Add(string.Format("{0}Time Zone: {1}", tab, m1["Caption"]));
				}
			}
			catch
			{
				list.Add(string.Format("{0}Timezone: Unknown", tab));
			}

			// A line of only spaces separates the report sections, both in the text box and in the
			// email body.
			list.Add(tab);

			list.Add("Server Information");

			try
			{
				VaultServiceVersion vsv = new VaultServiceVersion();
                // The connection fills vsv through the ref parameter. If an exception is thrown
                // part-way through, the lines already added stay and the unavailable line is
                // appended after them.
                _gci.Connection.GetServerVersionInfo(ref vsv);
				if (vsv != null)
				{
					list.Add(string.Format("{0}{1} Server Version: {2}", tab, vsv.ProductName, vsv.BuildVersion));
                    list.Add(string.Format("{0}.NET Framework Version: {1}", tab, vsv.DotNetVersion));
					list.Add(string.Format("{0}Operating System: {1}", tab, vsv.OSVersionCaption));
					list.Add(string.Format("{0}Service Pack: {1}", tab, vsv.OSVersionServicePack));
					list.Add(string.Format("{0}OS Version: {1}", tab, vsv.OSVersionVersion));
					list.Add(string.Format("{0}Timezone: {1}", tab, vsv.TimeZone));
				}
				if (vsv.DBMSVersion != null)
				{
					// The DBMS text may span several lines. The first follows the label, and later
					// non-empty lines are indented one level deeper, so "A\nB\n" gives "SQL
					// Version: A" and then "B" under it.
					string[] dbmsInfoParts = vsv.DBMSVersion.Split('\n');
					list.Add(string.Format("{0}SQL Version: {1}", tab, dbmsInfoParts[0]));
					for (int ii = 1; ii < dbmsInfoParts.Length; ii++)
					{
						if (dbmsInfoParts[ii] != string.Empty)
						{
							list.Add(string.Format("{0}{0}{1}", tab, dbmsInfoParts[ii]));
						}
					}
				}
			}
			catch
			{
				list.Add(string.Format("{0}Server version information unavailable.", tab));
			}

			list.Add(tab);

			list.Add("License Information");

			try
			{
				string[] serials = null;
                // The serial list is filled by reference; when it comes back null, the section
                // holds only its header.
                _gci.Connection.ListSerialNumbers(ref serials);
				if (serials != null)
				{
					list.Add(string.Format("{0}{1} serial number(s):", tab, serials.Length));

					for (int ii = 0; ii < serials.Length; ii++)
					{
						int ee = 0;
						// ee is set through the ref argument. When no data comes back, it picks
						// the invalid-serial wording: -1 and -2 have their own texts, and any
						// other value gets the generic error text.
						ssd data = slic.d(serials[ii], ref ee);
						if (data != null)
						{
							// Regular serial
							if (data.e != 0)
							{
								// Not a permanent serial.
								//
								DateTime start = new DateTime(2004, 1, 1);
								DateTime expirationDate = start.AddDays(data.e);

                                // Entries are numbered from 1, so the third of five serials reads
                                // "3 of 5".
                                list.Add(string.Format("{0}{0}{1} of {2}: {3} {5} users, expiring {4}", tab, ii+1, serials.Length, data.n,
                                    expirationDate.ToShortDateString(), ((data.t == 0) || (data.t == 4))?"full":"web-only"));
							}
							else
							{
								// Permanent serial number
								//
                                list.Add(string.Format("{0}{0}{1} of {2}: {3} {4} users, permanent", tab, ii + 1, serials.Length, data.n, ((data.t == 0) || (data.t == 4)) ? "full" : "web-only"));
							}
						}
						else
						{
							// Invalid serial number
							//
							if (ee == -1)
							{
								list.Add(string.Format("{0}{0}Invalid serial: {1}", tab, serials[ii]));
							}
							else if (ee == -2)
							{
								list.Add(string.Format("{0}{0}Invalid serial (voided): {1}", tab, serials[ii]));
							}
							else
							{
								list.Add(string.Format("{0}{0}Invalid serial (error): {1}", tab, serials[ii]));
							}
						}
					}
				}
			}
			catch
			{
				list.Add(string.Format("{0}{0}License information unavailable.", tab));
			}

			return ConvertToStringArray(list);
		}

		/// <summary>
		/// Joins the report lines into one string for use inside a link target and skips null
		/// entries.
		/// </summary>
		private string FormatEmailMessageBody(string[] info)
		{
			string temp = string.Empty;
			
			for (int ii = 0; ii < info.Length; ii++)
			{
				if (info[ii] != null)
				{
                    // %0d%0a is a percent-encoded CR LF, so every line, the last included, ends
                    // with a line break once the link is opened, e.g. {"A","B"} gives
                    // "A%0d%0aB%0d%0a".
                    temp += info[ii] + "%0d%0a";
				}
			}

            if (temp != null)
            {
                // An ampersand separates query fields in a URL, so each one is replaced by the
                // word "and" to keep it from ending the body early.
                temp = temp.Replace("&", "and");
            }

			return temp;
		}

		/// <summary>
		/// Divides by the largest unit the size strictly exceeds. 1536 bytes gives 1.5 KB, which
		/// the "# KB" format rounds to "2 KB", and 1.5 GB gives "1.5 GB". Exactly 1024 is not above
		/// the kilobyte bound, so it prints "1024 bytes".
		/// </summary>
		public static string GetPrettySize(long size)
		{
			double temp = 0;
			double factor = 1;
			string format = string.Empty;
			string retVal = string.Empty;

			if (size > _terabyte)
			{
				factor = (double)_terabyte;
				format = "#.## TB";
			}
			else if (size > _gigabyte)
			{
				factor = (double)_gigabyte;
				format = "#.## GB";
			}
			else if (size > _megabyte)
			{
				factor = (double)_megabyte;
				format = "#.## MB";
			}
			else if (size > _kilobyte)
			{
				factor = (double)_kilobyte; 
				format = "# KB";
			}
			else if (size == 1)
			{
				format = "1 byte";
			}
			else if (size == 0)
			{
				format = "0 bytes";
			}
			else
			{
				factor = 1;
				format = "# bytes";
			}

			// 0 and 1 print their fixed text, because the "#" custom format writes nothing for a
			// zero value and the singular needs its own wording.
			if ((size != 1) && (size != 0))
			{
				temp = (double)size / factor;
				retVal = temp.ToString(format);
			}
			else
			{
				retVal = format;
			}

			return retVal;
		}

        /// <summary>
        /// The texts must be set before the IndexOf calls, because link positions are found inside
        /// the localized strings.
        /// </summary>
        private void FormTechSupport_Load(object sender, System.EventArgs e)
        {
            buttonOK.Text = Resources.DialogStrings.GetString("buttonOK");
            linkLabelEmail.Text = Resources.DialogStrings.GetString("FormTechSupport_EmailSupport");
            linkLabelAutoEmail.Text = Resources.DialogStrings.GetString("FormTechSupport_EmailSupport2");
            label1.Text = Resources.DialogStrings.GetString("FormTechSupport_SystemInfo");

			string tempString = Resources.DialogStrings.GetString("FormTechSupport_SupportSite");
			int index = linkLabelEmail.Text.IndexOf(tempString);
			// Removes the link created from the LinkArea resource, so only the support-site
			// substring is clickable, with that string as its link data.
			linkLabelEmail.Links.RemoveAt(0);
			linkLabelEmail.Links.Add(index, tempString.Length, tempString);
			
			// The report is gathered before the email link is built, because the message body is
			// made from these same lines.
			string[] information = GetInformation();
			textBoxSystemInfo.Lines = information;

            // The literal word is searched for in the localized link text as it stands.
            tempString = "here";
            index = linkLabelAutoEmail.Text.IndexOf(tempString);
            string link = Resources.DialogStrings.GetString("FormTechSupport_Support_Email_Address") + FormatEmailMessageBody(information);
            linkLabelAutoEmail.Links.RemoveAt(0);
            linkLabelAutoEmail.Links.Add(index, tempString.Length, link);
        }

        private void linkLabelAutoEmail_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Marks the clicked link as visited so it is drawn in the visited color, then the
            // shell opens the link data with its default handler.
            linkLabelAutoEmail.Links[linkLabelAutoEmail.Links.IndexOf(e.Link)].Visited = true;
            System.Diagnostics.Process.Start(e.Link.LinkData.ToString());
        }

        private void linkLabelEmail_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Same handling as the email link: marks the link visited and starts its link data.
            linkLabelEmail.Links[linkLabelEmail.Links.IndexOf(e.Link)].Visited = true;
            System.Diagnostics.Process.Start(e.Link.LinkData.ToString());
        }
	}
}
