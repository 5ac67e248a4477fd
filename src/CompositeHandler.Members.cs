/// <summary>The widget-side names of the handler's input-source and render-end calls.</summary>
internal sealed partial class CompositeHandler
{
    public void __neea83af843232727497c7534(IDispatchVisitor newVisitor) => Connect(newVisitor);

    public void __n5faafe70f8c43d0d5bb5dee1() => End();
}
