/// <summary>The focus walk and the render-context release panels pass down to their children.</summary>
abstract partial class GuiComponent
{
    /// <summary>The component at the end of the focus chain: this one when topmost; panels descend into their focused child.</summary>
    public virtual GuiComponent Clone() => FindTopmost();

    /// <summary>Stops rendering: the render context and the fonts built for it are released.</summary>
    public virtual void Deactivate() => DetachRenderContext();

    /// <summary>Drops cached sizes and asks for a new layout and paint; components holding cached content drop it first.</summary>
    public virtual void Invalidate() => RaiseChanged(CaseKind.Layout);
}
