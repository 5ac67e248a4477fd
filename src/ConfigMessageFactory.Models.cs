internal partial class ConfigMessageFactory
{
    /// <summary>The message for data that is not available, such as a file that does not exist.</summary>
    public static ConfigMessageFactory NotAvailable()
    {
        return new ConfigMessageFactory("Data is not available.", ConfigMessageKind.Error);
    }
}
