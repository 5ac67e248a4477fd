internal partial struct BlendMode
{
    /// <summary>The untransformed state (Identity), the default of a tile entry.</summary>
    public static BlendMode Normal => Identity;

    // Element names used by the GL effect parameters (row-major).
    public float mgi => M11;
    public float mgj => M12;
    public float mgk => M13;
    public float mgl => M14;
    public float mgm => M21;
    public float mgn => M22;
    public float mgo => M23;
    public float mgp => M24;
    public float mgq => M31;
    public float mgr => M32;
    public float mgs => M33;
    public float mgt => M34;
    public float mgu => M41;
    public float mgv => M42;
    public float mgw => M43;
    public float mgx => M44;
}
