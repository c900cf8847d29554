// Stand-in for ActiproSoftware.Wizard.WizardCancelButtonDefault (Actipro wizard control library).
namespace ActiproSoftware.Wizard
{
    /// <summary>
    /// Whether the Escape key of the form acts as the wizard's Cancel button.
    /// </summary>
    public enum WizardCancelButtonDefault
    {
        Disabled = 0,
        Enabled = 1
    }
}
