/// <summary>The name an event-source builder opens its result with.</summary>
internal partial interface IPanel
{
    void __n68ceed516e8c7cf3d575f60c([Borrowed] EventSource source, OpenMode mode, string name = null) => Open(source, mode, name);

    /// <summary>Stops rendering, as IRenderEvents.End.</summary>
    void __n5faafe70f8c43d0d5bb5dee1() => End();
}
