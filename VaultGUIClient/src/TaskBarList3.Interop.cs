// Stand-in for the Windows shell's taskbar COM interop (ITaskbarList3, the TaskbarList coclass
// and TBPFLAG from shobjidl.h), the half of TaskBarList3 that the tree does not have.
// TaskBarList3.cs names these types unqualified inside the class, so they are nested here.
// TaskBarList is managed: on Windows 7 or later it creates the shell's TaskbarList object and
// forwards to it; where there is no taskbar (other systems, Mono without COM) every call is a no-op,
// so `new TaskBarList()` never throws.
using System;
using System.Runtime.InteropServices;

namespace VaultGUIClient {
    public partial class TaskBarList3 {
        #region Shell Interop

        /// <summary>
        /// Progress states of a taskbar button (TBPFLAG in shobjidl.h).
        /// </summary>
        [Flags]
        internal enum TBPFLAG {
            TBPF_NOPROGRESS = 0,
            TBPF_INDETERMINATE = 0x1,
            TBPF_NORMAL = 0x2,
            TBPF_ERROR = 0x4,
            TBPF_PAUSED = 0x8
        }

        /// <summary>
        /// The shell's ITaskbarList3. The vtable is declared in order up to SetProgressState, the last
        /// slot used here; the later slots (tabs, thumbnail toolbar, overlay) are not called.
        /// </summary>
        [ComImport]
        [Guid("ea1afb91-9e28-4b86-90e9-9e9f8a5eefaf")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface ITaskbarList3 {
            // ITaskbarList
            void HrInit();
            void AddTab(IntPtr hwnd);
            void DeleteTab(IntPtr hwnd);
            void ActivateTab(IntPtr hwnd);
            void SetActiveAlt(IntPtr hwnd);

            // ITaskbarList2
            void MarkFullscreenWindow(IntPtr hwnd, [MarshalAs(UnmanagedType.Bool)] bool fFullscreen);

            // ITaskbarList3
            void SetProgressValue(IntPtr hwnd, ulong ullCompleted, ulong ullTotal);
            void SetProgressState(IntPtr hwnd, TBPFLAG tbpFlags);
        }

        /// <summary>
        /// The shell's TaskbarList object (CLSID_TaskbarList). Created through COM only on Windows 7
        /// or later; elsewhere, or if creation fails, every method does nothing.
        /// </summary>
        internal class TaskBarList : ITaskbarList3 {
            private static readonly Guid CLSID_TaskbarList = new Guid("56FDF344-FD6D-11d0-958A-006097C9A090");

            /// <summary>
            /// The shell object, or null where no taskbar exists.
            /// </summary>
            private readonly ITaskbarList3 _shell;

            public TaskBarList() {
                _shell = CreateShellTaskbarList();
            }

            /// <summary>
            /// True when calls reach the shell's taskbar.
            /// </summary>
            public bool IsAvailable {
                get { return _shell != null; }
            }

            private static ITaskbarList3 CreateShellTaskbarList() {
                OperatingSystem os = Environment.OSVersion;
                if (os.Platform != PlatformID.Win32NT || os.Version < new Version(6, 1)) {
                    return null;
                }
                try {
                    Type t = Type.GetTypeFromCLSID(CLSID_TaskbarList, false);
                    return (t == null) ? null : Activator.CreateInstance(t) as ITaskbarList3;
                } catch (Exception) {
                    // No shell (server core, service session): behave as if there were no taskbar.
                    return null;
                }
            }

            public void HrInit() {
                if (_shell != null) _shell.HrInit();
            }

            public void AddTab(IntPtr hwnd) {
                if (_shell != null) _shell.AddTab(hwnd);
            }

            public void DeleteTab(IntPtr hwnd) {
                if (_shell != null) _shell.DeleteTab(hwnd);
            }

            public void ActivateTab(IntPtr hwnd) {
                if (_shell != null) _shell.ActivateTab(hwnd);
            }

            public void SetActiveAlt(IntPtr hwnd) {
                if (_shell != null) _shell.SetActiveAlt(hwnd);
            }

            public void MarkFullscreenWindow(IntPtr hwnd, bool fFullscreen) {
                if (_shell != null) _shell.MarkFullscreenWindow(hwnd, fFullscreen);
            }

            public void SetProgressValue(IntPtr hwnd, ulong ullCompleted, ulong ullTotal) {
                if (_shell != null) _shell.SetProgressValue(hwnd, ullCompleted, ullTotal);
            }

            public void SetProgressState(IntPtr hwnd, TBPFLAG tbpFlags) {
                if (_shell != null) _shell.SetProgressState(hwnd, tbpFlags);
            }
        }

        #endregion Shell Interop
    }
}
