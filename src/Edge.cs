using System;

/// <summary>A triple of ints: a triangle's vertex indices or an integer 3D point.</summary>
internal partial struct Edge : IEquatable<Edge>
{
    public static readonly Edge Zero = new Edge(0, 0, 0);
    public static readonly Edge Empty = new Edge(-1, -1, -1);
    public static readonly Edge None = Empty;
    public static readonly Edge Invalid = Empty;
    public static readonly Edge Undefined = Empty;

    public int X;
    public int Y;
    public int Z;

    public Edge(int x, int y, int z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    public int A => X;
    public int B => Y;
    public int C => Z;
    public int V0 => X;
    public int V1 => Y;
    public int V2 => Z;

    public Edge Add(Edge e) => new Edge(X + e.X, Y + e.Y, Z + e.Z);
    public Edge Subtract(Edge e) => new Edge(X - e.X, Y - e.Y, Z - e.Z);
    /// <summary>From cube units to the samples of a layer: each coordinate shifted right by shift (LayerSet.ToShift).</summary>
    public Edge Scale(int shift) => ShiftRight(shift);
    public Edge ScaledBy(int s) => new Edge(X * s, Y * s, Z * s);
    public Edge ShiftLeft(int bits) => new Edge(X << bits, Y << bits, Z << bits);
    public Edge ShiftRight(int bits) => new Edge(X >> bits, Y >> bits, Z >> bits);

    public static Edge operator +(Edge a, Edge b) => a.Add(b);
    public static Edge operator -(Edge a, Edge b) => a.Subtract(b);
    public static bool operator ==(Edge a, Edge b) => a.Equals(b);
    public static bool operator !=(Edge a, Edge b) => !a.Equals(b);

    public bool Equals(Edge other) => X == other.X && Y == other.Y && Z == other.Z;
    public override bool Equals(object obj) => obj is Edge e && Equals(e);
    public override int GetHashCode() => HashCode.Combine(X, Y, Z);
    public override string ToString() => "(" + X + ", " + Y + ", " + Z + ")";
}
