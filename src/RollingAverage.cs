/// <summary>
/// Averages the most recent samples, dropping samples beyond a maximum
/// count or older than a maximum age in milliseconds.
/// </summary>
internal sealed partial class RollingAverage
{
    /// <summary>
    /// Used in place of any sample that isn't finite.
    /// </summary>
    private double fallback;
    private int maxAge;
    private int maxCount;
    private readonly Deque<int> times;
    private readonly Deque<double> values;
    private double sum;

    public RollingAverage(int maxAge = 100, int maxCount = 100)
    {
        this.maxCount = maxCount;
        this.maxAge = maxAge;
        values = new Deque<double>(12);
        times = new Deque<int>(12);
        // Seeding one zero sample means values is never empty, so Average's division has a
        // non-zero count.
        Add(0d);
    }

    public void Add(double value)
    {
        Add(value, PlatformInfo.ElapsedMilliseconds);
    }

    public void Add(double value, int time)
    {
        value = Sanitize(value);
        values.PushBack(value);
        // Keeping a running sum makes Average cheap; each popped sample is subtracted again.
        sum += value;
        times.PushBack(time);
        // Trims the oldest samples once the count passes maxCount.
        while (values.Count > maxCount)
        {
            sum -= values.PopFront();
            times.PopFront();
        }
    }

    public double Average()
    {
        return Average(PlatformInfo.ElapsedMilliseconds);
    }

    public double Average(int time)
    {
        // At least one sample is always kept. With maxAge 100, a front sample at time 50 is
        // dropped when the current time is 150, because 150 - 50 >= 100.
        while (values.Count > 1 && time - times.PeekFront() >= maxAge)
        {
            sum -= values.PopFront();
            times.PopFront();
        }
        return sum / values.Count;
    }

    public void Reset(double value)
    {
        Reset(value, PlatformInfo.ElapsedMilliseconds);
    }

    public void Reset(double value, int time)
    {
        values.Clear();
        times.Clear();
        // The sum restarts as exactly this one sample.
        values.Add(sum = Sanitize(value));
        times.Add(time);
    }

    [HotPath]
    private double Sanitize(double value)
    {
        // NaN and infinities become fallback so they cannot poison the running sum.
        if (MathUtil.IsFinite(value))
        {
            return value;
        }
        return fallback;
    }
}
