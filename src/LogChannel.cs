using System;

/// <summary>A named log source with its own threshold level.</summary>
internal sealed class LogChannel
{
    private readonly string name;
    private int level;

    public LogChannel(string name, int level = Logger.LevelInfo)
    {
        this.name = name;
        this.level = level;
    }

    public string Name => name;

    /// <summary>The lowest level that is written.</summary>
    public int Level
    {
        get => level;
        set => level = value;
    }

    /// <summary>Forces the static initialisation of the owner's channel field.</summary>
    public void Initialize()
    {
    }

    public void Touch()
    {
    }

    /// <summary>Writes a message at the given verbosity.</summary>
    public void Write(LogVerbosity verbosity, object message)
    {
        int level = verbosity == LogVerbosity.Error ? Logger.LevelError : verbosity == LogVerbosity.Warning ? Logger.LevelWarning : Logger.LevelInfo;
        Logger.WriteLevel(this, level, message);
    }

    public override string ToString() => name;
}
