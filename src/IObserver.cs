/// <summary>
/// Receives the values a change notifier sends.
/// </summary>
internal interface IObserver
{
    void Notify(object value);
}
