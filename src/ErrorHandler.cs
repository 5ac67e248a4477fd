/// <summary>
/// Receives the errors reported through TinmanException.Report: the component and the message.
/// </summary>
internal delegate void ErrorHandler(string component, string message);
