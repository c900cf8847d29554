// Stand-in for the AJAX Control Toolkit's AjaxControlToolkit.ModalPopupBehavior: a modal dialog
// opened by a click on the target, closed by the OK or Cancel control.
Type.registerNamespace('AjaxControlToolkit');

AjaxControlToolkit.ModalPopupBehavior = function(element) {
    AjaxControlToolkit.ModalPopupBehavior.initializeBase(this, [element]);
    this._PopupControlID = null;
    this._CancelControlID = null;
    this._OkControlID = null;
    this._BackgroundCssClass = null;
    this._OnOkScript = null;
    this._OnCancelScript = null;
    this._background = null;
    this._handlers = [];
};
AjaxControlToolkit.ModalPopupBehavior.prototype = {
    initialize: function() {
        AjaxControlToolkit.ModalPopupBehavior.callBaseMethod(this, 'initialize');
        this._hook(this.get_element(), Function.createDelegate(this, function(e) { e.preventDefault(); this.show(); }));
        this._hook(AjaxControlToolkit.Common.element(this._OkControlID), Function.createDelegate(this, function(e) { e.preventDefault(); this._close(this._OnOkScript); }));
        this._hook(AjaxControlToolkit.Common.element(this._CancelControlID), Function.createDelegate(this, function(e) { e.preventDefault(); this._close(this._OnCancelScript); }));
        // Opened by the server (Show()) or left open before a post back.
        if (this.get_ClientState() === 'true') this.show(); else this.hide();
    },
    dispose: function() {
        for (var i = 0; i < this._handlers.length; i++) $removeHandler(this._handlers[i][0], 'click', this._handlers[i][1]);
        this._handlers = [];
        if (this._background && this._background.parentNode) this._background.parentNode.removeChild(this._background);
        AjaxControlToolkit.ModalPopupBehavior.callBaseMethod(this, 'dispose');
    },
    _hook: function(el, handler) {
        if (!el) return;
        $addHandler(el, 'click', handler);
        this._handlers.push([el, handler]);
    },
    _close: function(script) {
        this.hide();
        if (script) window.setTimeout(script, 0);
    },

    show: function() {
        var popup = AjaxControlToolkit.Common.element(this._PopupControlID);
        if (!popup) return;
        if (!this._background) {
            var bg = document.createElement('div');
            if (this._BackgroundCssClass) bg.className = this._BackgroundCssClass;
            else { bg.style.backgroundColor = '#000'; bg.style.opacity = '0.4'; }
            bg.style.position = 'fixed';
            bg.style.left = bg.style.top = '0px';
            bg.style.width = bg.style.height = '100%';
            bg.style.zIndex = 10000;
            popup.parentNode.insertBefore(bg, popup);
            this._background = bg;
        }
        this._background.style.display = '';
        popup.style.position = 'fixed';
        popup.style.zIndex = 10001;
        popup.style.display = '';
        popup.style.visibility = 'hidden';
        var b = Sys.UI.DomElement.getBounds(popup);
        var w = window.innerWidth || document.documentElement.clientWidth;
        var h = window.innerHeight || document.documentElement.clientHeight;
        popup.style.left = Math.max(0, (w - b.width) / 2) + 'px';
        popup.style.top = Math.max(0, (h - b.height) / 2) + 'px';
        popup.style.visibility = 'visible';
        this.set_ClientState('true');
    },
    hide: function() {
        AjaxControlToolkit.Common.hide(AjaxControlToolkit.Common.element(this._PopupControlID));
        if (this._background) this._background.style.display = 'none';
        this.set_ClientState('false');
    },

    get_PopupControlID: function() { return this._PopupControlID; },
    set_PopupControlID: function(v) { this._PopupControlID = v; },
    get_CancelControlID: function() { return this._CancelControlID; },
    set_CancelControlID: function(v) { this._CancelControlID = v; },
    get_OkControlID: function() { return this._OkControlID; },
    set_OkControlID: function(v) { this._OkControlID = v; },
    get_BackgroundCssClass: function() { return this._BackgroundCssClass; },
    set_BackgroundCssClass: function(v) { this._BackgroundCssClass = v; },
    get_OnOkScript: function() { return this._OnOkScript; },
    set_OnOkScript: function(v) { this._OnOkScript = v; },
    get_OnCancelScript: function() { return this._OnCancelScript; },
    set_OnCancelScript: function(v) { this._OnCancelScript = v; }
};
AjaxControlToolkit.ModalPopupBehavior.registerClass('AjaxControlToolkit.ModalPopupBehavior', AjaxControlToolkit.BehaviorBase);

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
