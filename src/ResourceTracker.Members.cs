internal sealed partial class ResourceTracker
{
    private ShapeHeightmap cache;
    private ArrayList<EndpointPair> entries;

    public ResourceTracker(ShapeHeightmap cache)
    {
        this.cache = cache;
        entries = new ArrayList<EndpointPair>();
    }
}
