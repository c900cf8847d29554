/*
 * Provides a Visual Studio options page whose content is an OptionsControl, built on the first
 * request for the page window and cached in one field. When the user applies the dialog, that
 * cached control saves its values, so the window getter and the apply handler act on the same
 * control.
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

    [Guid("62900D9B-A316-4e35-ACA3-6271C177F905")]
    public class IntegrationOptionsPage : DialogPage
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
                // The control is created only once, so later requests return the same instance
                // along with any values edited in it.
                if (page == null)
                {
                    page = new OptionsControl();
                    page.Location = new Point(0, 0);
                }

                return page;
            }
        }

        protected override void OnApply(DialogPage.PageApplyEventArgs e)
        {
            // Null if the window was never requested, in which case there is nothing to save.
            if (page != null)
            {
                // Put things away so when the user restarts the page, it shows correct values
                page.Save();
            }
        }
        #endregion Public methods
    }
}
