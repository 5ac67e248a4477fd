internal sealed partial class FeatureSampler
{
    /// <summary>The session whose terrain and objects are sampled.</summary>
    [Borrowed]
    private IDocumentSession view;

    /// <summary>
    /// The query runs the ray listener over the session, so Intersect sets the ray in the holder
    /// and takes the nearest value the listener reports.
    /// </summary>
    internal FeatureSampler([Borrowed] IDocumentSession view, IListeningValueHolder<Box> rayHolder)
    {
        this.view = view;
        this.rayHolder = rayHolder;
        query = view.Resolve(rayHolder).Any();
    }
}
