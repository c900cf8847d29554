using System;
using System.Threading;
using System.Windows.Forms;
using System.Resources;

using VaultLib;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultClientUILib;

namespace VaultGUIClient
{
	/// <summary>
	/// Main class for launching the VaultWin client.
	/// </summary>
	class VaultGUIClientMain
	{
		/// <summary>
		/// main entry point
		/// </summary>
		[STAThread]
		static void Main()
		{
			SimpleLogger.Log.ConfigureFromAppSettings("VaultGUIClient");

			// Names the UI thread so log output can tell it apart.
			System.Threading.Thread.CurrentThread.Name = "Main";

			// Must run before the GetBool reads below, which depend on loaded settings.
			LocalSettings.Init(default(LocalSettings.LocalSettingsScope));

			// per local settings, enable visual styles
			if (LocalSettings.GetBool("EnableVisualStyles"))
			{
				// Must run before any form is created, or the styles do not apply to controls
				// already made.
				Application.EnableVisualStyles();
			}

			// splash screen
			FormSplash m_splashForm = null;

			// per local settings, show splash screen
			if (LocalSettings.GetBool("ShowSplash"))
			{
				m_splashForm = new FormSplash();
			}

			VaultClientPresentationLib.HelpManager.Init();

			// main window
			FormMain m_mainForm = new FormMain(ref m_splashForm);

			m_mainForm.Show();

			// if we have a splash, register it with the owner and show it
			if (m_splashForm != null)
			{
				// Owning the splash keeps it above the main window and closes it with the main
				// window.
				m_mainForm.AddOwnedForm(m_splashForm);
				m_splashForm.Show();
			}

			// The handler is attached only after the main form is constructed and shown, so
			// exceptions thrown before this point are not routed here.
			Application.ThreadException += new ThreadExceptionEventHandler(ThreadExceptionHandler);

			// process messages till done
			Application.Run(m_mainForm);
		}

		/// <summary>
		/// UI thread exception handler.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public static void ThreadExceptionHandler(object sender, ThreadExceptionEventArgs e)
		{
			Console.Write(e.Exception.Message);
			Console.Write(e.Exception.StackTrace);
			MessageBox.Show(e.Exception.ToString(), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
