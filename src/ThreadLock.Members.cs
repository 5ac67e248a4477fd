internal sealed partial class ThreadLock
{
    /// <summary>
    /// Enters the process-wide lock (the static Enter).
    /// </summary>
    public static void lat()
    {
        Enter(true);
    }

    /// <summary>
    /// Leaves the process-wide lock (the static Exit).
    /// </summary>
    public static void lau()
    {
        Exit(true);
    }
}
