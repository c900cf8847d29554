// Stand-in for the AJAX Control Toolkit's AjaxControlToolkit.DropDownBehavior: the target looks
// like a drop-down list (highlighted border and a drop arrow on hover) and opens the drop-down
// control below it when clicked.
Type.registerNamespace('AjaxControlToolkit');

AjaxControlToolkit.DropDownBehavior = function(element) {
    AjaxControlToolkit.DropDownBehavior.initializeBase(this, [element]);
    this._DropDownControlID = null;
    this._HighlightBorderColor = '#2353B2';
    this._HighlightBackColor = null;
    this._DropArrowBackColor = '#C6E1FF';
    this._DropArrowImageUrl = null;
    this._arrow = null;
    this._dropDown = null;
    this._saved = null;
    this._handlers = [];
};
AjaxControlToolkit.DropDownBehavior.prototype = {
    initialize: function() {
        AjaxControlToolkit.DropDownBehavior.callBaseMethod(this, 'initialize');
        var el = this.get_element();
        this._dropDown = AjaxControlToolkit.Common.element(this._DropDownControlID);
        AjaxControlToolkit.Common.hide(this._dropDown);

        var arrow = document.createElement('span');
        arrow.style.display = 'none';
        arrow.style.position = 'absolute';
        arrow.style.width = '16px';
        arrow.style.cursor = 'pointer';
        arrow.style.textAlign = 'center';
        if (this._DropArrowImageUrl) arrow.style.background = 'url(' + this._DropArrowImageUrl + ') no-repeat center';
        else arrow.innerHTML = '&#9660;';
        el.parentNode.insertBefore(arrow, el.nextSibling);
        this._arrow = arrow;

        this._hook(el, 'mouseover', this._highlight);
        this._hook(el, 'mouseout', this._unhighlight);
        this._hook(arrow, 'mouseover', this._highlight);
        this._hook(arrow, 'mouseout', this._unhighlight);
        this._hook(el, 'click', this._toggle);
        this._hook(arrow, 'click', this._toggle);
        this._hook(document, 'click', this._close);
    },
    dispose: function() {
        for (var i = 0; i < this._handlers.length; i++)
            $removeHandler(this._handlers[i][0], this._handlers[i][1], this._handlers[i][2]);
        this._handlers = [];
        if (this._arrow && this._arrow.parentNode) this._arrow.parentNode.removeChild(this._arrow);
        AjaxControlToolkit.DropDownBehavior.callBaseMethod(this, 'dispose');
    },
    _hook: function(el, name, fn) {
        var d = Function.createDelegate(this, fn);
        $addHandler(el, name, d);
        this._handlers.push([el, name, d]);
    },
    _highlight: function() {
        var el = this.get_element();
        if (!this._saved) this._saved = { border: el.style.borderColor, back: el.style.backgroundColor };
        if (this._HighlightBorderColor) el.style.borderColor = this._HighlightBorderColor;
        if (this._HighlightBackColor) el.style.backgroundColor = this._HighlightBackColor;
        var b = Sys.UI.DomElement.getBounds(el);
        var origin = this._arrow.offsetParent && this._arrow.offsetParent !== document.body
            ? Sys.UI.DomElement.getBounds(this._arrow.offsetParent) : { x: 0, y: 0 };
        this._arrow.style.backgroundColor = this._DropArrowBackColor || '';
        this._arrow.style.height = b.height + 'px';
        this._arrow.style.lineHeight = b.height + 'px';
        this._arrow.style.left = (b.x + b.width - 16 - origin.x) + 'px';
        this._arrow.style.top = (b.y - origin.y) + 'px';
        this._arrow.style.display = '';
    },
    _unhighlight: function() {
        var el = this.get_element();
        if (this._saved) {
            el.style.borderColor = this._saved.border;
            el.style.backgroundColor = this._saved.back;
            this._saved = null;
        }
        this._arrow.style.display = 'none';
    },
    _toggle: function(e) {
        e.stopPropagation();
        if (!this._dropDown) return;
        if (this._dropDown.style.display === 'none')
            AjaxControlToolkit.Common.showNextTo(this._dropDown, this.get_element(), AjaxControlToolkit.Common.Position.Bottom, 0, 0);
        else
            AjaxControlToolkit.Common.hide(this._dropDown);
    },
    _close: function(e) {
        AjaxControlToolkit.Common.hide(this._dropDown);
    },

    get_DropDownControlID: function() { return this._DropDownControlID; },
    set_DropDownControlID: function(v) { this._DropDownControlID = v; },
    get_HighlightBorderColor: function() { return this._HighlightBorderColor; },
    set_HighlightBorderColor: function(v) { this._HighlightBorderColor = v; },
    get_HighlightBackColor: function() { return this._HighlightBackColor; },
    set_HighlightBackColor: function(v) { this._HighlightBackColor = v; },
    get_DropArrowBackColor: function() { return this._DropArrowBackColor; },
    set_DropArrowBackColor: function(v) { this._DropArrowBackColor = v; },
    get_DropArrowImageUrl: function() { return this._DropArrowImageUrl; },
    set_DropArrowImageUrl: function(v) { this._DropArrowImageUrl = v; }
};
AjaxControlToolkit.DropDownBehavior.registerClass('AjaxControlToolkit.DropDownBehavior', AjaxControlToolkit.BehaviorBase);

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
