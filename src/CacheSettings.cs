/// <summary>
/// The settings of one terrain data cache (imagery or elevation): its capacity in megabytes, the
/// share in percent that a trim keeps, and the number of pages held in reserve.
/// </summary>
internal sealed class CacheSettings
{
    public readonly int CapacityMb;

    public readonly int KeepPercent;

    public readonly int Reserve;

    public CacheSettings(int capacityMb, int keepPercent, int reserve)
    {
        CapacityMb = capacityMb;
        KeepPercent = keepPercent;
        Reserve = reserve;
    }
}
