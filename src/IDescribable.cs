/// <summary>An object that can describe itself in diagnostics.</summary>
internal interface IDescribable
{
}
