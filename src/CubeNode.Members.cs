using System;

internal partial struct CubeNode
{
    public bool Equals(CubeNode other)
    {
        return NegX == other.NegX && PosX == other.PosX && NegY == other.NegY && PosY == other.PosY && NegZ == other.NegZ
            && PosZ == other.PosZ && Origin == other.Origin && Depth == other.Depth && Flags == other.Flags
            && Vector.X == other.Vector.X && Vector.Y == other.Vector.Y && Vector.Z == other.Vector.Z;
    }

    /// <summary>The node's links, flags and position, the position shifted right by depth.</summary>
    public string Format(int depth)
    {
        return "[" + NegY + ", " + PosY + ", " + PosX + ", " + NegX + ", " + NegZ + ", " + PosZ + ", " + Origin + ", " + Depth
            + "] " + Flags + " (" + (Vector.X >> depth) + ", " + (Vector.Y >> depth) + ", " + (Vector.Z >> depth) + ")";
    }
}
