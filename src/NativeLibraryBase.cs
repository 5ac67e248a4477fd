using System;
using System.Runtime.InteropServices;

/// <summary>
/// Abstract base class for native libraries.
/// Frees the native library handle when the instance releases its resources.
/// </summary>
[ApiId("0BE2EE1B-E1DD-46D6-9669-699FA83D3D74")]
internal abstract class NativeLibraryBase : DisposableBase
{
  /// <summary>
  /// Default log channel for this class.
  /// </summary>
  public static readonly LogChannel Log = LogFactory.GetChannel("Tinman.Core.System.NativeLibrary");

  /// <summary>
  /// Log message for the search path addition.
  /// </summary>
  public static readonly LogMessage LogAddSearchPath = Log.DefineMessage("AddSearchPath", LogVerbosity.Info, "Updated search PATH: <{0}>");

  [Skip]
  private nint handle;

  private bool isLoaded;

  private string? name;

  private string? filename;

  /// <summary>
  /// Adds the search paths of this library.
  /// </summary>
  protected abstract void AddSearchPaths(IMatchTest<string> paths);

  /// <summary>
  /// A value indicating whether the library is in a loaded state.
  /// </summary>
  public bool IsLoaded
  {
    get => isLoaded;
  }

  /// <summary>
  /// Gets the filename of this <see cref="NativeLibraryBase" /> instance.
  /// </summary>
  public string LibraryName
  {
    get => filename;
  }

  /// <summary>
  /// Reload the native library.
  /// </summary>
  public virtual void Reload()
  {
    // Does nothing unless a native handle is open. isLoaded is set before OnReloading, so an
    // override that calls UnsetState makes the log report a failure.
    if (handle == IntPtr.Zero)
    {
      return;
    }

    isLoaded = true;
    OnReloading();

    if (Logger.Info(Log))
    {
      Logger.Info(Log, TextBuilder.CreateParser(isLoaded ? "Native library '#' has been reloaded." : "Native library '#' failed to reload.").Arg1(LibraryName, null));
    }
  }

  /// <summary>
  /// Initializes this <see cref="NativeLibraryBase" />.
  /// </summary>
#pragma warning disable CA1062
  protected NativeLibraryBase(string filename)
    : base(true)
  {
    this.filename = filename;
    handle = IntPtr.Zero;
  }
#pragma warning restore CA1062

  /// <summary>
  /// End the lifetime of the instance.
  /// Release all held resources.
  /// </summary>
  protected override void ReleaseResources()
  {
    name = null;
    filename = null;

    // The field is cleared before the handle is freed, so the handle is never freed twice.
    if (handle != IntPtr.Zero)
    {
      nint temp = handle;
      handle = IntPtr.Zero;

      if (PlatformInfo.IsPosix)
      {
        NativeMethods2.DlClose(temp);
      }
      else if (PlatformInfo.IsWindowsApi)
      {
        NativeMethods2.FreeLibrary(temp);
      }
    }

    base.ReleaseResources();
  }

  /// <summary>
  /// Constructs a mangled symbol name for COFF encodings.
  /// </summary>
  protected virtual string GetMangledName(string functionName, int stackSizeInBytes)
  {
    if (stackSizeInBytes < 0)
    {
      return functionName;
    }

    // Example: "Foo" with 8 bytes becomes "_Foo@8". A negative size means the name is used
    // unmangled.
    return string.Format("_{0}@{1}", functionName, stackSizeInBytes);
  }

  /// <summary>
  /// Gets the pointer to a named function.
  /// </summary>
  /// <param name="name">The function name.</param>
  /// <param name="logOnError">Log error if the function is missing.</param>
  /// <returns>A pointer or <see cref="IntPtr.Zero" />.</returns>
  protected nint GetFunctionAddress(string name, bool logOnError = true)
  {
    if (handle == IntPtr.Zero)
    {
      return IntPtr.Zero;
    }

    nint proc = StringUtil.IsNullOrEmpty(name) ? IntPtr.Zero : LookupSymbol(name);

    if (proc == IntPtr.Zero && logOnError)
    {
      if (Logger.Error(Log))
      {
        Logger.Error(Log, TextBuilder.CreateEncoder("Failed to get function pointer: # @@ #").Arg2(name, null).Arg1(this.name, null));
      }

      // Any missing required symbol marks the whole library as not loaded.
      UnsetState();
    }

    return proc;
  }

  /// <summary>
  /// Called when the native library is being reloaded.
  /// </summary>
  [Hook]
  protected virtual void OnReloading()
  {
  }

  /// <summary>
  /// Looks up the address of an exported symbol.
  /// </summary>
  protected virtual nint LookupSymbol(string name)
  {
    if (PlatformInfo.IsPosix)
    {
      return NativeMethods2.DlSym(handle, name);
    }
    else if (PlatformInfo.IsWindowsApi)
    {
      return NativeMethods2.GetProcAddress(handle, name);
    }
    else
    {
      return IntPtr.Zero;
    }
  }

  /// <summary>
  /// Destroys the <see cref="IsLoaded" /> state.
  /// </summary>
  protected void UnsetState()
  {
    isLoaded = false;
    name = null;
  }

  /// <summary>
  /// Gets the pointer to a function
  /// </summary>
  /// <param name="name">The name of the function.</param>
  /// <param name="delegate">The delegate if successful.</param>
  /// <param name="logOnError">Log error if the function is missing.</param>
  /// <returns>A value indicating if the function was resolved.</returns>
  protected bool TryGetDelegate<T>(string name, out T @delegate, bool logOnError = true)
  {
    var address = GetFunctionAddress(name, logOnError);
    if (address == IntPtr.Zero)
    {
      @delegate = default!;
      return false;
    }

    // Checked only after the address resolves, so a missing symbol returns false instead of
    // throwing.
    if (GetCallingConvention<T>() != CallingConvention.Cdecl)
    {
      throw TinmanException.Create("NativeLibrary.GetFunctionPointer", string.Format("'{0}' must use 'cdecl'!", name), null);
    }

    @delegate = Marshal.GetDelegateForFunctionPointer<T>(address);

    return true;
  }

  /// <summary>
  /// Gets the pointer to a mangled named function
  /// </summary>
  /// <param name="name">The name of the function.</param>
  /// <param name="stackSizeInBytes">The number of bytes that the function expects the caller to pop off the stack after the function returns.</param>
  /// <param name="delegate">The delegate if successful.</param>
  /// <param name="logOnError">Log error if the function is missing.</param>
  /// <returns>A value indicating if the function was resolved.</returns>
  protected bool TryGetStdcallDelegate<T>(string name, int stackSizeInBytes, out T @delegate, bool logOnError = true)
  {
    // On 64-bit there is one calling convention and no name mangling, so this falls through to the
    // cdecl path.
    if (PlatformInfo.Is64Bit)
    {
      return TryGetDelegate(name, out @delegate, logOnError);
    }

    var proc = GetFunctionAddress(GetMangledName(name, stackSizeInBytes), logOnError);
    if (proc == IntPtr.Zero)
    {
      @delegate = default!;

      return false;
    }

    if (GetCallingConvention<T>() != CallingConvention.StdCall)
    {
      throw TinmanException.Create("NativeLibrary.GetFunctionPointer", string.Format("'{0}' must use 'stdcall'!", name), null);
    }

    @delegate = Marshal.GetDelegateForFunctionPointer<T>(proc);

    return true;
  }

  private static CallingConvention GetCallingConvention<T>()
  {
    // Always reports Cdecl on 64-bit, which makes the check in TryGetDelegate pass there.
    if (PlatformInfo.Is64Bit)
    {
      return CallingConvention.Cdecl;
    }

    object[] attrib = typeof(T).GetCustomAttributes(typeof(UnmanagedFunctionPointerAttribute), false);
    if (0 == attrib.Length)
    {
      // A delegate type with no UnmanagedFunctionPointer attribute is treated as StdCall on
      // 32-bit.
      return CallingConvention.StdCall;
    }

    return ((UnmanagedFunctionPointerAttribute)attrib[attrib.Length - 1]).CallingConvention;
  }
}
