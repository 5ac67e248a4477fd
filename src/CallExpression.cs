/// <summary>A function call of a configuration script: scope, prefix, function name, source range and arguments.</summary>
internal sealed partial class CallExpression : ConfigExpression
{
}
