using System;
using System.Runtime.InteropServices;

/// <summary>
/// Passes managed objects through native-sized handles.
/// </summary>
internal static class HandleTable
{
    public static IntPtr ToHandle(object value) => GCHandle.ToIntPtr(GCHandle.Alloc(value));

    /// <summary>
    /// The object behind a handle from ToHandle; release frees the handle, which must then not be
    /// used again.
    /// </summary>
    public static T FromHandle<T>(IntPtr handle, bool release) where T : class
    {
        GCHandle gc = GCHandle.FromIntPtr(handle);
        T value = (T)gc.Target;
        if (release)
        {
            gc.Free();
        }
        return value;
    }
}
