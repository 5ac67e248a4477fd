using System.Collections.Generic;

/// <summary>Hands out one channel per name.</summary>
internal static class LogFactory
{
    private static readonly Dictionary<string, LogChannel> channels = new Dictionary<string, LogChannel>();

    public static LogChannel GetChannel(string name)
    {
        lock (channels)
        {
            LogChannel channel;
            if (!channels.TryGetValue(name, out channel))
            {
                channel = new LogChannel(name);
                channels.Add(name, channel);
            }
            return channel;
        }
    }

    public static LogChannel apub(string name) => GetChannel(name);

    public static LogChannel GetLog(string name) => GetChannel(name);

    public static LogChannel Create(string name) => GetChannel(name);

    public static LogChannel GetLogger(string name) => GetChannel(name);

    public static LogChannel Get(string name) => GetChannel(name);

    public static LogChannel Register(string name) => GetChannel(name);

    public static LogChannel GetName(string name) => GetChannel(name);

    public static LogChannel GetCategory(string name) => GetChannel(name);
}
