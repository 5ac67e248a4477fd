/// <summary>The focus walk and the render-context release panels pass down to their children.</summary>
abstract partial class GuiComponent
{
    /// <summary>The component at the end of the focus chain: this one when topmost; panels descend into their focused child.</summary>
    public virtual GuiComponent Clone() => FindTopmost();

    /// <summary>Stops rendering: the render context and the fonts built for it are released.</summary>
    public virtual void Deactivate() => DetachRenderContext();
}
