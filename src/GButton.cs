using System;
using UnityEngine;

/// <summary>
/// A sprite button. A touch that begins inside it while it is shown on the stage plays its sound,
/// raises SignalPress and is claimed; the touch's end raises SignalRelease inside, else
/// SignalReleaseOutside.
/// </summary>
public class GButton : FSprite, FSingleTouchableInterface {
    public event Action<GButton> SignalPress;
    public event Action<GButton> SignalRelease;
    public event Action<GButton> SignalReleaseOutside;

    string _soundName;

    public GButton(string elementName, string soundName) : base(elementName) {
        _soundName = soundName;
        Futile.touchManager.AddSingleTouchTarget(this);
    }

    public int touchPriority { get { return 0; } }

    public bool HandleSingleTouchBegan(FTouch touch) {
        // Shown means this and every container up to the stage is visible.
        FNode node = this;
        while (node != null && node.isVisible && node != Futile.stage) {
            node = node.container;
        }
        if (node == null || node != Futile.stage || !this.GlobalRect().Contains(touch.position)) {
            return false;
        }
        FSoundManager.PlaySound(_soundName);
        if (SignalPress != null) { SignalPress(this); }
        return true;
    }

    public void HandleSingleTouchMoved(FTouch touch) {
    }

    public void HandleSingleTouchEnded(FTouch touch) {
        Action<GButton> signal = this.GlobalRect().Contains(touch.position) ? SignalRelease : SignalReleaseOutside;
        if (signal != null) { signal(this); }
    }

    public void HandleSingleTouchCanceled(FTouch touch) {
        if (SignalReleaseOutside != null) { SignalReleaseOutside(this); }
    }
}
