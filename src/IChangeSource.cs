/// <summary>Input-driven state that follows a visitor (the keys and buttons held) and may still be changing.</summary>
internal interface IChangeSource
{
    bool IsPending { get; }

    void Connect(IDispatchVisitor visitor);

    void Notify();
}
