using System;

/// <summary>
/// Writes messages of a channel to the standard error stream when the level reaches the channel's
/// threshold. The one-argument overloads tell whether a level is enabled.
/// </summary>
internal static class Logger
{
    public const int LevelTrace = 0;
    public const int LevelDebug = 1;
    public const int LevelInfo = 2;
    public const int LevelWarning = 3;
    public const int LevelError = 4;

    private static readonly string[] levelNames = { "TRACE", "DEBUG", "INFO", "WARN", "ERROR" };
    private static readonly object sync = new object();

    public static bool IsLevelEnabled(LogChannel channel, int level) => channel != null && level >= channel.Level;

    public static void WriteLevel(LogChannel channel, int level, object message)
    {
        if (!IsLevelEnabled(channel, level))
        {
            return;
        }
        string text;
        TinmanException tinman;
        if ((tinman = message as TinmanException) != null)
        {
            text = tinman.ToString();
        }
        else
        {
            text = message == null ? string.Empty : message.ToString();
        }
        lock (sync)
        {
            Console.Error.WriteLine("[" + levelNames[level] + "] " + channel.Name + ": " + text);
        }
    }

    public static bool IsEnabled(LogChannel channel) => IsLevelEnabled(channel, LevelInfo);
    public static bool IsLogging(LogChannel channel) => IsLevelEnabled(channel, LevelInfo);
    public static bool CheckVerbosityAbove(LogChannel channel) => IsLevelEnabled(channel, LevelDebug);
    public static bool IsAssertOn(LogChannel channel) => IsLevelEnabled(channel, LevelError);

    public static bool Trace(LogChannel channel) => IsLevelEnabled(channel, LevelTrace);
    public static void Trace(LogChannel channel, object message) => WriteLevel(channel, LevelTrace, message);

    public static bool Debug(LogChannel channel) => IsLevelEnabled(channel, LevelDebug);
    public static void Debug(LogChannel channel, object message) => WriteLevel(channel, LevelDebug, message);
    public static bool IsDebug(LogChannel channel) => IsLevelEnabled(channel, LevelDebug);
    public static bool IsDebugEnabled(LogChannel channel) => IsLevelEnabled(channel, LevelDebug);
    public static bool LogDebug(LogChannel channel) => IsLevelEnabled(channel, LevelDebug);
    public static void LogDebug(LogChannel channel, object message) => WriteLevel(channel, LevelDebug, message);
    public static bool mpd(LogChannel channel) => IsLevelEnabled(channel, LevelDebug);
    public static void mpd(LogChannel channel, object message) => WriteLevel(channel, LevelDebug, message);

    public static bool Info(LogChannel channel) => IsLevelEnabled(channel, LevelInfo);
    public static void Info(LogChannel channel, object message) => WriteLevel(channel, LevelInfo, message);
    public static bool IsInfo(LogChannel channel) => IsLevelEnabled(channel, LevelInfo);
    public static bool IsInfoEnabled(LogChannel channel) => IsLevelEnabled(channel, LevelInfo);
    public static void Say(LogChannel channel, object message) => WriteLevel(channel, LevelInfo, message);
    public static void Write(LogChannel channel, object message) => WriteLevel(channel, LevelInfo, message);
    public static bool mpb(LogChannel channel) => IsLevelEnabled(channel, LevelInfo);
    public static void mpb(LogChannel channel, object message) => WriteLevel(channel, LevelInfo, message);

    public static bool Warn(LogChannel channel) => IsLevelEnabled(channel, LevelWarning);
    public static void Warn(LogChannel channel, object message) => WriteLevel(channel, LevelWarning, message);
    public static bool Warning(LogChannel channel) => IsLevelEnabled(channel, LevelWarning);
    public static void Warning(LogChannel channel, object message) => WriteLevel(channel, LevelWarning, message);
    public static bool IsWarning(LogChannel channel) => IsLevelEnabled(channel, LevelWarning);
    public static bool IsWarnEnabled(LogChannel channel) => IsLevelEnabled(channel, LevelWarning);
    public static bool IsWarningEnabled(LogChannel channel) => IsLevelEnabled(channel, LevelWarning);
    public static bool CanWarn(LogChannel channel) => IsLevelEnabled(channel, LevelWarning);
    public static bool LogWarning(LogChannel channel) => IsLevelEnabled(channel, LevelWarning);
    public static void LogWarning(LogChannel channel, object message) => WriteLevel(channel, LevelWarning, message);
    public static void LogWarning(LogChannel channel, object message, Exception error) => WriteLevel(channel, LevelWarning, error == null ? message : message + Environment.NewLine + error);
    public static bool moz(LogChannel channel) => IsLevelEnabled(channel, LevelWarning);
    public static void moz(LogChannel channel, object message) => WriteLevel(channel, LevelWarning, message);

    public static bool Error(LogChannel channel) => IsLevelEnabled(channel, LevelError);
    public static void Error(LogChannel channel, object message) => WriteLevel(channel, LevelError, message);
    public static void Error(LogChannel channel, object message, Exception error) => WriteLevel(channel, LevelError, error == null ? message : message + Environment.NewLine + error);
    public static bool IsError(LogChannel channel) => IsLevelEnabled(channel, LevelError);
    public static bool IsErrorEnabled(LogChannel channel) => IsLevelEnabled(channel, LevelError);
    public static void LogError(LogChannel channel, object message) => WriteLevel(channel, LevelError, message);
    public static void LogException(LogChannel channel, object message) => WriteLevel(channel, LevelError, message);
    public static void Log(LogChannel channel, object message) => WriteLevel(channel, LevelError, message);
    public static void Exception(LogChannel channel, object message) => WriteLevel(channel, LevelError, message);
    public static void ErrorDetails(LogChannel channel, object message) => WriteLevel(channel, LevelError, message);
    public static void Report(LogChannel channel, object message) => WriteLevel(channel, LevelError, message);
    public static void AssertFailed(LogChannel channel, object message) => WriteLevel(channel, LevelError, message);
    public static bool ReportError(LogChannel channel) => IsLevelEnabled(channel, LevelError);
    public static void ReportError(LogChannel channel, object message) => WriteLevel(channel, LevelError, message);
}
