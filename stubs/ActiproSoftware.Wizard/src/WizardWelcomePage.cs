// Stand-in for ActiproSoftware.Wizard.WizardWelcomePage (Actipro wizard control library).
using System.ComponentModel;

namespace ActiproSoftware.Wizard
{
    /// <summary>
    /// The first page of a wizard: an exterior page, filling the wizard above the buttons with no header.
    /// </summary>
    public class WizardWelcomePage : WizardPage
    {
        public WizardWelcomePage()
        {
            IsInteriorPage = false;
        }

        /// <summary>Welcome pages are exterior by default.</summary>
        [DefaultValue(false)]
        public override bool IsInteriorPage
        {
            get { return base.IsInteriorPage; }
            set { base.IsInteriorPage = value; }
        }
    }
}
