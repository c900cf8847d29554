/*
 * Wraps the Windows taskbar progress interface for a given window handle.
 * RegisterCreateTaskBarListCtrl has to run first: it registers the "TaskbarButtonCreated" window
 * message, lets it through the window's message filter and caches its id in a static field. Until
 * then GetTaskbar3Interface returns null and every progress call does nothing. Afterwards one COM
 * taskbar object, shared by all instances, is created lazily under a lock and initialized with
 * HrInit before use.
 */
using System;
using VaultClientUILib;

namespace VaultGUIClient {
    public partial class TaskBarList3 {
        #region Class Level Members

        /// <summary>
        /// uint.MaxValue marks "not yet registered"; both the registration method and the interface
        /// getter test for it.
        /// </summary>
        private static uint WM_TaskbarButtonCreated = uint.MaxValue;
        private static object _lock = new object();
        private static ITaskbarList3 _instance = null;

        #endregion Class Level Members

        #region Public Methods

        /// <summary>
        /// Only the first call registers and applies the message filter, to the handle it was
        /// given; later calls with other handles just return the cached id and leave their filters
        /// unchanged.
        /// </summary>
        public static uint RegisterCreateTaskBarListCtrl(IntPtr hwnd) {
            if (TaskBarList3.WM_TaskbarButtonCreated == uint.MaxValue) {
                TaskBarList3.WM_TaskbarButtonCreated = UnManagedMethods.RegisterWindowMessage("TaskbarButtonCreated");
                UnManagedMethods.ChangeWindowMessageFilter(hwnd, TaskBarList3.WM_TaskbarButtonCreated,
                                                           UnManagedMethods.ChangeWindowMessageFilterExAction.Allow);
            }
            return TaskBarList3.WM_TaskbarButtonCreated;
        }

        /// <summary>
        /// Returns uint.MaxValue before registration has happened.
        /// </summary>
        public static uint GetCreateTaskBarListCtrlMsgId() {
            return TaskBarList3.WM_TaskbarButtonCreated;
        }

        #endregion Public Methods


        #region Class Methods

        private ITaskbarList3 GetTaskbar3Interface() {
            // The outer check skips the lock once the object exists; the inner check stops two
            // threads that both passed it from creating two objects.
            if (TaskBarList3.WM_TaskbarButtonCreated != uint.MaxValue && TaskBarList3._instance == null) {
                lock (TaskBarList3._lock) {
                    if (TaskBarList3._instance == null) {
                        // Create an instance of TaskbarList API
                        TaskBarList3._instance = (ITaskbarList3)new TaskBarList();

                        // Initialize the TaskbarList API object
                        TaskBarList3._instance.HrInit();
                    }
                }
            }
            return TaskBarList3._instance;
        }

        #endregion Class Methods


        #region Class Constructors

        /// <summary>
        /// If registration has not happened yet nothing is created here, and each later progress
        /// call tries again.
        /// </summary>
        public TaskBarList3() {
            this.GetTaskbar3Interface();
        }

        #endregion Class Constructors

        #region Public Methods

        public void StartNormalProgressIndicator(IntPtr hwnd) {
            SetProgressState(hwnd, TBPFLAG.TBPF_NORMAL);
        }

        public void StartContinuousProgressIndicator(IntPtr hwnd) {
            SetProgressState(hwnd, TBPFLAG.TBPF_INDETERMINATE);
        }

        public void SetErrorOnProgressIndicator(IntPtr hwnd) {
            SetProgressState(hwnd, TBPFLAG.TBPF_ERROR);
        }

        public void PauseProgressIndicator(IntPtr hwnd) {
            SetProgressState(hwnd, TBPFLAG.TBPF_PAUSED);
        }

        public void StopProgressIndicator(IntPtr hwnd) {
            SetProgressState(hwnd, TBPFLAG.TBPF_NOPROGRESS);
        }

        private void SetProgressState(IntPtr hwnd, TBPFLAG tbpFlags) {
            ITaskbarList3 tbl = GetTaskbar3Interface();
            if (tbl != null) {
                tbl.SetProgressState(hwnd, tbpFlags);
            }
        }

        /// <summary>
        /// The pair is passed through unchanged, so 25 of 100 shows a quarter-filled bar; nothing
        /// happens while no taskbar object exists.
        /// </summary>
        public void SetProgressValue(IntPtr hwnd, ulong ullCompleted, ulong ullTotal) {
            ITaskbarList3 tbl = GetTaskbar3Interface();
            if (tbl != null) {
                tbl.SetProgressValue(hwnd, ullCompleted, ullTotal);
            }
        }

        #endregion Public Methods
    }
}
