// Client behavior of InlineEditExtender.InlineEditExtenderForModifyExtender: edits a long text
// (an item's details) in place. The label shows the text as the page rendered it; a click on the
// label or on the Modify control hides the label and shows the target text box with the comment
// box (CommentDiv) and the extra controls (ExtraTargets, comma-separated element IDs, e.g. the
// "details are HTML" check box, which is set to DetailsHTMLCheckboxValue). The OK control posts the
// form as it is; either Cancel control (or Escape) puts OriginalValue back and shows the label.
Type.registerNamespace('InlineEditExtender');

InlineEditExtender.InlineEditExtenderForModifyBehavior = function(element) {
    InlineEditExtender.InlineEditExtenderForModifyBehavior.initializeBase(this, [element]);
    this._CommentDiv = null;
    this._SetTextBoxValue = false;
    this._DetailsHTMLCheckboxValue = false;
    this._ExtraTargets = null;
    this._ModifyControlIdValue = null;
    this._CancelControlIdValue = null;
    this._OriginalValue = null;
    this._LabelControlID = null;
    this._LabelHoverCssClass = null;
    this._LabelNormalCssClass = null;
    this._TargetCssClass = null;
    this._CheckBoxListControlIDValue = null;
    this._OKControlIDValue = null;
    this._CancelControlIDValue = null;
    this._OnClientTargetValueChanged = null;
    this._label = null;
    this._handlers = [];
    this._editing = false;
};
InlineEditExtender.InlineEditExtenderForModifyBehavior.prototype = {
    initialize: function() {
        InlineEditExtender.InlineEditExtenderForModifyBehavior.callBaseMethod(this, 'initialize');
        var C = AjaxControlToolkit.Common, target = this.get_element();
        this._label = C.element(this._LabelControlID);
        this._showEditors(false);
        if (this._label) {
            this._setLabelClass(false);
            this._on(this._label, 'mouseover', function() { this._setLabelClass(true); });
            this._on(this._label, 'mouseout', function() { this._setLabelClass(false); });
            this._on(this._label, 'click', this.beginEdit);
        }
        var modify = C.element(this._ModifyControlIdValue);
        if (modify) this._on(modify, 'click', function(e) { e.preventDefault(); this.beginEdit(); });
        var cancels = [C.element(this._CancelControlIdValue), C.element(this._CancelControlIDValue)];
        for (var i = 0; i < cancels.length; i++)
            if (cancels[i] && (i === 0 || cancels[i] !== cancels[0]))
                this._on(cancels[i], 'click', function(e) { e.preventDefault(); this.cancelEdit(); });
        this._on(target, 'keydown', function(e) { if (e.keyCode === 27) { e.preventDefault(); this.cancelEdit(); } });
        this._on(target, 'change', function() {
            var handler = this._OnClientTargetValueChanged;
            if (!handler) return;
            var fn = typeof (window[handler]) === 'function' ? window[handler] : new Function('sender', 'args', handler);
            fn.call(this, this, target.value);
        });
    },
    dispose: function() {
        for (var i = 0; i < this._handlers.length; i++)
            $removeHandler(this._handlers[i][0], this._handlers[i][1], this._handlers[i][2]);
        this._handlers = [];
        InlineEditExtender.InlineEditExtenderForModifyBehavior.callBaseMethod(this, 'dispose');
    },

    // Shows the text box (filled with OriginalValue when SetTextBoxValue) and the controls that go
    // with it, in place of the label.
    beginEdit: function() {
        if (this._editing) return;
        this._editing = true;
        var target = this.get_element();
        if (this._SetTextBoxValue) target.value = this._OriginalValue || '';
        if (this._label) this._label.style.display = 'none';
        this._showEditors(true);
        var boxes = this._extraCheckBoxes();
        for (var i = 0; i < boxes.length; i++) boxes[i].checked = !!this._DetailsHTMLCheckboxValue;
        if (this._TargetCssClass) Sys.UI.DomElement.addCssClass(target, this._TargetCssClass);
        if (target.focus) try { target.focus(); } catch (e) { }
    },
    // Puts the original text back and shows the label again.
    cancelEdit: function() {
        var target = this.get_element();
        target.value = this._OriginalValue || '';
        if (this._TargetCssClass) Sys.UI.DomElement.removeCssClass(target, this._TargetCssClass);
        this._showEditors(false);
        if (this._label) this._label.style.display = '';
        this._editing = false;
    },

    // The target, the comment box, the check box list, the OK control and the extra targets.
    _editorElements: function() {
        var C = AjaxControlToolkit.Common, els = [this.get_element()];
        var ids = [this._CommentDiv, this._CheckBoxListControlIDValue, this._OKControlIDValue].concat((this._ExtraTargets || '').split(','));
        for (var i = 0; i < ids.length; i++) {
            var el = C.element(ids[i] ? ids[i].replace(/^\s+|\s+$/g, '') : null);
            if (el) els.push(el);
        }
        return els;
    },
    _extraCheckBoxes: function() {
        var C = AjaxControlToolkit.Common, ids = (this._ExtraTargets || '').split(','), boxes = [];
        for (var i = 0; i < ids.length; i++) {
            var el = C.element(ids[i].replace(/^\s+|\s+$/g, ''));
            if (!el) continue;
            var inputs = el.tagName.toLowerCase() === 'input' ? [el] : el.getElementsByTagName('input');
            for (var j = 0; j < inputs.length; j++)
                if (inputs[j].type === 'checkbox') boxes.push(inputs[j]);
        }
        return boxes;
    },
    _showEditors: function(bShow) {
        var els = this._editorElements();
        for (var i = 0; i < els.length; i++) els[i].style.display = bShow ? '' : 'none';
    },
    _setLabelClass: function(bHover) {
        if (this._LabelHoverCssClass) Sys.UI.DomElement.removeCssClass(this._label, this._LabelHoverCssClass);
        if (this._LabelNormalCssClass) Sys.UI.DomElement.removeCssClass(this._label, this._LabelNormalCssClass);
        var css = bHover ? this._LabelHoverCssClass : this._LabelNormalCssClass;
        if (css) Sys.UI.DomElement.addCssClass(this._label, css);
    },
    _on: function(el, name, fn) {
        var d = Function.createDelegate(this, fn);
        $addHandler(el, name, d);
        this._handlers.push([el, name, d]);
    },

    get_CommentDiv: function() { return this._CommentDiv; },
    set_CommentDiv: function(v) { this._CommentDiv = v; },
    get_SetTextBoxValue: function() { return this._SetTextBoxValue; },
    set_SetTextBoxValue: function(v) { this._SetTextBoxValue = v; },
    get_DetailsHTMLCheckboxValue: function() { return this._DetailsHTMLCheckboxValue; },
    set_DetailsHTMLCheckboxValue: function(v) { this._DetailsHTMLCheckboxValue = v; },
    get_ExtraTargets: function() { return this._ExtraTargets; },
    set_ExtraTargets: function(v) { this._ExtraTargets = v; },
    get_ModifyControlIdValue: function() { return this._ModifyControlIdValue; },
    set_ModifyControlIdValue: function(v) { this._ModifyControlIdValue = v; },
    get_CancelControlIdValue: function() { return this._CancelControlIdValue; },
    set_CancelControlIdValue: function(v) { this._CancelControlIdValue = v; },
    get_OriginalValue: function() { return this._OriginalValue; },
    set_OriginalValue: function(v) { this._OriginalValue = v; },
    get_LabelControlID: function() { return this._LabelControlID; },
    set_LabelControlID: function(v) { this._LabelControlID = v; },
    get_LabelHoverCssClass: function() { return this._LabelHoverCssClass; },
    set_LabelHoverCssClass: function(v) { this._LabelHoverCssClass = v; },
    get_LabelNormalCssClass: function() { return this._LabelNormalCssClass; },
    set_LabelNormalCssClass: function(v) { this._LabelNormalCssClass = v; },
    get_TargetCssClass: function() { return this._TargetCssClass; },
    set_TargetCssClass: function(v) { this._TargetCssClass = v; },
    get_CheckBoxListControlIDValue: function() { return this._CheckBoxListControlIDValue; },
    set_CheckBoxListControlIDValue: function(v) { this._CheckBoxListControlIDValue = v; },
    get_OKControlIDValue: function() { return this._OKControlIDValue; },
    set_OKControlIDValue: function(v) { this._OKControlIDValue = v; },
    get_CancelControlIDValue: function() { return this._CancelControlIDValue; },
    set_CancelControlIDValue: function(v) { this._CancelControlIDValue = v; },
    get_OnClientTargetValueChanged: function() { return this._OnClientTargetValueChanged; },
    set_OnClientTargetValueChanged: function(v) { this._OnClientTargetValueChanged = v; }
};
InlineEditExtender.InlineEditExtenderForModifyBehavior.registerClass('InlineEditExtender.InlineEditExtenderForModifyBehavior', AjaxControlToolkit.BehaviorBase);

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
