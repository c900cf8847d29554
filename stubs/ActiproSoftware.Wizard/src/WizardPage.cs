// Stand-in for ActiproSoftware.Wizard.WizardPage (Actipro wizard control library).
using System.ComponentModel;
using System.Windows.Forms;

namespace ActiproSoftware.Wizard
{
    /// <summary>
    /// One page of a Wizard. Interior pages sit below the wizard's header, which shows the page's
    /// caption and description; exterior pages fill the wizard above the buttons.
    /// </summary>
    public class WizardPage : Panel
    {
        private string _strPageCaption = "";
        private string _strPageDescription = "";
        private string _strPageTitleBarText = "";
        private bool _bIsInteriorPage = true;
        private WizardButtonEnabledDefault _backEnabled = WizardButtonEnabledDefault.Default;
        private WizardButtonEnabledDefault _nextEnabled = WizardButtonEnabledDefault.Default;
        private WizardButtonEnabledDefault _finishEnabled = WizardButtonEnabledDefault.Default;
        private WizardButtonEnabledDefault _cancelEnabled = WizardButtonEnabledDefault.Default;
        private WizardButtonEnabledDefault _helpEnabled = WizardButtonEnabledDefault.Default;

        /// <summary>The wizard the page belongs to (null until added to its Pages).</summary>
        [Browsable(false)]
        public Wizard Wizard
        {
            get { return Parent as Wizard; }
        }

        /// <summary>The caption shown in bold in the wizard's header.</summary>
        [DefaultValue("")]
        public string PageCaption
        {
            get { return _strPageCaption; }
            set { _strPageCaption = value ?? ""; Refresh(false); }
        }

        /// <summary>The description shown under the caption in the wizard's header.</summary>
        [DefaultValue("")]
        public string PageDescription
        {
            get { return _strPageDescription; }
            set { _strPageDescription = value ?? ""; Refresh(false); }
        }

        /// <summary>
        /// The text for the form's title bar while the page is selected; applied only when the
        /// wizard's SetFormTitleBarText is on.
        /// </summary>
        [DefaultValue("")]
        public string PageTitleBarText
        {
            get { return _strPageTitleBarText; }
            set { _strPageTitleBarText = value ?? ""; Refresh(false); }
        }

        /// <summary>True for a page below the header; false for an exterior page filling the wizard.</summary>
        [DefaultValue(true)]
        public virtual bool IsInteriorPage
        {
            get { return _bIsInteriorPage; }
            set { _bIsInteriorPage = value; Refresh(true); }
        }

        /// <summary>Whether the Back button is enabled on this page.</summary>
        [DefaultValue(WizardButtonEnabledDefault.Default)]
        public WizardButtonEnabledDefault BackButtonEnabled
        {
            get { return _backEnabled; }
            set { _backEnabled = value; Refresh(false); }
        }

        /// <summary>Whether the Next button is enabled on this page.</summary>
        [DefaultValue(WizardButtonEnabledDefault.Default)]
        public WizardButtonEnabledDefault NextButtonEnabled
        {
            get { return _nextEnabled; }
            set { _nextEnabled = value; Refresh(false); }
        }

        /// <summary>Whether the Finish button is enabled on this page.</summary>
        [DefaultValue(WizardButtonEnabledDefault.Default)]
        public WizardButtonEnabledDefault FinishButtonEnabled
        {
            get { return _finishEnabled; }
            set { _finishEnabled = value; Refresh(false); }
        }

        /// <summary>Whether the Cancel button is enabled on this page.</summary>
        [DefaultValue(WizardButtonEnabledDefault.Default)]
        public WizardButtonEnabledDefault CancelButtonEnabled
        {
            get { return _cancelEnabled; }
            set { _cancelEnabled = value; Refresh(false); }
        }

        /// <summary>Whether the Help button is enabled on this page.</summary>
        [DefaultValue(WizardButtonEnabledDefault.Default)]
        public WizardButtonEnabledDefault HelpButtonEnabled
        {
            get { return _helpEnabled; }
            set { _helpEnabled = value; Refresh(false); }
        }

        /// <summary>True while this is the wizard's selected page.</summary>
        [Browsable(false)]
        public bool IsSelected
        {
            get { return Wizard != null && Wizard.SelectedPage == this; }
        }

        /// <summary>Lets the wizard redraw its header and buttons when the selected page changes a setting.</summary>
        private void Refresh(bool bLayout)
        {
            Wizard w = Wizard;
            if (w != null && w.SelectedPage == this)
                w.RefreshSelectedPage(bLayout);
        }
    }
}
