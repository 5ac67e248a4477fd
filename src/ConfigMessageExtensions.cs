/// <summary>
/// Turns a config message into the exception that reports it.
/// </summary>
internal static class ConfigMessageExtensions
{
    /// <summary>
    /// The exception of component carrying the message's text.
    /// </summary>
    public static TinmanException CreateException(this ConfigMessageFactory message, string component) => TinmanException.Create(component, message.Text);
}
