/// <summary>The config form of intervals (fields min and max), under the name the pyramid schemas use.</summary>
internal static class Intervals
{
    public static IBinder<Interval> Configurator => IntervalUtil.IntervalOperations;
}
