/*
 * Wraps Monitor so each instance is a lock that can also be pulsed and waited on; static Enter and
 * Exit use one shared lock. With ProfilingEnabled, each Enter counts a hit under the caller's
 * Type.Method name. With TimingEnabled, Wait adds the milliseconds it spent. Record keeps these
 * tallies under staticLock and prints a ranked table to the console at most once every three
 * seconds.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

// MonitorData
[ApiId( "6BEEBBA3-48FE-4CF2-A713-36D33D9C32D1" )]
internal sealed partial class ThreadLock : DisposableBase, IPagedStorage, CacheObject
{
  [DebugOnly]
  public static bool ProfilingEnabled;
  [DebugOnly]
  public static bool TimingEnabled;

  private static readonly IDictionaryBase<string, int> enterCounts = new ConfigHashMap<string, int>( StringUtil.Hasher, StringUtil.Comparer, 12 );
  private static int enterLastReport;
  private static long enterElapsed;

  private static readonly IDictionaryBase<string, int> enterPrevious = new ConfigHashMap<string, int>( StringUtil.Hasher, StringUtil.Comparer, 12 );
  private static int enterTotal;

  private static readonly object staticLock = new object();

  private static readonly IDictionaryBase<string, int> waitCounts = new ConfigHashMap<string, int>( StringUtil.Hasher, StringUtil.Comparer, 12 );
  private static int waitLastReport;
  private static long waitElapsed;

  private static readonly IDictionaryBase<string, int> waitPrevious = new ConfigHashMap<string, int>( StringUtil.Hasher, StringUtil.Comparer, 12 );
  private static int waitTotal;

  public ThreadLock() : base( false )
  {
  }

  public static void Enter( bool global = true )
  {
    if( ProfilingEnabled )
    {
      RecordEnter( true );
    }

    Monitor.Enter( staticLock );
  }

  public static void Exit( bool global = true )
  {
    Monitor.Exit( staticLock );
  }

  public void Enter()
  {
    if( ProfilingEnabled )
    {
      RecordEnter( false );
    }

    Monitor.Enter( (object) this );
  }

  public void Exit()
  {
    Monitor.Exit( (object) this );
  }

  public void PulseAll()
  {
    Monitor.PulseAll( (object) this );
  }

  /// <summary>
  /// millisecondsTimeout is the timeout in milliseconds. The call returns after it even without a pulse, so callers
  /// recheck their condition in a loop.
  /// </summary>
  public void Wait( int millisecondsTimeout = 50 )
  {
    // start stays 0 when timing is off, and RecordWait is then not called.
    int start = 0;

    if( TimingEnabled )
    {
      start = PlatformInfo.ElapsedMilliseconds;
    }

    try
    {
      // An interrupt during the wait is swallowed, so the call simply returns and callers recheck
      // their condition.
      Monitor.Wait( (object) this, millisecondsTimeout );
    } catch( ThreadInterruptedException )
    {
    }

    if( TimingEnabled )
    {
      RecordWait( PlatformInfo.ElapsedMilliseconds - start );
    }
  }

  protected override void ReleaseResources()
  {
    base.ReleaseResources();
  }

  // GetDebugStackCalleeName
  private static string CallerName
  {
    get
    {
      StackTrace trace = new StackTrace( 0, false );
      MethodBase method = null;
      Type type = null;

      // Walks frames from the innermost and stops at the first method not declared by ThreadLock,
      // giving the caller of Enter or Wait; if every frame belongs to ThreadLock, the last frame
      // is reported.
      for( int i = 0; i < trace.FrameCount; i++ )
      {
        method = trace.GetFrame( i ).GetMethod();
        type = method.DeclaringType;

        if( typeof(ThreadLock) != type )
        {
          break;
        }
      }

      // A method with no declaring type prints as ?.Name.
      return string.Format( "{0}.{1}", type == null
                                        ? "?"
                                        : type.Name, method == null
                                                      ? "?"
                                                      : method.Name );
    }
  }

  private static void Record( int amount, ref int total, IDictionaryBase<string, int> counts, IDictionaryBase<string, int> previous, ref int lastReport,
                              ref long elapsed, string suffix, string title )
  {
    string key = CallerName;

    if( suffix != null )
    {
      key += suffix;
    }

    lock( staticLock )
    {
      total += amount;
      // For example, a third hit from the same caller raises that key's count from 2 to 3 and the
      // total by 1.
      counts.SetValue( key, counts.GetValueOrDefault( key, 0 ) + amount );

      int now = PlatformInfo.ElapsedMilliseconds;

      // lastReport starts at 0, so the first report comes once the platform clock passes 3000 ms.
      if( now - lastReport > 3000 ) // 3 sec. interval
      {
        lastReport = now;
        // elapsed adds up the clock reading at each report, and the rate printed below is 1000 *
        // total / elapsed; reports at 3500 and 7000 ms give elapsed 10500.
        elapsed += now;

        MapEntry<string, int>[] entries = counts.ToArray();

        System.Console.Out.WriteLine( "{0} : {1:#,##0} ({2:#,##0}/s)", title, total,
                                      elapsed == 0
                                        ? 0
                                        : (1000L * total) / elapsed );
        // The comparison is negated, so entries sort by descending count.
        Array.Sort( entries, (left, right) => -left.Value.CompareTo( right.Value ) );

        for( int i = 0; i < entries.Length; i++ )
        {
          MapEntry<string, int> entry = entries[i];

          // After the first twelve rows, the table stops at the first entry below 1% of the total;
          // with total 1000, an entry of 9 gives 900/1000 = 0 and is cut.
          if( i >= 12 && (entry.Value * 100L) / total < 1 )
          {
            System.Console.Out.WriteLine( "..." );
            break;
          }

          // delta is the growth since this key was last printed; dividing it by 3 treats the gap
          // between reports as three seconds.
          int delta = entry.Value - previous.GetValueOrDefault( entry.Key, 0 );

          previous.SetValue( entry.Key, entry.Value );

          System.Console.Out.WriteLine( "#{0:00}: {1,-40} = {2,9:#,##0} ({3,2}%) +{4}/s", i + 1, entry.Key,
                                        entry.Value, (entry.Value * 100L) / total, delta / 3 );
        }

        System.Console.Out.WriteLine( "- - -" );
      }
    }
  }

  // Begin
  private static void RecordEnter( bool a )
  {
    // Entries on the static lock get the " [!]" suffix, so they rank apart from instance entries
    // by the same caller.
    Record( 1, ref enterTotal, enterCounts, enterPrevious, ref enterLastReport, ref enterElapsed, a ? " [!]" : null, "Monitor.Begin" );
  }

  private static void RecordWait( int a )
  {
    // Waits that measured 0 ms are not recorded.
    if( a == 0 )
    {
      return;
    }

    Record( a, ref waitTotal, waitCounts, waitPrevious, ref waitLastReport, ref waitElapsed, null, "Monitor.WaitForNotify" );
  }
}
