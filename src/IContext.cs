/// <summary>
/// Domain
/// </summary>
internal sealed partial class IContext : DisposableBase
{
  [Borrowed]
  private ThreadLock syncMonitor;
  private string name;
  internal long ThreadTime;

  /// <summary>
  /// Domain access handle.
  /// </summary>
  public ThreadLock SyncMonitor
  {
    get
    {
      // Creates the lock lazily. If two threads race, CompareExchange installs only the first
      // instance and the other thread disposes its own, so both return the same lock.
      if( this.syncMonitor == null )
      {
        ThreadLock created = new ThreadLock();
        if( System.Threading.Interlocked.CompareExchange( ref this.syncMonitor, created, null ) != null )
        {
          created.Dispose();
        }
      }

      return this.syncMonitor;
    }
  }

  /// <summary>
  /// The domain name.
  /// </summary>
  public string Name
  {
    get
    {
      return this.name;
    }
  }

  public IContext( string name ) : base( false )
  {
    this.name = name;
  }

  // Terminate
  [Synchronized]
  public void Unregister( bool force )
  {
    TaskPool pool;

    // With no pool instance there is nothing to remove.
    if( (pool = TaskPool.TryGetInstance()) == null )
    {
      return;
    }

    // Repeatedly removes this group's items from the pool and releases each one's hold until a
    // call returns null or an empty array, so items added while the loop runs are drained too.
    for( TaskItem[] items = pool.RemoveGroupItems( this, force ); items != null && items.Length != 0; )
    {
      foreach( TaskItem item in items )
      {
        item.SetHold( false );
      }

      items = pool.RemoveGroupItems( this, force );
    }
  }

  // Unload
  [Synchronized]
  public bool TryUnregister()
  {
    TaskPool pool;

    if( (pool = TaskPool.TryGetInstance()) == null )
    {
      return false;
    }

    // Returns false when no pool exists, and otherwise whatever RemoveQueuedGroup reports.
    return pool.RemoveQueuedGroup( this );
  }

  public override string ToString()
  {
    return this.name;
  }

  protected override void ReleaseResources()
  {
    // All of this group's items are removed with force before the lock is disposed.
    this.Unregister( true );

    if( this.syncMonitor != null )
    {
      this.syncMonitor.Dispose();
      this.syncMonitor = null;
    }

    this.name = null;

    base.ReleaseResources();
  }
}
