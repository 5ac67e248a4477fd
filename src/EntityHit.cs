/// <summary>A hit on a scene component (an entity of a document session).</summary>
internal sealed class EntityHit : HitResult
{
    public readonly ComponentBase Component;
    public readonly IDocumentSession Session;

    public EntityHit(double distance, ComponentBase component, IDocumentSession session) : base(distance, ValueFlags.Entity, null)
    {
        Component = component;
        Session = session;
    }
}
