/// <summary>A message collected while checking or parsing (configuration messages, parse failures).</summary>
internal interface Diagnostic2
{
}
