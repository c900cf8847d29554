// Stand-in for the AJAX Control Toolkit's AjaxControlToolkit.DynamicPopulateBehavior: fills the
// target with what a web method returns for the context key, when the trigger is clicked or
// populate() is called.
Type.registerNamespace('AjaxControlToolkit');

AjaxControlToolkit.DynamicPopulateBehavior = function(element) {
    AjaxControlToolkit.DynamicPopulateBehavior.initializeBase(this, [element]);
    this._ContextKey = null;
    this._PopulateTriggerControlID = null;
    this._ServicePath = null;
    this._ServiceMethod = null;
    this._UpdatingCssClass = null;
    this._ClearContentsDuringUpdate = false;
    this._trigger = null;
    this._click = null;
};
AjaxControlToolkit.DynamicPopulateBehavior.prototype = {
    initialize: function() {
        AjaxControlToolkit.DynamicPopulateBehavior.callBaseMethod(this, 'initialize');
        this._trigger = AjaxControlToolkit.Common.element(this._PopulateTriggerControlID);
        if (this._trigger) {
            this._click = Function.createDelegate(this, function(e) { this.populate(null); });
            $addHandler(this._trigger, 'click', this._click);
        }
    },
    dispose: function() {
        if (this._click) {
            $removeHandler(this._trigger, 'click', this._click);
            this._click = this._trigger = null;
        }
        AjaxControlToolkit.DynamicPopulateBehavior.callBaseMethod(this, 'dispose');
    },

    // Calls the web method with contextKey (the ContextKey property when null) and puts the answer
    // into the target.
    populate: function(contextKey) {
        if (!this._ServiceMethod) return;
        var el = this.get_element();
        if (this._ClearContentsDuringUpdate) el.innerHTML = '';
        if (this._UpdatingCssClass) Sys.UI.DomElement.addCssClass(el, this._UpdatingCssClass);
        var css = this._UpdatingCssClass;
        AjaxControlToolkit.Common.invoke(this._ServicePath, this._ServiceMethod,
            (contextKey === null || contextKey === undefined) ? this._ContextKey : contextKey,
            function(html) {
                el.innerHTML = html;
                if (css) Sys.UI.DomElement.removeCssClass(el, css);
            });
    },

    get_ContextKey: function() { return this._ContextKey; },
    set_ContextKey: function(v) { this._ContextKey = v; },
    get_PopulateTriggerControlID: function() { return this._PopulateTriggerControlID; },
    set_PopulateTriggerControlID: function(v) { this._PopulateTriggerControlID = v; },
    get_ServicePath: function() { return this._ServicePath; },
    set_ServicePath: function(v) { this._ServicePath = v; },
    get_ServiceMethod: function() { return this._ServiceMethod; },
    set_ServiceMethod: function(v) { this._ServiceMethod = v; },
    get_UpdatingCssClass: function() { return this._UpdatingCssClass; },
    set_UpdatingCssClass: function(v) { this._UpdatingCssClass = v; },
    get_ClearContentsDuringUpdate: function() { return this._ClearContentsDuringUpdate; },
    set_ClearContentsDuringUpdate: function(v) { this._ClearContentsDuringUpdate = v; }
};
AjaxControlToolkit.DynamicPopulateBehavior.registerClass('AjaxControlToolkit.DynamicPopulateBehavior', AjaxControlToolkit.BehaviorBase);

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
