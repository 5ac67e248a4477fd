using System;

/// <summary>
/// A named message of a log channel, with its verbosity and a format whose {0} takes the
/// argument.
/// </summary>
internal sealed class LogMessage
{
    private readonly LogChannel channel;
    private readonly string name;
    private readonly LogVerbosity verbosity;
    private readonly string format;

    internal LogMessage(LogChannel channel, string name, LogVerbosity verbosity, string format)
    {
        this.channel = channel;
        this.name = name;
        this.verbosity = verbosity;
        this.format = format;
    }

    public string Name
    {
        get { return name; }
    }

    /// <summary>
    /// Forces the static initialisation of the owner's message field.
    /// </summary>
    public void Initialize()
    {
    }

    /// <summary>
    /// Writes the message with its argument to the channel.
    /// </summary>
    public void Write(object argument)
    {
        channel.Write(verbosity, string.Format(format, argument));
    }
}

internal static class LogMessageExtensions
{
    /// <summary>
    /// Defines a message of the channel.
    /// </summary>
    public static LogMessage DefineMessage(this LogChannel channel, string name, LogVerbosity verbosity, string format)
    {
        return new LogMessage(channel, name, verbosity, format);
    }
}
