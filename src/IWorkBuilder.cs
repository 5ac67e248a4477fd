/// <summary>A function run on the task pool, one input to one result (see <see cref="WorkFactory{T0,T1}"/>).</summary>
internal interface IWorkBuilder<T0, T1>
{
    JobPriority Priority { get; }

    T1 Evaluate(T0 input);

    WorkQueue<T0, T1> CreateQueue(bool enabled = true, bool preserveOrder = false, int maxPending = 16);

    TaskItemResult<T1> Submit(T0 input, IContext context = null, JobCompleteHandler<T0> onCompleted = null, JobFailHandler<T0> onFailed = null);

    TaskItemResult<T1> Start(T0 input, IContext context, JobCompleteHandler<T0> onCompleted, JobFailHandler<T0> onFailed) =>
        Submit(input, context, onCompleted, onFailed);

    WorkQueue<T0, T1> Start(bool enabled, bool preserveOrder, int maxPending) => CreateQueue(enabled, preserveOrder, maxPending);

    WorkQueue<T0, T1> Build(bool enabled, bool preserveOrder, int maxPending) => CreateQueue(enabled, preserveOrder, maxPending);
}
