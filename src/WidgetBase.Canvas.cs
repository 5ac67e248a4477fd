internal abstract partial class WidgetBase
{
    /// <summary>The display of the surface the widget began rendering on (Display); null before Begin.</summary>
    protected IElementNode Canvas => Display;
}
