using System;

internal partial struct ShaderEntry
{
    /// <summary>Ordered by pass, then by shader.</summary>
    public int CompareTo(ShaderEntry other)
    {
        int result = Pass.CompareTo(other.Pass);
        return result != 0 ? result : Shader.CompareTo(other.Shader);
    }

    public bool Equals(ShaderEntry other) => Pass == other.Pass && Shader.Equals(other.Shader);

    public override bool Equals(object obj) => obj is ShaderEntry other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Pass, Shader);
}
