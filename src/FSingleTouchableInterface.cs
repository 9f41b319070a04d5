/// <summary>
/// Contract for handling one touch through its phases; the began handler returns a bool, and
/// touchPriority is exposed as an int.
/// </summary>
public interface FSingleTouchableInterface
{
    bool HandleSingleTouchBegan(FTouch touch);

    void HandleSingleTouchMoved(FTouch touch);

    void HandleSingleTouchEnded(FTouch touch);

    void HandleSingleTouchCanceled(FTouch touch);

    int touchPriority { get; }
}
