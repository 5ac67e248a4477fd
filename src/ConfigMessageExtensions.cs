/// <summary>
/// Turns a config message into the exception that reports it.
/// </summary>
internal static class ConfigMessageExtensions
{
    /// <summary>
    /// The exception of component carrying the message's text.
    /// </summary>
    public static TinmanException __n9cbfda62d4c52c99db7d31c5(this ConfigMessageFactory message, string component) => TinmanException.Create(component, message.Text);
}
