/// <summary>A node that opens a scope of texture and shader resources.</summary>
internal interface IScopeNode
{
}
