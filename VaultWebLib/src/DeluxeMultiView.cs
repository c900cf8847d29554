/*
 * Keeps a multi-view's active view and one background job in the hosting VaultPage's session-held
 * PageState, keyed by this control's ID, so both outlive the request. Callers start a job with
 * WaitFor, poll WaitState on later requests, and call GetResult once it reports ResultsReady;
 * GetResult hands back the value and clears the job.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Cryptography;
using VaultServiceAPILib;
using VaultServiceBase;
using VaultLib;

namespace VaultWebLib {
	[ToolboxData("<{0}:DeluxeMultiView runat=\"server\"></{0}:DeluxeMultiView>")]
	public class DeluxeMultiView : MultiView {
		public enum WaitStateEnum {
			NotWaiting,
			Waiting,
			ResultsReady
		}

		[Serializable]
		private class DeluxeMultiViewState {
			public int ActiveViewIndex;
			public string WaitMessage;
			public WorkerThread HelperThread;
		}

		public WaitStateEnum WaitState {
			get {
				// No job means NotWaiting; a job whose Finished flag is false means Waiting.
				if(State.HelperThread == null) {
					return WaitStateEnum.NotWaiting;
				} else if(!State.HelperThread.Finished) {
					return WaitStateEnum.Waiting;
				} else {
					return WaitStateEnum.ResultsReady;
				}
			}
		}

		public void WaitFor(WorkerFunction worker, object param, string waitMessage) {
			if (IsWaiting) {
				throw new Exception("WaitFor() called when already waiting.");
			}
			State.HelperThread = new WorkerThread(worker, param);
			State.WaitMessage = waitMessage;
		}

		public object GetResult() {
			if(WaitState != WaitStateEnum.ResultsReady) {
				throw new Exception("GetResult() called when results not ready.");
			}
			try {
				return State.HelperThread.Result;
			} finally {
				State.HelperThread = null;
				State.WaitMessage = null;
			}
		}

		public void WriteHTMLHeaderTags() {
		}

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			this.ActiveViewIndex = State.ActiveViewIndex;
		}

		protected override void Render(HtmlTextWriter writer) {		
		}

		protected override void OnActiveViewChanged(EventArgs e) {
			// Only an index that differs from the stored one is saved and raised to listeners.
			if (State.ActiveViewIndex != ActiveViewIndex) {
				State.ActiveViewIndex = ActiveViewIndex;
				base.OnActiveViewChanged(e);
			}
		}

		private bool IsWaiting {
			get {
				return State.HelperThread != null;
			}
		}

		private System.Collections.Hashtable PageState {
			get {
				// The cast means this control only works on a VaultPage.
				return ((VaultPage)(this.Page)).PageState;
			}
		}

		private DeluxeMultiViewState State {
			get {
				if(PageState[ID] == null) {
					PageState[ID] = new DeluxeMultiViewState();
				}
				return (DeluxeMultiViewState)PageState[ID];
			}
		}
	}
}
