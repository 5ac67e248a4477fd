/// <summary>
/// A typed change handler; it gets the value passed to the notifier.
/// </summary>
internal delegate void TypedCallback<in T>(T value);
