// Stand-in for ActiproSoftware.Wizard.WizardPageCancelEventArgs (Actipro wizard control library).
using System.ComponentModel;

namespace ActiproSoftware.Wizard
{
    /// <summary>
    /// Data of a Back or Next button click. Setting Cancel keeps the wizard from moving to
    /// another page (the handler may select a page itself through Wizard.SelectedPage).
    /// </summary>
    public class WizardPageCancelEventArgs : CancelEventArgs
    {
        private readonly WizardPage _page;

        public WizardPageCancelEventArgs(WizardPage page)
        {
            _page = page;
        }

        /// <summary>The page that was selected when the button was clicked.</summary>
        public WizardPage Page
        {
            get { return _page; }
        }
    }
}
