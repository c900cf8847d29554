// Stand-in for ActiproSoftware.Wizard.WizardButtonEnabledDefault (Actipro wizard control library).
namespace ActiproSoftware.Wizard
{
    /// <summary>
    /// Whether a page enables one of the wizard's buttons: Default leaves it to the wizard's rule
    /// (Back when there is a page to go back to, Next before the last page, Finish on the last page,
    /// Cancel and Help always).
    /// </summary>
    public enum WizardButtonEnabledDefault
    {
        Default = 0,
        True = 1,
        False = 2
    }
}
