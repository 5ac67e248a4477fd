/// <summary>Receives typed notifications from a <see cref="TypedChangeNotifier{T0}"/>.</summary>
internal interface IHandler2<in T>
{
    void NotifyTyped(T value);
}
