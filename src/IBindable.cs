/// <summary>
/// Binds to an IPanel through Bind; Unbind takes no argument.
/// </summary>
internal interface IBindable
{
	void Bind(IPanel panel);

	void Unbind();
}
