/// <summary>
/// A change handler; it gets the value passed to the notifier.
/// </summary>
internal delegate void Callback2(object value);
