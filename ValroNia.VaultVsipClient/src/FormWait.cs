using System;
using System.Drawing;
using System.Windows.Forms;

using VaultClientOperationsLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Modal "please wait" dialog shown on the UI thread while a worker thread commits or adds a
	/// solution. The worker reaches the form only through Invoke with the delegates below, reports
	/// progress on its bar, runs tasks that need the UI thread through ExecuteUIThreadTask, and
	/// hands back its result (StateSuccess, StateException) before it closes the form.
	/// </summary>
	internal class FormWait : Form
	{
		public delegate void CloseDelegate();
		public delegate void SetProgressMessageDelegate(string strMessage);
		public delegate void UpdateProgressDelegate(int nIncrement);
		public delegate void ExecuteUIThreadTaskDelegate(UIThreadTask task);

		private Label labelMessage;
		private ProgressBar progressBar;

		private bool _bStateSuccess;
		private Exception _stateException;

		public FormWait(string strTitle)
		{
			InitializeComponent();
			this.Text = strTitle;
		}

		private void InitializeComponent()
		{
			this.labelMessage = new Label();
			this.progressBar = new ProgressBar();
			this.SuspendLayout();
			// 
			// labelMessage
			// 
			this.labelMessage.AutoEllipsis = true;
			this.labelMessage.Location = new Point(12, 12);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new Size(360, 20);
			this.labelMessage.Text = "Please wait...";
			// 
			// progressBar
			// 
			this.progressBar.Location = new Point(12, 40);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new Size(360, 20);
			this.progressBar.Minimum = 0;
			this.progressBar.Maximum = 1;
			// 
			// FormWait
			// 
			this.ClientSize = new Size(384, 72);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.progressBar);
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormWait";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Set by the worker: true when the work completed.
		/// </summary>
		public bool StateSuccess
		{
			get { return _bStateSuccess; }
			set { _bStateSuccess = value; }
		}

		/// <summary>
		/// Set by the worker: the exception that stopped the work, shown once the dialog is
		/// closed.
		/// </summary>
		public Exception StateException
		{
			get { return _stateException; }
			set { _stateException = value; }
		}

		public void SetProgressMessage(string strMessage)
		{
			labelMessage.Text = strMessage;
		}

		/// <summary>
		/// Moves the bar on by nIncrement ticks, stopping at its maximum.
		/// </summary>
		public void IncrementProgress(int nIncrement)
		{
			SetProgress(progressBar.Value + nIncrement);
		}

		/// <summary>
		/// Runs a task that must run on the UI thread. The task reports its own failure to its
		/// completion delegate, which the waiting worker reads, so the failure is not raised again
		/// here.
		/// </summary>
		public void ExecuteUIThreadTask(UIThreadTask task)
		{
			try
			{
				task.Run();
			}
			catch (Exception)
			{
			}
		}

		private void SetMaximum(int nMaximum)
		{
			progressBar.Maximum = Math.Max(1, nMaximum);
		}

		/// <summary>
		/// Sets the bar to nValue ticks, kept within the bar's range.
		/// </summary>
		private void SetProgress(int nValue)
		{
			progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, nValue));
		}

		private int Progress
		{
			get { return progressBar.Value; }
		}

		/// <summary>
		/// Maps the client's upload progress (ProgressChangedEvent, 0 to 100 percent) onto part of
		/// the form's bar: the bar has nMaximum ticks, and the upload fills nRange ticks from tick
		/// nOffset on. Example: 10 files added with change sets give a bar of 20 ticks whose
		/// second half (offset 10, range 10) is the upload. The bar never moves back.
		/// </summary>
		public class ProgressState
		{
			private delegate void SetProgressDelegate(int nValue);
			private delegate void SetMaximumDelegate(int nMaximum);

			private readonly FormWait _form;
			private readonly int _nOffset;
			private readonly int _nRange;

			public ProgressState(FormWait form, int nMaximum, int nOffset, int nRange)
			{
				_form = form;
				_nOffset = nOffset;
				_nRange = nRange;
				if (_form.InvokeRequired)
					_form.Invoke(new SetMaximumDelegate(_form.SetMaximum), nMaximum);
				else
					_form.SetMaximum(nMaximum);
			}

			/// <summary>
			/// From now on the client's progress events move the bar.
			/// </summary>
			public void SubscribeToProgressChangedEvents()
			{
				Vault.Instance.CI.EventEngine.addListener(this, typeof(ProgressChangedEvent));
			}

			public void UnsubscribeFromProgressChangedEvents()
			{
				Vault.Instance.CI.EventEngine.removeListener(this, typeof(ProgressChangedEvent));
			}

			/// <summary>
			/// Called by the client's event engine (on the worker thread).
			/// </summary>
			private void HandleEvent(ProgressChangedEvent e)
			{
				int nPercent = Math.Max(0, Math.Min(100, e.ProgressPercent));
				int nTick = _nOffset + (_nRange * nPercent) / 100;
				if (_form.IsDisposed || !_form.IsHandleCreated)
					return;
				_form.BeginInvoke(new SetProgressDelegate(SetAtLeast), nTick);
			}

			private void SetAtLeast(int nTick)
			{
				if (nTick > _form.Progress)
					_form.SetProgress(nTick);
			}
		}
	}
}
