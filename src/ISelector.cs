/// <summary>
/// A selector with an Index whose Render simply forwards to Update.
/// </summary>
internal interface ISelector : ISelectorSource, IOptioned, IFactory
{
	int Index { get; }

	void Update(RenderTarget target, ColorBuffer buffer);

	void Render(RenderTarget target, ColorBuffer buffer) => Update(target, buffer);
}
