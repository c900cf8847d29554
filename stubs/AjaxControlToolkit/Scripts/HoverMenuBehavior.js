// Stand-in for the AJAX Control Toolkit's AjaxControlToolkit.HoverMenuBehavior: shows the popup
// next to the target while the mouse is over the target or the popup.
Type.registerNamespace('AjaxControlToolkit');

AjaxControlToolkit.HoverMenuBehavior = function(element) {
    AjaxControlToolkit.HoverMenuBehavior.initializeBase(this, [element]);
    this._PopupControlID = null;
    this._PopupPosition = AjaxControlToolkit.Common.Position.Right;
    this._OffsetX = 0;
    this._OffsetY = 0;
    this._PopDelay = 100;
    this._HoverCssClass = null;
    this._timer = null;
    this._popup = null;
    this._over = null;
    this._out = null;
};
AjaxControlToolkit.HoverMenuBehavior.prototype = {
    initialize: function() {
        AjaxControlToolkit.HoverMenuBehavior.callBaseMethod(this, 'initialize');
        this._popup = AjaxControlToolkit.Common.element(this._PopupControlID);
        if (!this._popup) return;
        AjaxControlToolkit.Common.hide(this._popup);
        this._over = Function.createDelegate(this, this._onOver);
        this._out = Function.createDelegate(this, this._onOut);
        var els = [this.get_element(), this._popup];
        for (var i = 0; i < els.length; i++) {
            $addHandler(els[i], 'mouseover', this._over);
            $addHandler(els[i], 'mouseout', this._out);
        }
    },
    dispose: function() {
        if (this._over) {
            var els = [this.get_element(), this._popup];
            for (var i = 0; i < els.length; i++) {
                $removeHandler(els[i], 'mouseover', this._over);
                $removeHandler(els[i], 'mouseout', this._out);
            }
            this._over = this._out = null;
        }
        if (this._timer) window.clearTimeout(this._timer);
        AjaxControlToolkit.HoverMenuBehavior.callBaseMethod(this, 'dispose');
    },
    _onOver: function() {
        if (this._timer) { window.clearTimeout(this._timer); this._timer = null; }
        if (this._popup.style.display === 'none') {
            AjaxControlToolkit.Common.showNextTo(this._popup, this.get_element(), this._PopupPosition, this._OffsetX, this._OffsetY);
            if (this._HoverCssClass) Sys.UI.DomElement.addCssClass(this.get_element(), this._HoverCssClass);
        }
    },
    _onOut: function() {
        if (this._timer) window.clearTimeout(this._timer);
        this._timer = window.setTimeout(Function.createDelegate(this, function() {
            this._timer = null;
            AjaxControlToolkit.Common.hide(this._popup);
            if (this._HoverCssClass) Sys.UI.DomElement.removeCssClass(this.get_element(), this._HoverCssClass);
        }), this._PopDelay);
    },

    get_PopupControlID: function() { return this._PopupControlID; },
    set_PopupControlID: function(v) { this._PopupControlID = v; },
    get_PopupPosition: function() { return this._PopupPosition; },
    set_PopupPosition: function(v) { this._PopupPosition = v; },
    get_OffsetX: function() { return this._OffsetX; },
    set_OffsetX: function(v) { this._OffsetX = v; },
    get_OffsetY: function() { return this._OffsetY; },
    set_OffsetY: function(v) { this._OffsetY = v; },
    get_PopDelay: function() { return this._PopDelay; },
    set_PopDelay: function(v) { this._PopDelay = v; },
    get_HoverCssClass: function() { return this._HoverCssClass; },
    set_HoverCssClass: function(v) { this._HoverCssClass = v; }
};
AjaxControlToolkit.HoverMenuBehavior.registerClass('AjaxControlToolkit.HoverMenuBehavior', AjaxControlToolkit.BehaviorBase);

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
