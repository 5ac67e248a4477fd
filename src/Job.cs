/*
 * Wraps a managed thread that runs one IWorkItem and tracks its progress in an integer state
 * guarded by threadLock. The state is -1 before Start and 0 after it; Prepare moves it to 1 and
 * then 2 around the item's Prepare hook. Join's work request moves it to 3, and it reaches 4 when
 * Launch finishes or when Prepare runs on a job never started. Every state change pulses the lock
 * so waiters in Join recheck. Release prepares, joins, then disposes the item.
 */
using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Represents a thread of execution.
/// </summary>
// Thread
[ApiId( "BDF344E4-1B69-4D52-9852-B27CC8C132EB" )]
internal sealed partial class Job : DisposableBase, IJoinable, Disposable, IDisposableResource, IDisposable
{
  public static readonly LogChannel LogChannel = LogFactory.GetChannel( "Tinman.Core.Threading.Thread" );
  [Expression]
  private object context;
  private ErrorInfo fault;
  private bool reportFaults;
  [Borrowed]
  private ThreadLock threadLock;
  private string name;
  private RunFlags priority;
  private int state; // -1 = undefined, 0 = start, 1 = ready, 2 = working, 3 = work done, 4 = done
  [Borrowed]
  private IWorkItem work;
  private Thread thread;

  public object State2
  {
    set
    {
      this.context = value;
    }
  }

  public ErrorInfo Fault
  {
    get
    {
      return this.fault;
    }
  }

  public bool IsActive6
  {
    get
    {
      // The state is read once so both bounds test the same value; this is true for states 0
      // through 3.
      int intStatus = this.state;
      return intStatus >= 0 && intStatus < 4;
    }
  }

  public bool ReportFaults
  {
    set
    {
      this.reportFaults = value;
    }
  }

  public string Name
  {
    set
    {
      this.name = value;
    }
  }

  public IntPtr ThreadId
  {
    get
    {
      // Valid only once Start has created the thread.
      return new IntPtr( this.thread.ManagedThreadId );
    }
  }

  public RunFlags Priority
  {
    set
    {
      if( this.priority == value )
      {
        return;
      }

      this.priority = value;

      // At state -1 there is no thread yet, so the stored value is applied later by
      // CreateAndStartThread.
      if( this.IsActive6 )
      {
        this.ApplyPriority( this.priority );
      }
    }
  }

  /// <summary>
  /// Callback invoked from ThreadLaunch().
  /// </summary>
  [Owned]
  public IWorkItem Work
  {
    get
    {
      return this.work;
    }
    set
    {
      // The job owns its work item: replacing it disposes the previous one, and ReleaseResources
      // disposes the last.
      if( this.work != null )
      {
        this.work.Dispose();
        this.work = null;
      }

      this.work = value;
    }
  }

  /// <summary>
  /// Creates and launches a thread from specified callback.
  /// </summary>
  /// <param name="name">The name of the thread</param>
  /// <param name="work">The callback to run on the thread</param>
  /// <param name="context">
  /// An optional external context that can be accessed from thread callback.
  /// </param>
  /// <param name="priority">The priority to apply to the newly created thread</param>
  /// <returns>A new thread object</returns>
  [Configure]
  [Factory]
  public static Job Create( string name, [Borrowed] IWorkItem work, object context = null, RunFlags priority = RunFlags.Normal )
  {
    // The job is returned unstarted, so the caller still calls Start.
    Job job = new Job();
    job.Name = name;
    job.Work = work;
    job.State2 = context;
    job.Priority = priority;
    return job;
  }

  /// <summary>
  /// Class constructor.
  /// </summary>
  public Job() : base( false )
  {
    this.threadLock = new ThreadLock();
    this.priority = RunFlags.Normal;
    this.state = -1;
    this.reportFaults = true;
  }

  /// <summary>
  /// Launches a multiple worker threads.
  /// </summary>
  [ArrayCleanup]
  public static void StopAll( [Borrowed] IEnumerable<Job> jobs )
  {
    Job[] array = ArrayUtil2<Job>.FromEnumerable( jobs );

    // Every job is advanced by Prepare before any is disposed, so disposal, which joins each job
    // in turn, never waits on one job before the next has been prepared.
    foreach( Job job in array )
    {
      job.Prepare();
    }

    DisposableHelper<Job>.DisposeArray( array );
  }

  /// <summary>
  /// Suspends execution for specified amount of time.
  /// Note: Passing 0 will relinquish the time slot without suspending execution.
  /// </summary>
  /// <param name="milliseconds">The requested amount of time to suspend execution</param>
  public static void Sleep( int milliseconds = 0 )
  {
    Thread.Sleep( milliseconds );
  }

  public bool Join( bool wait = true )
  {
    bool requested;

    this.threadLock.Enter();

    // Check if task has been started and not terminated
    try
    {
      // A finished job returns at once; otherwise, when waiting, RequestWork moves a job in state
      // 2 to 3.
      if( this.state == 4 )
      {
        return true;
      }

      requested = wait && this.RequestWork();
    } finally
    {
      this.threadLock.Exit();
    }

    // Join(false) on an unfinished job returns false without requesting work, because the && above
    // skips RequestWork.
    if( !wait )
    {
      return false;
    }

    // Wait for the task to terminate
    while( true )
    {
      // Begin runs outside the lock, once for each successful change from state 2 to 3.
      if( requested )
      {
        // Notify thread of the event
        this.work.Begin();
      }

      this.threadLock.Enter();

      try
      {
        if( this.state == 4 )
        {
          return true;
        }

        // Wait returns after a pulse or after its 50 ms default timeout, and the loop then checks
        // again for state 4.
        this.threadLock.Wait();
        requested = this.RequestWork();
      } finally
      {
        this.threadLock.Exit();
      }
    }
  }

  public void Start()
  {
    this.threadLock.Enter();

    try
    {
      // Only the first call from state -1 starts a thread; later calls return without effect.
      if( this.state >= 0 ) // Started already?
      {
        return;
      }

      this.state = 0;
      this.threadLock.PulseAll();

    } finally
    {
      this.threadLock.Exit();
    }

    // Try to start a worker thread
    try
    {
      // Thread creation runs outside the lock, and a failure is logged and reported rather than
      // thrown.
      this.CreateAndStartThread( this.name );
    } catch( TinmanException e )
    {
      // Log the error
      if( Logger.Error( LogChannel ) )
      {
        Logger.ErrorDetails( LogChannel, e );
      }

      // Report the failure
      TinmanException.Report( "Thread.Start", null );
    }
  }

  public void Prepare()
  {
    this.threadLock.Enter();

    try
    {
      // A job that was never started goes straight to done, so a later Join returns at once.
      if( this.state < 0 )
      {
        this.state = 4;
        this.threadLock.PulseAll();

        return;
      }

      // Only a job in state 0 continues; later states are left unchanged.
      if( this.state > 0 )
      {
        return;
      }

      this.state = 1;
      this.threadLock.PulseAll();
    } finally
    {
      this.threadLock.Exit();
    }

    // The item's Prepare hook runs outside the lock, and the state moves to 2 only if it is still
    // 1 afterwards.
    this.work.Prepare();

    // Check task status
    this.threadLock.Enter();

    try
    {
      if( this.state != 1 )
      {
        return;
      }

      this.state = 2;
      this.threadLock.PulseAll();
    } finally
    {
      this.threadLock.Exit();
    }
  }

  protected override void ReleaseResources()
  {
    // For a never-started job, Prepare sets state 4 so the Join below returns at once.
    this.Prepare();

    if( this.threadLock != null )
    {
      this.Join( true );
      this.threadLock.Dispose();
      this.threadLock = null;
    }

    if( this.work != null )
    {
      this.work.Dispose();
      this.work = null;
    }

    this.fault = null;
    this.name = null;
    this.context = null;

    base.ReleaseResources();
  }

  // IsActive
  internal bool IsRunning
  {
    get
    {
      return this.state > 0;
    }
  }

  private void ApplyPriority( [Skip] RunFlags value )
  {
    try
    {
      // A priority change that the thread's state rejects is ignored.
      this.thread.Priority = ToThreadPriority( value );
    } catch( ThreadStateException )
    {
    }
  }

  private void CreateAndStartThread( [Skip] string threadName )
  {
    try
    {
      this.thread = new Thread( Launch );

      if( threadName != null )
      {
        this.thread.Name = threadName;
      }

      this.thread.Start();
    } catch( Exception e )
    {
      // Any failure creating or starting the thread is wrapped as a TinmanException, which Start
      // catches.
      throw TinmanException.FromNative( "Thread.CreateAndStartThread", e );
    }

    // Applied after the thread starts, so a priority set before launch takes effect.
    this.ApplyPriority( this.priority );
  }

  // Launch
  [Skip]
  private void Launch()
  {
    string strName = this.name;
    ThreadLock monitor = this.threadLock;

    if( Logger.Trace( LogChannel ) )
    {
      Logger.Trace( LogChannel, TextBuilder.CreateParser( "Thread '#' has started." ).Replace( strName, null ) );
    }

    // SafeInvoker captures exceptions from Execute and returns them as an ErrorInfo instead of
    // letting them escape the thread; null means success.
    ErrorInfo result = SafeInvoker<RunContext>.InvokeSafely( "Thread.Main", this.work.Execute,
                                                             new RunContext( this, this.context ) );

    if( result != null )
    {
      // reportFaults only suppresses the log entry; the fault is still stored below.
      if( this.reportFaults && Logger.Error( LogChannel ) )
      {
        Logger.Error( LogChannel,
          TextBuilder.CreateEncoder( "An error has occurred in thread '#': #" ).ReplaceEncoded( strName, null ).Replace( (object) result ) );
      }
    }

    if( Logger.Trace( LogChannel ) )
    {
      Logger.Trace( LogChannel, TextBuilder.CreateParser( "Thread '#' has ended." ).Replace( strName, null ) );
    }

    monitor.Enter();

    try
    {
      // Fault and state 4 are set together under the lock, and the pulse wakes any Join waiting
      // for completion.
      this.fault = result;
      this.state = 4;
      monitor.PulseAll();
    } finally
    {
      monitor.Exit();
    }
  }

  // RequestWork

  private bool RequestWork()
  {
    // Only a job in state 2 can move to 3; Join holds threadLock around each call.
    if( this.state != 2 )
    {
      return false;
    }

    this.state = 3;
    this.threadLock.PulseAll();

    return true;
  }

  // TaskPriorityToNativePriority
  private static ThreadPriority ToThreadPriority( RunFlags value )
  {
    // Any value outside the five listed maps to Normal.
    switch( value )
    {
    case RunFlags.Lowest:
      return ThreadPriority.Lowest;

    case RunFlags.BelowNormal:
      return ThreadPriority.BelowNormal;

    case RunFlags.Normal:
      return ThreadPriority.Normal;

    case RunFlags.AboveNormal:
      return ThreadPriority.AboveNormal;

    case RunFlags.Highest:
      return ThreadPriority.Highest;

    default:
      return ThreadPriority.Normal;
    }
  }
}
