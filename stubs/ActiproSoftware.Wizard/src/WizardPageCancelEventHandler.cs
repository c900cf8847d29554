// Stand-in for ActiproSoftware.Wizard.WizardPageCancelEventHandler (Actipro wizard control library).
namespace ActiproSoftware.Wizard
{
    /// <summary>Handles a Back or Next button click that may be cancelled.</summary>
    public delegate void WizardPageCancelEventHandler(object sender, WizardPageCancelEventArgs e);
}
