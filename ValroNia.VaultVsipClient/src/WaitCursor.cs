using System;
using System.Windows.Forms;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace ValroNia.VaultVsipClient
{
    /// <summary>
    /// IDisposable implementation to set wait cursor and restore to standard cursor
    /// </summary>
    class WaitCursor : IDisposable
    {
        /// <summary>
        /// Captured at construction so Dispose can put back whatever cursor was showing.
        /// </summary>
        private Cursor _oldCursor;

        public WaitCursor()
        {
            _oldCursor = Cursor.Current;

            // Failure to set the wait cursor is logged, not thrown, so the caller's work still
            // runs.
            try
            {
                IVsUIShell shell = (IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell));
                // Can return null (ie. if called from a secondary app domain)
                if (shell != null)
                {
                    shell.SetWaitCursor();
                }
            }
            catch (Exception e)
            {
                Logger.Log.WriteLine_Urgent(e, "Unable to set wait cursor.");
            }
        }

        /// <summary>
        /// Only an explicit dispose touches the cursor. With false, nothing happens.
        /// </summary>
        protected void Dispose(bool explicitDispose)
        {
            lock (this)
            {
                if (explicitDispose)
                {
                    // Restore cursor
                    if (_oldCursor != null)
                    {
                        // if set to old cursor, this cursor was the wait cursor and need to revert back
                        Cursor.Current = _oldCursor;
                        // Cleared so a second Dispose sets the default cursor instead of
                        // reapplying the saved one.
                        _oldCursor = null;
                    }
                    else
                    {
                        // Don't know what the default cursor should be. in this case, set to default windows cursor.
                        Cursor.Current = Cursors.Default;
                    }
                }
            }
        }

        #region IDisposable Members
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        #endregion
    }
}
