/// <summary>
/// Each Update call is given an integer depth.
/// </summary>
public interface FRenderableLayerInterface
{
    // Methods
    void Update(int depth);
}
