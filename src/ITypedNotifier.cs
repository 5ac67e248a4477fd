/// <summary>A notifier that hands typed values to its handlers and observers.</summary>
internal interface ITypedNotifier<T>
{
    void AddTypedHandler(TypedCallback<T> handler);

    void RemoveTypedHandler(TypedCallback<T> handler);

    void AddTypedObserver(IHandler2<T> observer);

    void RemoveTypedObserver(IHandler2<T> observer);

    void NotifyTyped(T value);

    void Add(TypedCallback<T> handler) => AddTypedHandler(handler);
    void Remove(TypedCallback<T> handler) => RemoveTypedHandler(handler);
    void Add(IHandler2<T> observer) => AddTypedObserver(observer);
    void Register(IHandler2<T> observer) => AddTypedObserver(observer);
    void Subscribe(IHandler2<T> observer) => AddTypedObserver(observer);
    void Remove(IHandler2<T> observer) => RemoveTypedObserver(observer);
    void Unregister(IHandler2<T> observer) => RemoveTypedObserver(observer);
    void Unsubscribe(IHandler2<T> observer) => RemoveTypedObserver(observer);
}
