using System;

internal partial struct ContourRange
{
    public bool Equals(ContourRange other)
    {
        return range.Equals(other.range) && step.Equals(other.step);
    }

    public override bool Equals(object obj)
    {
        return obj is ContourRange other && Equals(other);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(range, step);
    }
}
