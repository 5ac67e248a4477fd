/*
 * Answers platform questions and caches most answers in static fields. It lazily detects POSIX and
 * Windows API support, total memory and processor count, and these stay cached until ResetCache
 * clears them. CPU usage and working set are resampled at most every 250 ms and every second,
 * timed by a monotonic clock that the static constructor starts. The class also offers pointer
 * arithmetic and raw bit conversions between floating-point and integer values.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;

/// <summary>
/// Provides extended platform information.
/// </summary>
[ApiId("6BE312B3-9D61-4174-A306-DBB5C1098E57")]
internal static class PlatformInfo
{
  #region Fields

  private const int MonoUnixPlatform = 128;

  [Allocated]
  private static long lastCpuSample;

  [Skip]
  [Allocated]
  private static int cpuUserPercent;

  [Skip]
  [Allocated]
  private static int cpuKernelPercent;

  [Allocated]
  internal static PlatformFlags PlatformFlags;

  /// <summary>
  /// Tri-state cache: 0 means not yet detected, 1 means detected and -1 means not detected.
  /// ResetCache sets it back to 0, so the next read runs detection again.
  /// </summary>
  [Allocated]
  private static int posixState;

  [Allocated]
  private static int windowsApiState;

  [Allocated]
  private static long totalMemory;

  [Skip]
  [Allocated]
  private static long workingSet;

  [Allocated]
  private static long lastWorkingSetSample;

  [Allocated]
  private static int processorCount;

  private static readonly Process currentProcess;

  /// <summary>
  /// Cumulative times from the previous CPU sample; UpdateCpuUsage subtracts them to get
  /// per-interval deltas, and ResetCache leaves them untouched.
  /// </summary>
  private static long lastProcessTime;
  private static long lastTotalTime;
  private static long lastBusyTime;

  /// <summary>
  /// Performance-counter frequency, or 0 when the clock fell back to Environment.TickCount; in that
  /// case startMicros holds the starting tick count in milliseconds rather than counter ticks.
  /// </summary>
  private static readonly ulong startMicrosFreq;
  private static readonly ulong startMicros;

  #endregion

  #region Platform Properties

  /// <summary>
  /// Returns the system-wide CPU usage in percent.
  /// </summary>
  public static int CpuUserPercent
  {
    get
    {
      UpdateCpuUsage();
      return cpuUserPercent;
    }
  }

  /// <summary>
  /// Returns the CPU usage of the current process in percent.
  /// </summary>
  public static int CpuKernelPercent
  {
    get
    {
      UpdateCpuUsage();
      return cpuKernelPercent;
    }
  }

  [Indexed]
  public static PlatformFlags Flags
  {
    get
    {
      return PlatformFlags;
    }
  }

  [Indexed]
  public static bool Is64Bit
  {
    get
    {
      return IntPtr.Size == 8;
    }
  }

  [Indexed]
  public static bool IsPlatformFlagged
  {
    get
    {
      // True when either the Emulated or the Restricted bit is set.
      return (PlatformFlags & (PlatformFlags.Emulated | PlatformFlags.Restricted)) != 0;
    }
  }

  [Indexed]
  public static bool IsPosix
  {
    get
    {
      if (posixState == 0)
      {
        posixState = DetectPosix() ? 1 : -1;
      }

      return posixState > 0;
    }
  }

  [Indexed]
  public static bool IsWindowsApi
  {
    get
    {
      if (windowsApiState == 0)
      {
        windowsApiState = DetectWindowsApi() ? 1 : -1;
      }

      return windowsApiState > 0;
    }
  }

  /// <summary>
  /// Returns the total amount of memory in bytes.
  /// </summary>
  [Indexed]
  public static long TotalMemory
  {
    get
    {
      // Zero means not computed; a failed query also stores 0, so the next read tries again.
      if (totalMemory == 0L)
      {
        long memory;

        try
        {
          if (IsPosix)
          {
            int pageSize = NativeMethods2.GetPageSize();
            int pages = NativeMethods2.GetPhysPages();
            // The cast to long comes before the multiply so large memory sizes fit: 4096 bytes
            // times 2,097,152 pages is 8 GiB, beyond the int range.
            memory = (long)pageSize * pages;
          }
          else if (IsWindowsApi)
          {
            var status = default(NativeMethods2.MemoryStatus);
            // GlobalMemoryStatusEx requires the structure size to be filled in before the call.
            status.Length = (uint)Marshal.SizeOf(typeof(NativeMethods2.MemoryStatus));
            // Reports the larger of total virtual and total physical memory; a failed call gives
            // 0.
            memory = NativeMethods2.GlobalMemoryStatusEx(ref status)
              ? (long)MathUtil.Max((float)status.TotalVirtual, (float)status.TotalPhys)
              : 0L;
          }
          else
          {
            memory = 0L;
          }
        }
        catch (Exception)
        {
          memory = 0L;
        }

        totalMemory = MathUtil.Max(0L, memory);
      }

      return totalMemory;
    }
  }

  /// <summary>
  /// Returns the working set of the current process in bytes.
  /// </summary>
  public static long WorkingSetBytes
  {
    get
    {
      UpdateWorkingSet();
      return workingSet;
    }
  }

  /// <summary>
  /// Returns the name of the runtime and its platform API.
  /// </summary>
  [Indexed]
  public static string RuntimeName
  {
    get
    {
      string runtime;

      if (IsMono())
      {
        runtime = "Mono";
        string buildInfo = GetMonoRuntimeBuildInfo();
        if (buildInfo != null)
        {
          // Build info is cut at the first '(' and trimmed, so "6.12.0 (branch)" yields "Mono
          // 6.12.0".
          int index = buildInfo.IndexOf('(');
          if (index >= 0)
          {
            buildInfo = buildInfo.Substring(0, index);
          }

          runtime = string.Concat(runtime, " ", buildInfo.Trim());
        }
      }
      else
      {
        runtime = RuntimeInformation.FrameworkDescription;
      }

      // POSIX is checked first, so at most one API suffix is appended.
      if (IsPosix)
      {
        return string.Concat(runtime, "/POSIX");
      }

      if (IsWindowsApi)
      {
        return string.Concat(runtime, "/WinAPI");
      }

      return runtime;
    }
  }

  [Indexed]
  public static int ProcessorCount
  {
    get
    {
      if (processorCount == 0)
      {
        int count = Environment.ProcessorCount;
        // Clamped to at least 1, so callers can divide by it.
        processorCount = MathUtil.Max(1, count);
      }

      return processorCount;
    }
  }

  [Indexed]
  public static string ImplementationLanguage
  {
    get
    {
      return "C#";
    }
  }

  /// <summary>
  /// Returns the current UTC time as a formatted string.
  /// </summary>
  public static string UtcTimestamp
  {
    get
    {
      return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }
  }

  #endregion

  #region Date And Time Functions

  /// <summary>
  /// Returns the elapsed time in milliseconds.
  /// </summary>
  public static int ElapsedMilliseconds => (int)(ElapsedMicroseconds / 1000L);

  /// <summary>
  /// Returns the elapsed time in microseconds.
  /// </summary>
  public static long ElapsedMicroseconds => (long)TickCountMicroSeconds;

  /// <summary>
  /// Returns the elapsed time in microseconds.
  /// </summary>
  private static ulong TickCountMicroSeconds
  {
    get
    {
      ulong ticks;

      if (startMicrosFreq > 0UL)
      {
        NativeMethods2.QueryPerformanceCounter(out ticks);
        ticks -= startMicros;
        // Example: 3,000,000 ticks at a frequency of 10,000,000 gives 300,000 microseconds.
        // Whole seconds and the remainder are converted separately to keep precision without
        // overflow.
        ticks = ticks / startMicrosFreq * 1000000UL + ticks % startMicrosFreq * 1000000UL / startMicrosFreq;
      }
      else
      {
        // Fallback clock. Subtracting as uint keeps the elapsed value correct across a TickCount
        // wraparound: a start of 4,294,967,000 and a current 296 give 592 ms, returned as 592,000
        // microseconds.
        ticks = unchecked((ulong)((uint)Environment.TickCount - (uint)startMicros)) * 1000UL;
      }

      return ticks;
    }
  }

  #endregion

  #region Conversion Functions

  /// <summary>
  /// The offset is computed in long, so count times size cannot overflow int; count 3 with size 8
  /// moves the pointer by 24 bytes.
  /// </summary>
  [HotPath]
  public static nint OffsetPointer(nint pointer, int count, int size = 1)
  {
    long address = (long)pointer;
    long offset = (long)count * size;
    return (IntPtr)(address + offset);
  }

  [HotPath]
  public static unsafe long DoubleToBits(double value)
  {
    // Reinterprets the eight IEEE 754 bytes without numeric conversion, so 1.0 becomes
    // 0x3FF0000000000000.
    return *(long*)&value;
  }

  [HotPath]
  public static unsafe int SingleToBits(float value)
  {
    return *(int*)&value;
  }

  [HotPath]
  public static unsafe float BitsToSingle(int value)
  {
    return *(float*)&value;
  }

  [HotPath]
  public static unsafe double BitsToDouble(long value)
  {
    return *(double*)&value;
  }

  #endregion

  #region P/Invoke Handles

  /// <summary>
  /// Returns the Main Window Handle.
  /// </summary>
  public static nint MainWindowHandle
  {
    get
    {
      try
      {
        // Any failure to read the process yields IntPtr.Zero instead of an exception.
        return Process.GetCurrentProcess().MainWindowHandle;
      }
      catch (Exception)
      {
        return IntPtr.Zero;
      }
    }
  }

  #endregion

  #region Miscellaneous Functions

  /// <summary>
  /// Uses the high-resolution counter only when the Windows API is detected and both counter calls
  /// succeed; the early return then keeps startMicrosFreq non-zero.
  /// </summary>
  static PlatformInfo()
  {
    currentProcess = Process.GetCurrentProcess();
    try
    {
      if (DetectWindowsApi()
          && NativeMethods2.QueryPerformanceFrequency(out startMicrosFreq)
          && NativeMethods2.QueryPerformanceCounter(out startMicros))
      {
        return;
      }
    }
    catch (Exception)
    {
    }

    // Reached after any failure; startMicrosFreq is reset explicitly because a successful
    // frequency query may already have stored a value before the counter query failed.
    startMicros = unchecked((ulong)Environment.TickCount);
    startMicrosFreq = 0UL;
  }

  /// <summary>
  /// Returns the value of an environment variable, preferring the user scope.
  /// </summary>
  public static string GetEnvironmentValue(string variable)
  {
    string value = null;
    try
    {
      // The user scope is tried first, and the process environment is used when that gives null;
      // any exception leaves the result null.
      value = Environment.GetEnvironmentVariable(variable, EnvironmentVariableTarget.User);
      if (value == null)
      {
        value = Environment.GetEnvironmentVariable(variable);
      }
    }
    catch (Exception)
    {
    }

    return value;
  }

  /// <summary>
  /// Returns a platform not supported exception.
  /// </summary>
  public static TinmanException UnsupportedPlatformError(string platformDependant)
  {
    return TinmanException.Create(platformDependant, TextBuilder.CreateParser("The platform is not supported: #").Arg1(RuntimeName, null), null);
  }

  /// <summary>
  /// Clears the lazily computed values so the next reads recompute them; the clock origin, the
  /// platform flags and the previous CPU totals are kept.
  /// </summary>
  internal static void ResetCache()
  {
    lastCpuSample = 0L;
    cpuUserPercent = 0;
    cpuKernelPercent = 0;
    posixState = 0;
    windowsApiState = 0;
    totalMemory = 0L;
    workingSet = 0L;
    lastWorkingSetSample = 0L;
    processorCount = 0;
  }

  [Skip]
  private static bool IsMono()
  {
    try
    {
      // Mono is recognised by the presence of its runtime type.
      return Type.GetType("Mono.Runtime") != null;
    }
    catch (Exception)
    {
      return false;
    }
  }

  private static bool DetectPosix()
  {
    PlatformID platform;
    try
    {
      platform = Environment.OSVersion.Platform;
    }
    catch (Exception)
    {
      return false;
    }

    switch (platform)
    {
      case PlatformID.Unix:
      case PlatformID.MacOSX:
        return true;
      case PlatformID.Win32S:
      case PlatformID.Win32Windows:
      case PlatformID.Win32NT:
      case PlatformID.WinCE:
      case PlatformID.Xbox:
        return false;
      default:
        // Any other platform value counts as POSIX only on Mono, and only when it equals
        // MonoUnixPlatform.
        return IsMono() && platform == (PlatformID)MonoUnixPlatform;
    }
  }

  [Skip]
  private static bool DetectWindowsApi()
  {
    try
    {
      // Requires the NT platform at version 6.1 or later.
      return Environment.OSVersion.Platform == PlatformID.Win32NT
        && Environment.OSVersion.Version.CompareTo(new System.Version(6, 1)) >= 0;
    }
    catch (Exception)
    {
      return false;
    }
  }

  private static void UpdateCpuUsage()
  {
    // Throttled to one sample every 250 ms; calls in between return the cached percentages.
    long now = ElapsedMicroseconds / 1000L;
    if (now - lastCpuSample < 250L)
    {
      return;
    }

    lastCpuSample = now;
    cpuUserPercent = 0;
    cpuKernelPercent = 0;

    long total = 0L;
    long busy = 0L;
    long process = 0L;
    NativeMethods2.FileTime idleTime, kernelTime, userTime;
    NativeMethods2.FileTime creationTime, exitTime, processKernelTime, processUserTime;

    if (IsWindowsApi
        && NativeMethods2.GetSystemTimes(out idleTime, out kernelTime, out userTime)
        && NativeMethods2.GetProcessTimes(NativeMethods2.GetCurrentProcess(), out creationTime, out exitTime, out processKernelTime, out processUserTime))
    {
      total = kernelTime.ToInt64() + userTime.ToInt64();
      // System kernel time includes idle time, so idle is subtracted: kernel 600, idle 400 and
      // user 200 give total 800 and busy 400, which is 50 percent.
      busy = kernelTime.ToInt64() - idleTime.ToInt64() + userTime.ToInt64();
      process = processKernelTime.ToInt64() + processUserTime.ToInt64();
    }

    // Converts cumulative times to deltas since the previous sample; adding each delta back leaves
    // the stored totals equal to the current cumulative values.
    total -= lastTotalTime;
    busy -= lastBusyTime;
    process -= lastProcessTime;
    lastTotalTime += total;
    lastBusyTime += busy;
    lastProcessTime += process;

    // A zero total delta would divide by zero, so both percentages stay 0.
    if (total != 0L)
    {
      cpuUserPercent = (int)MathUtil.Clamp(busy * 100L / total, 0L, 100L);
      // The process share of all CPU time, for example 80 of 800 gives 10 percent.
      cpuKernelPercent = (int)MathUtil.Clamp(process * 100L / total, 0L, 100L);
      return;
    }

    cpuUserPercent = cpuKernelPercent = 0;
  }

  private static void UpdateWorkingSet()
  {
    long now = ElapsedMicroseconds / 1000L;
    // The working set is resampled at most once per second.
    if (now - lastWorkingSetSample < 1000L)
    {
      return;
    }

    lastWorkingSetSample = now;
    workingSet = 0L;

    long bytes;
    try
    {
      // Process caches its values, so Refresh is needed or WorkingSet64 would keep returning the
      // first reading.
      currentProcess.Refresh();
      bytes = currentProcess.WorkingSet64;
    }
    catch (Exception)
    {
      bytes = 0L;
    }

    workingSet = bytes;
  }

  #endregion

  #region DllImport

  /// <summary>
  /// Exported by the Mono runtime itself; it is called only after IsMono reports true.
  /// </summary>
  [DllImport("__Internal", EntryPoint = "mono_get_runtime_build_info")]
  private static extern string GetMonoRuntimeBuildInfo();

  #endregion
}
