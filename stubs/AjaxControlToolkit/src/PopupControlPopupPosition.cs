// Stand-in for AjaxControlToolkit.PopupControlPopupPosition (AJAX Control Toolkit).
namespace AjaxControlToolkit
{
    /// <summary>Where a popup appears relative to its target.</summary>
    public enum PopupControlPopupPosition
    {
        Center = 0,
        Top = 1,
        Left = 2,
        Bottom = 3,
        Right = 4
    }
}
