internal sealed partial class CompositeRasterizer<T> :  IRouteQueue<T> where T : class, IBoundedLayout
{
    /* member declarations */
    private readonly IRouteQueue<T>[] faces;
    /// <summary>
    /// Kept only to answer Owner.
    /// </summary>
    private readonly IRouteFactory<T> owner;
    /* getters and setters */
    public INumber Transform{get{foreach (IRouteQueue<T> face in faces) { if (face != null) return face.Route; }
        
        // Null only when every slot is empty; otherwise the first non-null face's Route is
        // returned.
        return null;}}
    public IRouteFactory<T> Owner{get{return owner;}}
    /// <summary>
    /// True when at least one present face reports IsOpen; AnyInnerBound below does the same with
    /// IsActive.
    /// </summary>
    public bool AnyOuterBound{get{foreach (IRouteQueue<T> face in faces) { if (face != null && face.IsOpen) return true; }
        
        return false;}}
    public bool AnyInnerBound{get{foreach (IRouteQueue<T> face in faces) { if (face != null && face.IsActive) return true; }
        
        return false;}}

    /* public methods */
    public Interval Next()
    {
        // Starts empty so only present faces contribute to the union; with no faces the result
        // stays Empty.
        Interval range = Interval.Empty;
        
        foreach (IRouteQueue<T> face in faces) {
            if (face != null) range = range.Union(face.Next());
        }
        
        return range;
    }

    public Interval NextFor(T buffer)
    {
        Interval range = Interval.Empty;
        
        foreach (IRouteQueue<T> face in faces) {
            if (face != null) {
                range = range.Union(face.NextFor(buffer));
            }
        }

        return range;
    }

    public bool TryRoute(T buffer, Rect2d bounds = default(Rect2d), double scale = 1d, 
                Visibility visibility = Visibility.Area, Orientation orientation = Orientation.None, IVectorFactory mapping = null)
    {
        // The orientation selects a face; an out-of-range value or an empty slot returns false
        // without drawing.
        int index = (int)orientation;
        
        if (index < 0 || index >= faces.Length) {
            return false;
        }
        
        IRouteQueue<T> queue;
        
        if ((queue = faces[index]) == null) {
            return false;
        }
        
        // The chosen face is called with Orientation.None, not the caller's orientation.
        return queue.TryRoute(buffer, bounds, scale, visibility, Orientation.None, 
                    mapping);
    }

    /* constructors */
    internal  CompositeRasterizer(IRouteFactory<T> owner, IVectorShape shape)
    {
        this.owner = owner;
        // Six slots, one per Orientation value 0 to 5; a slot stays null when WithMode yields no
        // part. If the owner is a RasterSourceBase, a Cube part becomes another
        // CompositeRasterizer.
        faces = new IRouteQueue<T>[6];
        for (int index = 0; index <= 5; index++) {
            IVectorShape part;
            
            if ((part = shape.WithMode((Orientation)index)) !=
                        null) {
                faces[index] = owner.CreateQueue(part);
            }
        }
    }

}
