/// <summary>
/// Chooses the queue for a shape: Cube shapes become a CompositeRasterizer, whose constructor calls
/// CreateQueue again for each part, and every other mode goes to CreateLeaf.
/// </summary>
internal abstract class RasterSourceBase<T> :  IRouteFactory<T> where T : class, IBoundedLayout
{
    /* abstract declarations */
    protected abstract IRouteQueue<T> CreateLeaf(IVectorShape shape);
    /* public methods */
    public IRouteQueue<T> CreateQueue(IVectorShape shape)
    {
        if (shape.Mode == Alignment.Cube) {
            return new CompositeRasterizer<T>(this, shape);
        }
        
        return CreateLeaf(shape);
    }

}
