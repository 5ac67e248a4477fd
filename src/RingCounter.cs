/// <summary>
/// Resource shared by multiple threads
/// </summary>
// MonitorMaster
internal sealed class RingCounter : DisposableBase, IAllocator
{
  internal readonly int SlotCount;
  [Borrowed]
  internal ThreadLock Monitor;
  private bool ownsMonitor;

  /// <summary>
  /// These counters have no locking of their own, so callers hold Monitor through Enter and Exit
  /// around Reserve, Release, Claim and Commit.
  /// </summary>
  private int usedSlots;
  private int produceIndex;
  private int producedPending;
  internal int FreeSlots;
  private int consumeIndex;
  private int consumedPending;

  /// <summary> Number of elements in the resource </summary>
  public int Capacity
  {
    get
    {
      return this.SlotCount;
    }
  }

  /// <summary> Number of elements available for production </summary>
  [MemberTag]
  public int UsedCount
  {
    get
    {
      return this.usedSlots;
    }
  }

  /// <summary> Number of elements used immediately by consumers </summary>
  [MemberTag]
  public int FreeCount
  {
    get
    {
      return this.FreeSlots;
    }
  }

  /// <summary>
  /// Contructs a shared resource. This resource may provide a consumable element
  /// to any number of threads that share a common monitor.
  /// </summary>
  /// <param name="count">The number of elements provided by this resource</param>
  /// <param name="monitor">The monitor shared among threads</param>
  public RingCounter( int count, [Borrowed] ThreadLock monitor = null ) : base( false )
  {
    this.SlotCount = count;

    // With no shared monitor, a private one is created. ReleaseResources disposes Monitor only
    // when it was created here.
    if( monitor == null )
    {
      monitor = new ThreadLock();
      this.ownsMonitor = true;
    }

    this.Monitor = monitor;
    // Every slot starts free and none used.
    this.FreeSlots = count;
  }

  public void Enter()
  { // Lock
    this.Monitor.Enter();
  }

  public void Exit()
  { // Unlock
    this.Monitor.Exit();
  }

  [MemberTag]
  // ResourceChanged
  public void Pulse()
  { // NotifyAll
    this.Monitor.PulseAll();
  }

  // ProduceNext
  public int Reserve( int intCount = 1 )
  {
    int intSlot = this.produceIndex;

    this.produceIndex += intCount;

    // The wrap is a single subtraction, so intCount must not exceed SlotCount. For example, with 8
    // slots, index 6 plus 3 gives 1.
    if( this.produceIndex >= this.SlotCount )
    {
      this.produceIndex -= this.SlotCount;
    }

    this.producedPending += intCount;

    return intSlot;
  }

  [MemberTag]
  // SyncProducer
  public void Release()
  {
    // Reserved slots take effect only here, in one batch: usedSlots drops and FreeSlots grows by
    // the pending amount.
    this.usedSlots -= this.producedPending;
    this.FreeSlots += this.producedPending;
    this.producedPending = 0;
  }

  [MemberTag]
  public void Wait()
  { // WaitForNotify
    this.Monitor.Wait();
  }

  // ConsumeNext
  public int Claim( int intCount = 1 )
  {
    int intSlot = this.consumeIndex;

    this.consumeIndex += intCount;

    if( this.consumeIndex >= this.SlotCount )
    {
      this.consumeIndex -= this.SlotCount;
    }

    this.consumedPending += intCount;

    return intSlot;
  }

  [MemberTag]
  // SyncConsumer
  public void Commit()
  {
    // The mirror of Release: claimed slots move from free to used in one batch.
    this.FreeSlots -= this.consumedPending;
    this.usedSlots += this.consumedPending;
    this.consumedPending = 0;
  }

  protected override void ReleaseResources()
  {
    if( this.Monitor != null )
    {
      if( this.ownsMonitor )
      {
        this.Monitor.Dispose();
      }
      this.Monitor = null;
    }

    base.ReleaseResources();
  }
}
