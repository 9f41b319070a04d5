// Stand-in for the GoKit tween library (plugin): linear float-property tweens stepped every frame by a "Go" object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Linear is the only ease here, and every tween moves linearly, unlike GoKit, which offers many
/// ease types.
/// </summary>
public enum EaseType { Linear }

public enum DuplicatePropertyRuleType { None, RemoveRunningProperty, DontAddCurrentProperty }

public class TweenConfig {
    internal readonly List<(string name, float end)> props = new List<(string, float)>();
    internal Action<AbstractTween> complete;

    public TweenConfig floatProp(string name, float endValue) {
        props.Add((name, endValue));
        return this;
    }

    public TweenConfig onComplete(Action<AbstractTween> action) {
        complete = action;
        return this;
    }
}

/// <summary>Moves the target's float fields or properties from their values when made to the end values.</summary>
public class AbstractTween {
    public readonly object target;
    public readonly float duration;
    internal readonly TweenConfig config;
    readonly float[] _from;
    float _elapsed;

    internal AbstractTween(object target, float duration, TweenConfig config) {
        this.target = target;
        this.duration = duration;
        this.config = config;
        _from = config.props.Select(p => Value(p.name, null)).ToArray();
    }

    float Value(string name, float? set) {
        Type type = target.GetType();
        var field = type.GetField(name);
        var prop = type.GetProperty(name);
        if (set != null) {
            if (field != null) { field.SetValue(target, set.Value); } else { prop.SetValue(target, set.Value); }
        }
        return (float)(field != null ? field.GetValue(target) : prop.GetValue(target));
    }

    internal bool Step(float dt) {
        _elapsed += dt;
        float k = duration > 0f && _elapsed < duration * 0.9999f ? _elapsed / duration : 1f;
        for (int i = 0; i < _from.Length; i++) { Value(config.props[i].name, _from[i] + (config.props[i].end - _from[i]) * k); }
        return k == 1f;
    }
}

public class Go : MonoBehaviour {
    public static EaseType defaultEaseType;
    public static DuplicatePropertyRuleType duplicatePropertyRule;
    static Go _runner;
    static readonly List<AbstractTween> _tweens = new List<AbstractTween>();

    public static AbstractTween to(object target, float duration, TweenConfig config) {
        if (_runner == null) {
            _tweens.Clear();
            _runner = new GameObject("Go").AddComponent<Go>();
        }
        var tween = new AbstractTween(target, duration, config);
        // A running tween on the same target and property is removed, or else the new one is dropped.
        foreach (var t in _tweens.Where(t => t.target == target
                && t.config.props.Any(p => config.props.Exists(q => q.name == p.name))).ToArray()) {
            if (duplicatePropertyRule == DuplicatePropertyRuleType.DontAddCurrentProperty) { return tween; }
            if (duplicatePropertyRule == DuplicatePropertyRuleType.RemoveRunningProperty) { _tweens.Remove(t); }
        }
        _tweens.Add(tween);
        return tween;
    }

    void Update() {
        foreach (var t in _tweens.ToArray()) {
            if (_tweens.Contains(t) && t.Step(Time.deltaTime)) {
                _tweens.Remove(t);
                if (t.config.complete != null) { t.config.complete(t); }
            }
        }
    }
}
