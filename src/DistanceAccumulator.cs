/// <summary>
/// Keeps the smaller of two distances: right is taken over left when it is no larger. A tree walk
/// ends once a distance reaches its lower limit.
/// </summary>
internal struct DistanceAccumulator : IEquivalence<double>
{
    public bool AreEquivalent(double left, double right) => right <= left;
}
