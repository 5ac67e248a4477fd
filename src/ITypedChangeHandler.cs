/// <summary>Receives typed notifications from a <see cref="TypedChangeNotifier{T0}"/>.</summary>
internal interface ITypedChangeHandler<in T>
{
    void NotifyTyped(T value);
}
