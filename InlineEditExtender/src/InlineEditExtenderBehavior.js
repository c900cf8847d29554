// Client behavior of InlineEditExtender.InlineEditExtenderExtender: edits a value in place. The
// label shows the value; a click on it hides the label and shows the target (any input: text box,
// drop-down list, or a check box list), with the OK and Cancel controls. OK (or Enter, or a change
// of a drop-down list when there is no OK control) writes the new value to the label and to the
// hidden field and calls OnClientTargetValueChanged when it changed; Cancel (or Escape) restores
// the value the editing started with.
Type.registerNamespace('InlineEditExtender');

InlineEditExtender.InlineEditExtenderBehavior = function(element) {
    InlineEditExtender.InlineEditExtenderBehavior.initializeBase(this, [element]);
    this._LabelControlID = null;
    this._LabelHoverCssClass = null;
    this._LabelNormalCssClass = null;
    this._TargetCssClass = null;
    this._CheckBoxListControlIDValue = null;
    this._HiddenControlIDValue = null;
    this._OKControlIDValue = null;
    this._CancelControlIDValue = null;
    this._OnClientTargetValueChanged = null;
    this._label = null;
    this._editors = [];
    this._handlers = [];
    this._startValue = null;
    this._editing = false;
};
InlineEditExtender.InlineEditExtenderBehavior.prototype = {
    initialize: function() {
        InlineEditExtender.InlineEditExtenderBehavior.callBaseMethod(this, 'initialize');
        var C = AjaxControlToolkit.Common, target = this.get_element();
        this._label = C.element(this._LabelControlID);
        var list = C.element(this._CheckBoxListControlIDValue);
        this._editors = [target];
        if (list && list !== target) this._editors.push(list);
        var ok = C.element(this._OKControlIDValue), cancel = C.element(this._CancelControlIDValue);
        if (ok) this._editors.push(ok);
        if (cancel) this._editors.push(cancel);
        this._showEditors(false);
        if (!this._label) return;
        this._setLabelClass(false);
        this._on(this._label, 'mouseover', function() { this._setLabelClass(true); });
        this._on(this._label, 'mouseout', function() { this._setLabelClass(false); });
        this._on(this._label, 'click', this.beginEdit);
        if (ok) this._on(ok, 'click', function(e) { e.preventDefault(); this.endEdit(true); });
        if (cancel) this._on(cancel, 'click', function(e) { e.preventDefault(); this.endEdit(false); });
        this._on(target, 'keydown', function(e) {
            if (e.keyCode === 13 && target.tagName.toLowerCase() !== 'textarea') { e.preventDefault(); this.endEdit(true); }
            else if (e.keyCode === 27) { e.preventDefault(); this.endEdit(false); }
        });
        if (!ok && target.tagName.toLowerCase() === 'select')
            this._on(target, 'change', function() { this.endEdit(true); });
    },
    dispose: function() {
        for (var i = 0; i < this._handlers.length; i++)
            $removeHandler(this._handlers[i][0], this._handlers[i][1], this._handlers[i][2]);
        this._handlers = [];
        InlineEditExtender.InlineEditExtenderBehavior.callBaseMethod(this, 'dispose');
    },

    // Hides the label and shows the editing controls.
    beginEdit: function() {
        if (this._editing) return;
        this._editing = true;
        this._startValue = this.get_value();
        if (this._label) this._label.style.display = 'none';
        this._showEditors(true);
        var target = this.get_element();
        if (this._TargetCssClass) Sys.UI.DomElement.addCssClass(target, this._TargetCssClass);
        if (target.focus) try { target.focus(); } catch (e) { }
    },
    // Ends editing: keeps the new value (bAccept) or restores the one editing started with.
    endEdit: function(bAccept) {
        if (!this._editing) return;
        this._editing = false;
        if (bAccept) {
            var value = this.get_value();
            this._write(value);
            if (value.value !== this._startValue.value) this._raiseValueChanged(value);
        } else {
            this._restore(this._startValue);
        }
        this._showEditors(false);
        if (this._TargetCssClass) Sys.UI.DomElement.removeCssClass(this.get_element(), this._TargetCssClass);
        if (this._label) this._label.style.display = '';
    },

    // The edited value: { value, text }. A check box list gives the values and the texts of its
    // checked boxes joined by commas; a drop-down list its selected option; an input its value.
    get_value: function() {
        var list = AjaxControlToolkit.Common.element(this._CheckBoxListControlIDValue);
        if (list) {
            var values = [], texts = [], boxes = this._checkBoxes(list);
            for (var i = 0; i < boxes.length; i++) {
                if (!boxes[i].checked) continue;
                values.push(boxes[i].value && boxes[i].value !== 'on' ? boxes[i].value : this._boxText(boxes[i]));
                texts.push(this._boxText(boxes[i]));
            }
            return { value: values.join(','), text: texts.join(', ') };
        }
        var target = this.get_element();
        if (target.tagName.toLowerCase() === 'select') {
            var opt = target.selectedIndex >= 0 ? target.options[target.selectedIndex] : null;
            return { value: opt ? opt.value : '', text: opt ? opt.text : '' };
        }
        var v = target.value !== undefined ? target.value : (target.innerText || target.textContent || '');
        return { value: v, text: v };
    },

    _write: function(value) {
        if (this._label) {
            if (this._label.innerText !== undefined) this._label.innerText = value.text;
            else this._label.textContent = value.text;
        }
        var hidden = AjaxControlToolkit.Common.element(this._HiddenControlIDValue);
        if (hidden) hidden.value = value.value;
    },
    _restore: function(value) {
        var list = AjaxControlToolkit.Common.element(this._CheckBoxListControlIDValue);
        var target = this.get_element();
        if (list) {
            var chosen = ',' + value.value + ',', boxes = this._checkBoxes(list);
            for (var i = 0; i < boxes.length; i++) {
                var v = boxes[i].value && boxes[i].value !== 'on' ? boxes[i].value : this._boxText(boxes[i]);
                boxes[i].checked = chosen.indexOf(',' + v + ',') >= 0;
            }
        } else if (target.tagName.toLowerCase() === 'select') {
            for (var j = 0; j < target.options.length; j++)
                if (target.options[j].value === value.value) { target.selectedIndex = j; break; }
        } else if (target.value !== undefined) {
            target.value = value.value;
        }
    },
    _raiseValueChanged: function(value) {
        var handler = this._OnClientTargetValueChanged;
        if (!handler) return;
        var fn = typeof (window[handler]) === 'function' ? window[handler] : new Function('sender', 'args', handler);
        fn.call(this, this, value);
    },
    _checkBoxes: function(list) {
        var inputs = list.getElementsByTagName('input'), boxes = [];
        for (var i = 0; i < inputs.length; i++)
            if (inputs[i].type === 'checkbox') boxes.push(inputs[i]);
        return boxes;
    },
    _boxText: function(box) {
        var labels = box.parentNode.getElementsByTagName('label');
        for (var i = 0; i < labels.length; i++)
            if (labels[i].htmlFor === box.id) return labels[i].innerText || labels[i].textContent || '';
        return box.value;
    },
    _showEditors: function(bShow) {
        for (var i = 0; i < this._editors.length; i++)
            this._editors[i].style.display = bShow ? '' : 'none';
    },
    _setLabelClass: function(bHover) {
        if (!this._label) return;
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
    get_HiddenControlIDValue: function() { return this._HiddenControlIDValue; },
    set_HiddenControlIDValue: function(v) { this._HiddenControlIDValue = v; },
    get_OKControlIDValue: function() { return this._OKControlIDValue; },
    set_OKControlIDValue: function(v) { this._OKControlIDValue = v; },
    get_CancelControlIDValue: function() { return this._CancelControlIDValue; },
    set_CancelControlIDValue: function(v) { this._CancelControlIDValue = v; },
    get_OnClientTargetValueChanged: function() { return this._OnClientTargetValueChanged; },
    set_OnClientTargetValueChanged: function(v) { this._OnClientTargetValueChanged = v; }
};
InlineEditExtender.InlineEditExtenderBehavior.registerClass('InlineEditExtender.InlineEditExtenderBehavior', AjaxControlToolkit.BehaviorBase);

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
