/// <summary>
/// Walks the link arrays of a mesh node tree. Each edge id is a slot times four; entries 0 and 1
/// are the NegY and PosY links, entry 3 the state bits (64 reversed, 128 strong).
/// </summary>
internal static class NodeParentLookup
{
    /// <summary>The entry on the given side of a face.</summary>
    public static int Find(int[] links, int face, int side)
    {
        return links[face | side];
    }

    /// <summary>
    /// The PosX link of an edge, derived the way the cube table derives it: through the NegY link,
    /// else through the PosY link, in the direction the state bits give. -1 when there is none.
    /// </summary>
    public static int FindParent(int[] links, int edge)
    {
        int state = links[edge | 3];
        bool backward;
        if ((state & 128) != 0)
        {
            backward = false;
        }
        else if ((state & 64) != 0)
        {
            backward = true;
        }
        else
        {
            return -1;
        }
        int link;
        if ((link = links[edge | 0]) >= 0)
        {
            return links[(link & ~3) | (backward ? 1 : 0)];
        }
        if ((link = links[edge | 1]) >= 0)
        {
            return links[(link & ~3) | (backward ? 0 : 1)];
        }
        return -1;
    }
}
