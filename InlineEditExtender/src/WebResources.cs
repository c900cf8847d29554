// The client behaviors of the extenders, embedded in this assembly as web resources so the
// ScriptManager can serve them.
using System.Web.UI;

[assembly: WebResource("InlineEditExtender.InlineEditExtenderBehavior.js", "text/javascript")]
[assembly: WebResource("InlineEditExtender.InlineEditExtenderForModifyBehavior.js", "text/javascript")]
