// Stand-in for the AJAX Control Toolkit's embedded client scripts: registers each behavior script
// as a web resource so the ScriptManager can serve it.
using System.Web.UI;

[assembly: WebResource("AjaxControlToolkit.BehaviorBase.js", "text/javascript")]
[assembly: WebResource("AjaxControlToolkit.ModalPopupBehavior.js", "text/javascript")]
[assembly: WebResource("AjaxControlToolkit.HoverMenuBehavior.js", "text/javascript")]
[assembly: WebResource("AjaxControlToolkit.PopupControlBehavior.js", "text/javascript")]
[assembly: WebResource("AjaxControlToolkit.DynamicPopulateBehavior.js", "text/javascript")]
[assembly: WebResource("AjaxControlToolkit.DropDownBehavior.js", "text/javascript")]
[assembly: WebResource("AjaxControlToolkit.AnimationBehavior.js", "text/javascript")]
