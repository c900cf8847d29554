// Stand-in for the AJAX Control Toolkit's AjaxControlToolkit.AnimationBehavior: plays the
// animations the server describes (as JSON) when the target's events fire.
Type.registerNamespace('AjaxControlToolkit');

AjaxControlToolkit.AnimationBehavior = function(element) {
    AjaxControlToolkit.AnimationBehavior.initializeBase(this, [element]);
    this._animations = {};
    this._handlers = [];
};
AjaxControlToolkit.AnimationBehavior.prototype = {
    initialize: function() {
        AjaxControlToolkit.AnimationBehavior.callBaseMethod(this, 'initialize');
        var events = { OnClick: 'click', OnMouseOver: 'mouseover', OnMouseOut: 'mouseout', OnHoverOver: 'mouseover', OnHoverOut: 'mouseout' };
        for (var name in events) {
            if (this._animations[name]) this._hook(events[name], this._animations[name]);
        }
        if (this._animations.OnLoad) this.play(this._animations.OnLoad);
    },
    dispose: function() {
        for (var i = 0; i < this._handlers.length; i++)
            $removeHandler(this.get_element(), this._handlers[i][0], this._handlers[i][1]);
        this._handlers = [];
        AjaxControlToolkit.AnimationBehavior.callBaseMethod(this, 'dispose');
    },
    _hook: function(eventName, animation) {
        var d = Function.createDelegate(this, function() { this.play(animation); });
        $addHandler(this.get_element(), eventName, d);
        this._handlers.push([eventName, d]);
    },
    _set: function(name, json) {
        this._animations[name] = json ? Sys.Serialization.JavaScriptSerializer.deserialize(json) : null;
    },

    // Plays one animation on the target (the behavior's element unless AnimationTarget names
    // another), then calls done.
    play: function(a, target, done) {
        done = done || function() { };
        if (!a) { done(); return; }
        var attr = function(name, def) {
            for (var k in a) if (k.toLowerCase() === name.toLowerCase()) return a[k];
            return def;
        };
        var targetId = attr('AnimationTarget', null);
        var el = AjaxControlToolkit.Common.element(targetId) || target || this.get_element();
        var children = a.AnimationChildren || [];
        var me = this, i;
        switch (a.AnimationName.toLowerCase()) {
            case 'sequence':
                i = 0;
                var next = function() { if (i < children.length) me.play(children[i++], el, next); else done(); };
                next();
                return;
            case 'parallel':
                var left = children.length;
                if (!left) { done(); return; }
                for (i = 0; i < children.length; i++) me.play(children[i], el, function() { if (--left === 0) done(); });
                return;
            case 'condition':
                var ok = new Function('return (' + attr('ConditionScript', 'true') + ');').call(el);
                me.play(children[ok ? 0 : 1], el, done);
                return;
            case 'fadein':
            case 'fadeout':
            case 'fade':
                var fadeIn = a.AnimationName.toLowerCase() !== 'fadeout' && attr('Effect', 'FadeIn').toLowerCase() !== 'fadeout';
                var min = parseFloat(attr('MinimumOpacity', '0')), max = parseFloat(attr('MaximumOpacity', '1'));
                var from = fadeIn ? min : max, to = fadeIn ? max : min;
                var steps = Math.max(1, Math.round(parseFloat(attr('Duration', '1')) * parseFloat(attr('Fps', '25'))));
                var interval = 1000 * parseFloat(attr('Duration', '1')) / steps, n = 0;
                el.style.opacity = from;
                var tick = function() {
                    n++;
                    el.style.opacity = from + (to - from) * n / steps;
                    if (n < steps) window.setTimeout(tick, interval); else done();
                };
                window.setTimeout(tick, interval);
                return;
            case 'hideaction':
                el.style.display = String(attr('Visible', 'false')).toLowerCase() === 'true' ? '' : 'none';
                break;
            case 'styleaction':
                el.style[attr('Attribute', '')] = attr('Value', '');
                break;
            case 'enableaction':
                el.disabled = String(attr('Enabled', 'true')).toLowerCase() !== 'true';
                break;
            case 'scriptaction':
                new Function(attr('Script', '')).call(el);
                break;
        }
        done();
    },

    get_OnLoad: function() { return this._animations.OnLoad; },
    set_OnLoad: function(v) { this._set('OnLoad', v); },
    get_OnClick: function() { return this._animations.OnClick; },
    set_OnClick: function(v) { this._set('OnClick', v); },
    get_OnMouseOver: function() { return this._animations.OnMouseOver; },
    set_OnMouseOver: function(v) { this._set('OnMouseOver', v); },
    get_OnMouseOut: function() { return this._animations.OnMouseOut; },
    set_OnMouseOut: function(v) { this._set('OnMouseOut', v); },
    get_OnHoverOver: function() { return this._animations.OnHoverOver; },
    set_OnHoverOver: function(v) { this._set('OnHoverOver', v); },
    get_OnHoverOut: function() { return this._animations.OnHoverOut; },
    set_OnHoverOut: function(v) { this._set('OnHoverOut', v); }
};
AjaxControlToolkit.AnimationBehavior.registerClass('AjaxControlToolkit.AnimationBehavior', AjaxControlToolkit.BehaviorBase);

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
