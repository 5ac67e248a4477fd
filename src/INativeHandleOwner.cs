/// <summary>An object that wraps a native handle.</summary>
internal interface INativeHandleOwner
{
    nint NativeHandle { get; }
}
