/*
 * Provides a second Visual Studio options page built the same way: an OptionsControl is created on
 * the first request for the page window, cached in one field, and told to save when the user
 * applies. Each activate, deactivate, close and apply callback writes a trace line under the "VSIP
 * IDE" category before handing off to the base DialogPage behaviour.
 */
namespace ValroNia.VaultVsipClient
{
    using System.Diagnostics.CodeAnalysis;
    

    using Microsoft.VisualStudio.Shell;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Drawing;
    using System.ComponentModel;

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "It just is", Scope = "member", Target = "ValroNia.VaultVsipClient.ConnectCommand.#ToggleServerIntegrationEnabled()")]

    [Guid("55601954-4081-4f5c-9F5E-9D38FD8BCD9A")]
    public class OptionsDialogue : DialogPage
    {
        #region Private data
        private OptionsControl page;
        #endregion Private data

        #region Public methods
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected override IWin32Window Window
        {
            get
            {
                // The control exists only after the shell has asked for the page window.
                if (page == null)
                {
                    page = new OptionsControl();
                    page.Location = new Point(0, 0);
                }

                return page;
            }
        }

        protected override void OnActivate(CancelEventArgs e)
        {
            Logger.Log.WriteLine("VSIP IDE", "In OnActivate");
            base.OnActivate(e);
        }

        protected override void OnClosed(System.EventArgs e)
        {
            Logger.Log.WriteLine("VSIP IDE", "In OnClosed");
            base.OnClosed(e);
        }

        protected override void OnDeactivate(CancelEventArgs e)
        {
            Logger.Log.WriteLine("VSIP IDE", "In OnDeactivate");
            base.OnDeactivate(e);
        }

        protected override void OnApply(DialogPage.PageApplyEventArgs e)
        {
            Logger.Log.WriteLine("VSIP IDE", "In OnApply");
            // The base apply runs first, then the control saves its own settings.
            base.OnApply(e);
            // Null if the page was never shown, in which case there is nothing to save.
            if (page != null)
            {
                // Put things away so when the user restarts the page, it shows correct values
                page.Save();
            }
        }
        #endregion Public methods
    }
}
