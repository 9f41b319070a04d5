public interface FSingleTouchableInterface
{
    // Methods
    bool HandleSingleTouchBegan(FTouch touch);

    void HandleSingleTouchMoved(FTouch touch);

    void HandleSingleTouchEnded(FTouch touch);

    void HandleSingleTouchCanceled(FTouch touch);

    // Properties
    int touchPriority { get; }
}
