// Stand-in for the AJAX Control Toolkit's client base class (AjaxControlToolkit.BehaviorBase)
// and the positioning helpers its popups share. Needs the Microsoft AJAX library (ScriptManager).
Type.registerNamespace('AjaxControlToolkit');

AjaxControlToolkit.BehaviorBase = function(element) {
    AjaxControlToolkit.BehaviorBase.initializeBase(this, [element]);
    this._ClientStateFieldID = null;
};
AjaxControlToolkit.BehaviorBase.prototype = {
    get_ClientStateFieldID: function() { return this._ClientStateFieldID; },
    set_ClientStateFieldID: function(value) { this._ClientStateFieldID = value; },

    // The state kept in the extender's hidden field; it goes back to the server on post back.
    get_ClientState: function() {
        var field = AjaxControlToolkit.Common.element(this._ClientStateFieldID);
        return field ? field.value : null;
    },
    set_ClientState: function(value) {
        var field = AjaxControlToolkit.Common.element(this._ClientStateFieldID);
        if (field) field.value = value;
    }
};
AjaxControlToolkit.BehaviorBase.registerClass('AjaxControlToolkit.BehaviorBase', Sys.UI.Behavior);

AjaxControlToolkit.Common = {
    // Position values shared by HoverMenuPopupPosition and PopupControlPopupPosition.
    Position: { Center: 0, Top: 1, Left: 2, Bottom: 3, Right: 4 },

    // Shows the popup next to the target. The popup stays where it is in the page (so controls
    // inside it still post back with the form) and is placed absolutely.
    showNextTo: function(popup, target, position, offsetX, offsetY) {
        popup.style.position = 'absolute';
        popup.style.display = '';
        popup.style.visibility = 'hidden';
        var t = Sys.UI.DomElement.getBounds(target);
        var p = Sys.UI.DomElement.getBounds(popup);
        var parent = popup.offsetParent;
        var origin = (parent && parent !== document.body && parent !== document.documentElement)
            ? Sys.UI.DomElement.getBounds(parent) : { x: 0, y: 0 };
        var P = AjaxControlToolkit.Common.Position;
        var x = t.x, y = t.y;
        switch (position) {
            case P.Top: y = t.y - p.height; break;
            case P.Left: x = t.x - p.width; break;
            case P.Right: x = t.x + t.width; break;
            case P.Center: x = t.x + (t.width - p.width) / 2; y = t.y + (t.height - p.height) / 2; break;
            default: y = t.y + t.height; break;
        }
        popup.style.left = (x - origin.x + (offsetX || 0)) + 'px';
        popup.style.top = (y - origin.y + (offsetY || 0)) + 'px';
        if (!popup.style.zIndex) popup.style.zIndex = 1000;
        popup.style.visibility = 'visible';
    },

    // The element with the ID; null when the ID is not set or names nothing.
    element: function(id) {
        return id ? $get(id) : null;
    },

    hide: function(popup) {
        if (popup) popup.style.display = 'none';
    },

    // Calls a web method (of a .asmx service, or a page method of the page) with the context key
    // and hands the answer to onDone; a failure is shown as the answer.
    invoke: function(servicePath, method, contextKey, onDone) {
        Sys.Net.WebServiceProxy.invoke(servicePath, method, false, { contextKey: contextKey },
            function(result) { onDone(result); },
            function(error) { onDone(error && error.get_message ? error.get_message() : 'The request failed.'); });
    }
};

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
