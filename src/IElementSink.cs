/// <summary>
/// An optioned sink that accepts an Integrator; ICanvasOps.Build takes one optionally.
/// </summary>
internal interface IElementSink : IOptioned
{
	void Accept(Integrator integrator);
}
