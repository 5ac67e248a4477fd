/// <summary>
/// Shared counters for pools. The fields are updated without synchronization, so callers that share
/// a pool across threads must hold Lock.
/// </summary>
internal abstract class ObjectPoolBase : DisposableBase
{
  /// <summary>
  /// Default log channel for this class.
  /// </summary>
  public static readonly LogChannel ObjectPoolLog = LogFactory.GetChannel("Tinman.Core.System.ObjectPoolBase");

  internal int InUseCount;

  internal int InUseBytes;

  internal int DiscardCount;

  internal int ReuseCount;

  internal int AllocCount;

  internal int ReturnCount;

  internal int ReportIntervalSeconds;

  private int reportTime;

  internal int MaxItems;

  internal int MaxBytes;

  internal int PeakCount;

  internal int PeakBytes;

  [Borrowed]
  internal ThreadLock Lock;

  private bool ownsLock;

  private string? name;

  internal int PooledBytes;

  /// <summary>
  /// Reports usage of the pool.
  /// </summary>
  public void ReportStats()
  {
    if (ReportIntervalSeconds <= 0)
    {
      return;
    }

    // Uses the millisecond clock, which wraps as described at ElapsedMilliseconds.
    int now = PlatformInfo.ElapsedMilliseconds;
    if (now - reportTime < ReportIntervalSeconds * 1000)
    {
      return;
    }

    reportTime = now;

    if (Logger.Debug(ObjectPoolLog))
    {
      Logger.Debug(ObjectPoolLog, TextBuilder.CreateLexer("N:# D:# G:# P:# C:#/# S:#/# (#)")
        .Arg8(AllocCount, NumberStyle.Grouped)
        .Arg7(DiscardCount, NumberStyle.Grouped)
        .Arg6(ReuseCount, NumberStyle.Grouped)
        .Arg5(ReturnCount, NumberStyle.Grouped)
        .Arg4(PeakCount, NumberStyle.Grouped)
        .Arg3(MaxItems, NumberStyle.Grouped)
        .Arg2((PeakBytes + 1023) >> 10, NumberStyle.Grouped)
        .Arg2b((MaxBytes + 1023) >> 10, NumberStyle.Grouped)
        .Arg1(name, null));
    }

    // Peaks restart from current usage and counters from zero, so each report covers only its own
    // interval.
    PeakCount = InUseCount;
    PeakBytes = InUseBytes;
    AllocCount = DiscardCount = ReuseCount = ReturnCount = 0;
  }

  /// <summary>
  /// The constructor.
  /// </summary>
#pragma warning disable CA1062
  protected ObjectPoolBase(string name, int maximumCount, int maximumBytes, [Borrowed] ThreadLock threadLock)
    : base(false)
  {
    this.name = name;
    // A lock passed by the caller is shared; one is created only when null is passed.
    // ReleaseResources disposes only a lock created here.
    ownsLock = threadLock == null;
    Lock = GetLock(threadLock);
    MaxBytes = maximumBytes;
    MaxItems = maximumCount;
  }
#pragma warning restore CA1062

  /// <summary>
  /// End the lifetime of the instance.
  /// Release all held resources.
  /// </summary>
  protected override void ReleaseResources()
  {
    if (Lock != null)
    {
      if (ownsLock)
      {
        Lock.Dispose();
      }
      Lock = null;
    }

    name = null;
    base.ReleaseResources();
  }

  [Configure]
  private static ThreadLock GetLock([Borrowed] ThreadLock threadLock)
  {
    if (threadLock == null)
    {
      return new ThreadLock();
    }

    return threadLock;
  }
}
