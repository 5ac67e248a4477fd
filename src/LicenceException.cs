/// <summary>
/// Licence failure whose stack trace is always hidden.
/// </summary>
internal sealed class LicenceException : TinmanException
{
internal LicenceException(string source, string message) : base(source, message, null) {}
protected override bool ShowStack { get { return false; } }
}
