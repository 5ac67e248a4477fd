/// <summary>A job definition that queues inputs on the task pool (see <see cref="JobFactory{T}"/>).</summary>
internal interface JobQueue<T>
{
    /// <summary>Queues the input and returns its task item.</summary>
    TaskItemVoid Schedule(T input, IContext context = null, JobCompleteHandler<T> onComplete = null, JobFailHandler<T> onFail = null);

    /// <summary>Queues the input; nobody waits for the item.</summary>
    void Start(T input, IContext context = null, JobCompleteHandler<T> onComplete = null, JobFailHandler<T> onFail = null);

    TaskItemVoid Enqueue(T input, IContext context, JobCompleteHandler<T> onComplete, JobFailHandler<T> onFail) =>
        Schedule(input, context, onComplete, onFail);

    TaskItemVoid Run(T input, IContext context, JobCompleteHandler<T> onComplete, JobFailHandler<T> onFail) =>
        Schedule(input, context, onComplete, onFail);
}
