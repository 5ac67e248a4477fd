/// <summary>
/// Adds an orientation flag to a shape and uses it to sign distances. Inverted flips WindingSign
/// and every sign ResolveCrossing picks, and it is serialized as one boolean after the base data,
/// so Encode and Decode must keep that order.
/// </summary>
internal abstract class TopologyBase :  ShapeBase3
{
    /* member declarations */
    protected bool Inverted;
    /* getters and setters */
    public sealed override int WindingSign {get{
        if (!Inverted) {
            return 1;
        }
        
        return -1;}}

    /* public methods */
    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        base.Decode(version, stream);
        Inverted = stream.ReadBoolean();
        
        return this;
    }

    public override void Encode(int version, BinaryStream2 stream)
    {
        base.Encode(version, stream);
        stream.WriteBoolean(Inverted);
    }

    /* protected methods */
    protected double ResolveCrossing(double x, double y, double distance, Edge edge, 
                Vector3 weights)
    {
        Point2 point;
        double dx = x;
        double dy = y;
        double ex;
        double ey;
        int index;
        
        // With weights.X exactly 1 the reference vertex comes from edge.Y or edge.Z, and negative
        // entries are skipped; with both negative only Inverted sets the sign.
        if (weights.X == 1d) {
            if (edge.Y < 0) {
                if (edge.Z < 0) {
                    if (!Inverted) {
                        return distance;
                    }
                    
                    return -distance;
                }
                
                index = edge.Z;
            }
            else
            {
                index = edge.Y;
                
                if (edge.Z < 0) {
                    // With edge.Y present but edge.Z negative, the sign is flipped before the side
                    // test.
                    distance = -distance;
                } else {
                    point = points[edge.Z];
                    dx = point.X;
                    dy = point.Y;
                }
            }
        } else {
            // In this branch edge.Z is a multiplier: 0 returns the distance signed by Inverted
            // alone, and any other value scales distance before the side test.
            if (edge.Z == 0) {
                if (!Inverted) {
                    return distance;
                }
                
                return -distance;
            }
            
            distance *= edge.Z;
            index = edge.Y;
        }

        point = points[index];
        dx -= ex = point.X;
        dy -= ey = point.Y;
        point = points[edge.X];
        ex -= point.X;
        ey -= point.Y;
        // Cross product of (points[index] - points[edge.X]) and (query - points[index]). Example:
        // points[index] (0,0), points[edge.X] (-1,0), query (0,1) give e = (1,0), d = (0,1), cross
        // = 1, so an uninverted shape returns -distance.
        double cross = ex * dy - dx * ey;
        
        if (cross > tolerance) {
            if (!Inverted) {
                return -distance;
            }
            
            return distance;   
        } else if (cross < -tolerance) {
            if (!Inverted) {
                return distance;
            }
            
            return -distance;
        }

        // Within tolerance, the weights.X == 1 branch retries with the vector from the query to
        // points[edge.X]; if that is also within tolerance, 0 is returned.
        if (weights.X == 1d) {
            dx = point.X - x;
            dy = point.Y - y;
            cross = ex * dy - dx * ey;
            
            if (cross > tolerance) {
                if (!Inverted) {
                    return -distance;
                }
                
                return distance;   
            } else if (cross < -tolerance) {
                if (!Inverted) {
                    return distance;
                }
                
                return -distance;
            }
        }
        
        return 0d;
    }

    /* constructors */
    protected  TopologyBase(ReadContext context) : base(context)
    {
    }

    protected  TopologyBase(ReadContext context, bool inverted, Point2[] vertices, CoordinateSystem coordinates, ArrayReader metadata, 
                double[][] values) : base(context, vertices, coordinates, metadata, values)
    {
        Inverted = inverted;
    }

}
