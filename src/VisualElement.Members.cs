internal abstract partial class VisualElement
{
    bool INode.Animates => IsAnimated;

    bool INode.Interacts => IsInteractive;

    /// <summary>The render layer the element draws in (0 unless its style names one).</summary>
    protected virtual int RenderLayer => 0;
}
