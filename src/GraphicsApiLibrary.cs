using System;
using System.Collections.Generic;

/// <summary>
/// Base class of the native graphics API libraries (GL, GLES, WGL): a native library whose optional
/// features are named by extension strings, and whose calls report errors through GetLastError.
/// </summary>
internal abstract class GraphicsApiLibrary : NativeLibraryBase
{
    /// <summary>
    /// Log channel of the API libraries.
    /// </summary>
    public static readonly LogChannel Api = LogFactory.GetChannel("Tinman.Engine.API");

    private readonly string name;

    private HashSet<string> extensions;

    protected GraphicsApiLibrary(string name, string filename)
        : base(filename)
    {
        this.name = name;
    }

    /// <summary>
    /// Returns the extension string at index (one name or a space-separated list), or null past the
    /// last one.
    /// </summary>
    protected abstract string GetExtensionName(int index);

    /// <summary>
    /// Reads the API's pending error code; 0 means no error.
    /// </summary>
    protected abstract int GetLastError();

    public override void Reload()
    {
        // The extension list is read again from the reloaded library.
        extensions = null;
        base.Reload();
    }

    /// <summary>
    /// Tells whether the library lists the named extension. The list is read once through
    /// GetExtensionName, walking upward from index 0 until it returns null.
    /// </summary>
    protected bool HasExtension(string extension)
    {
        if (extensions == null)
        {
            HashSet<string> set = new HashSet<string>(StringComparer.Ordinal);
            string text;
            for (int i = 0; (text = GetExtensionName(i)) != null; i++)
            {
                foreach (string item in text.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    set.Add(item);
                }
            }
            extensions = set;
        }
        return extensions.Contains(extension);
    }

    /// <summary>
    /// Starts a section of calls named by context: reads and clears the errors still pending, and
    /// logs them under context unless it is null.
    /// </summary>
    protected virtual void Start(string context, int options)
    {
        int error;
        // Bounded, since an API without a current context may report the same error forever.
        for (int i = 0; i < 64 && (error = GetLastError()) != 0; i++)
        {
            if (context != null && Logger.Warning(Api))
            {
                Logger.Warning(Api, string.Format("{0}: {1}: error 0x{2:X4}", name, context, error));
            }
        }
    }
}
