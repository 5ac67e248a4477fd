internal abstract partial class JobFactory<T>
{
    /// <summary>
    /// Creates a job queue that runs start on each scheduled input (same as Create).
    /// </summary>
    public static JobQueue<T> CreateQueue(
        JobStartHandler<T> start,
        string name = "unnamed-task",
        JobPriority priority = default(JobPriority),
        IContext domain = null,
        JobCompleteHandler<T> continuation = null,
        JobFailHandler<T> fault = null) =>
        Create(start, name, priority, domain, continuation, fault);
}
