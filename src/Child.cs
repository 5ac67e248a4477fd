/// <summary>A child slot of the semantic model (a reference or a persisted object).</summary>
internal interface Child
{
}
