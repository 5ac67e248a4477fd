/// <summary>A notifier that hands typed values to its handlers and observers.</summary>
internal interface ITypedNotifier<T>
{
    void AddTypedHandler(TypedCallback<T> handler);

    void RemoveTypedHandler(TypedCallback<T> handler);

    void AddTypedObserver(ITypedChangeHandler<T> observer);

    void RemoveTypedObserver(ITypedChangeHandler<T> observer);

    void NotifyTyped(T value);

    void Add(TypedCallback<T> handler) => AddTypedHandler(handler);
    void Remove(TypedCallback<T> handler) => RemoveTypedHandler(handler);
    void Add(ITypedChangeHandler<T> observer) => AddTypedObserver(observer);
    void Register(ITypedChangeHandler<T> observer) => AddTypedObserver(observer);
    void Subscribe(ITypedChangeHandler<T> observer) => AddTypedObserver(observer);
    void Remove(ITypedChangeHandler<T> observer) => RemoveTypedObserver(observer);
    void Unregister(ITypedChangeHandler<T> observer) => RemoveTypedObserver(observer);
    void Unsubscribe(ITypedChangeHandler<T> observer) => RemoveTypedObserver(observer);
}
