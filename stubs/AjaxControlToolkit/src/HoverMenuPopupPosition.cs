// Stand-in for AjaxControlToolkit.HoverMenuPopupPosition (AJAX Control Toolkit).
namespace AjaxControlToolkit
{
    /// <summary>Where a hover menu appears relative to its target.</summary>
    public enum HoverMenuPopupPosition
    {
        Center = 0,
        Top = 1,
        Left = 2,
        Bottom = 3,
        Right = 4
    }
}
