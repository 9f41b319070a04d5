// Stand-in for the Futile 2D framework (plugin): single-touch targets fed one touch (finger 0) in stage coordinates.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A touch that begins is offered to the targets in registration order until one claims it; that
/// target alone then gets its moves and its end.
/// </summary>
public class FTouchManager {
    readonly List<FSingleTouchableInterface> _targets = new List<FSingleTouchableInterface>();
    FSingleTouchableInterface _claimed;

    public void AddSingleTouchTarget(FSingleTouchableInterface target) {
        if (!_targets.Contains(target)) { _targets.Add(target); }
    }

    public void RemoveSingleTouchTarget(FSingleTouchableInterface target) {
        _targets.Remove(target);
        if (_claimed == target) { _claimed = null; }
    }

    public void HandleTouch(TouchPhase phase, Vector2 position) {
        FTouch touch = new FTouch { position = position, phase = phase, tapCount = 1, deltaTime = Time.deltaTime };
        if (phase == TouchPhase.Began) {
            _claimed = _targets.ToArray().FirstOrDefault(t => t.HandleSingleTouchBegan(touch));
            return;
        }
        FSingleTouchableInterface claimed = _claimed;
        if (claimed == null) { return; }
        if (phase == TouchPhase.Moved || phase == TouchPhase.Stationary) {
            claimed.HandleSingleTouchMoved(touch);
            return;
        }
        _claimed = null;
        if (phase == TouchPhase.Ended) {
            claimed.HandleSingleTouchEnded(touch);
        } else {
            claimed.HandleSingleTouchCanceled(touch);
        }
    }
}
