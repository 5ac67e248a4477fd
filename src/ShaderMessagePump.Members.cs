using System;

internal abstract partial class ShaderMessagePump
{
    /// <summary>
    /// Text buffer and per-message arrays (lengths, severities, sources, types) of the debug
    /// message log; sized by the first PollMessages.
    /// </summary>
    private ByteBuffer messageText;

    private int[] messageLengths;

    private int[] messageSeverities;

    private int[] messageSources;

    private int[] messageTypes;

    protected ShaderMessagePump()
        : base("OpenGL", null)
    {
    }

    /// <summary>
    /// Binds the entry points of the API and sets its extension flags.
    /// </summary>
    protected abstract void LoadEntryPoints();

    /// <summary>
    /// The longest debug message the driver may return, or 0 when there is no debug message log.
    /// </summary>
    protected abstract int GetMaxDebugMessageLength();

    /// <summary>
    /// Fetches pending debug messages into buffer and the arrays; returns their number.
    /// </summary>
    protected abstract int FetchDebugMessages(ByteBuffer buffer, int[] lengths, int[] severities, int[] sources, int[] types);

    /// <summary>
    /// The log channel that debug messages go to.
    /// </summary>
    protected abstract LogChannel GetDebugLog();

    protected abstract string GetVersionString();

    /// <summary>
    /// Video memory in megabytes, or 0 where the API has no query for it.
    /// </summary>
    protected virtual int GetVideoMemory()
    {
        return 0;
    }

    protected override void OnReloading()
    {
        LoadEntryPoints();
    }

    /// <summary>
    /// Binds one entry point; a required one that is missing is logged and unloads the library.
    /// </summary>
    protected bool llo<T>(string name, int stackSizeInBytes, out T entryPoint, bool required)
    {
        return TryGetStdcallDelegate(name, stackSizeInBytes, out entryPoint, required);
    }

    /// <summary>
    /// A new array of count elements for a query result.
    /// </summary>
    protected int[] NewResultArray(int count)
    {
        return new int[count];
    }

    /// <summary>
    /// Starts a group of queries named by label: pending errors and messages are drained first, so
    /// that QuerySucceeded() reports on the next query only.
    /// </summary>
    protected void BeginQueries(string label)
    {
        Start(label, 0);
    }

    /// <summary>
    /// True when the driver's version is at least major.minor. The version is the first
    /// "major.minor" number in the version string, so "4.6.0 NVIDIA" and "OpenGL ES 3.2 Mesa"
    /// both parse.
    /// </summary>
    protected bool IsVersionAtLeast(int major, int minor)
    {
        string text = GetVersionString();
        if (text == null)
        {
            return false;
        }
        int i = 0;
        while (i < text.Length && !char.IsDigit(text[i]))
        {
            i++;
        }
        int versionMajor = 0;
        int versionMinor = 0;
        for (; i < text.Length && char.IsDigit(text[i]); i++)
        {
            versionMajor = versionMajor * 10 + (text[i] - '0');
        }
        if (i < text.Length && text[i] == '.')
        {
            for (i++; i < text.Length && char.IsDigit(text[i]); i++)
            {
                versionMinor = versionMinor * 10 + (text[i] - '0');
            }
        }
        return versionMajor > major || versionMajor == major && versionMinor >= minor;
    }

    /// <summary>
    /// True when the last query raised no error (the error is read and cleared).
    /// </summary>
    protected bool QuerySucceeded()
    {
        return GetLastError() == 0;
    }
}
