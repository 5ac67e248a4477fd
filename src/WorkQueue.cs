/// <summary>Inputs queued for an <see cref="IWorkBuilder{T0,T1}"/> and their results, taken in turn.</summary>
internal interface WorkQueue<T0, T1>
{
    bool IsEmpty { get; }

    bool IsFull { get; }

    bool HasReadyItem { get; }

    IWorkBuilder<T0, T1> Factory { get; }

    void Add(T0 input);

    /// <summary>Waits for the next result and returns it.</summary>
    T1 Take();

    /// <summary>Waits until every queued input is done.</summary>
    void Drain();

    void Enqueue(T0 input) => Add(input);
    void Insert(T0 input) => Add(input);
    T1 Dequeue() => Take();
    void Complete() => Drain();
    bool HasRemaining => HasReadyItem;
    T1 Collect() => Take();
    void Flush() => Drain();
    bool HasResults => HasReadyItem;
    bool IsIdle => IsEmpty;
    bool IsBusy => IsFull;
    /// <summary>The settings of the function behind the queue, such as the domain its work runs in.</summary>
    WorkOptions Options => new WorkOptions((NamedSubject)Factory);
}
