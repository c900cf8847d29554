// Stand-in for the AJAX Control Toolkit's AjaxControlToolkit.PopupControlBehavior: a popup shown
// next to the target on click (or by showPopup()), hidden by a click elsewhere (or hidePopup()),
// its content optionally fetched from a web method each time it opens.
Type.registerNamespace('AjaxControlToolkit');

AjaxControlToolkit.PopupControlBehavior = function(element) {
    AjaxControlToolkit.PopupControlBehavior.initializeBase(this, [element]);
    this._PopupControlID = null;
    this._Position = AjaxControlToolkit.Common.Position.Bottom;
    this._OffsetX = 0;
    this._OffsetY = 0;
    this._DynamicServicePath = null;
    this._DynamicServiceMethod = null;
    this._DynamicControlID = null;
    this._DynamicContextKey = null;
    this._popup = null;
    this._targetClick = null;
    this._docClick = null;
};
AjaxControlToolkit.PopupControlBehavior.prototype = {
    initialize: function() {
        AjaxControlToolkit.PopupControlBehavior.callBaseMethod(this, 'initialize');
        this._popup = AjaxControlToolkit.Common.element(this._PopupControlID);
        if (!this._popup) return;
        AjaxControlToolkit.Common.hide(this._popup);
        this._targetClick = Function.createDelegate(this, function(e) { e.stopPropagation(); this.showPopup(); });
        this._docClick = Function.createDelegate(this, function(e) {
            var t = e.target;
            while (t && t !== this._popup) t = t.parentNode;
            if (!t) this.hidePopup();
        });
        $addHandler(this.get_element(), 'click', this._targetClick);
        $addHandler(document, 'click', this._docClick);
    },
    dispose: function() {
        if (this._targetClick) {
            $removeHandler(this.get_element(), 'click', this._targetClick);
            $removeHandler(document, 'click', this._docClick);
            this._targetClick = this._docClick = null;
        }
        AjaxControlToolkit.PopupControlBehavior.callBaseMethod(this, 'dispose');
    },

    showPopup: function() {
        if (!this._popup) return;
        if (this._DynamicServiceMethod) {
            var dyn = AjaxControlToolkit.Common.element(this._DynamicControlID) || this._popup;
            var popup = this._popup, target = this.get_element(), me = this;
            AjaxControlToolkit.Common.invoke(this._DynamicServicePath, this._DynamicServiceMethod, this._DynamicContextKey,
                function(html) {
                    dyn.innerHTML = html;
                    if (popup.style.display !== 'none')
                        AjaxControlToolkit.Common.showNextTo(popup, target, me._Position, me._OffsetX, me._OffsetY);
                });
        }
        AjaxControlToolkit.Common.showNextTo(this._popup, this.get_element(), this._Position, this._OffsetX, this._OffsetY);
    },
    hidePopup: function() {
        AjaxControlToolkit.Common.hide(this._popup);
    },

    get_PopupControlID: function() { return this._PopupControlID; },
    set_PopupControlID: function(v) { this._PopupControlID = v; },
    get_Position: function() { return this._Position; },
    set_Position: function(v) { this._Position = v; },
    get_OffsetX: function() { return this._OffsetX; },
    set_OffsetX: function(v) { this._OffsetX = v; },
    get_OffsetY: function() { return this._OffsetY; },
    set_OffsetY: function(v) { this._OffsetY = v; },
    get_DynamicServicePath: function() { return this._DynamicServicePath; },
    set_DynamicServicePath: function(v) { this._DynamicServicePath = v; },
    get_DynamicServiceMethod: function() { return this._DynamicServiceMethod; },
    set_DynamicServiceMethod: function(v) { this._DynamicServiceMethod = v; },
    get_DynamicControlID: function() { return this._DynamicControlID; },
    set_DynamicControlID: function(v) { this._DynamicControlID = v; },
    get_DynamicContextKey: function() { return this._DynamicContextKey; },
    set_DynamicContextKey: function(v) { this._DynamicContextKey = v; }
};
AjaxControlToolkit.PopupControlBehavior.registerClass('AjaxControlToolkit.PopupControlBehavior', AjaxControlToolkit.BehaviorBase);

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
