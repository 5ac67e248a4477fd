/// <summary>Draws itself into a render context.</summary>
internal interface IMarker
{
    void Mark(RenderContext context);
}
