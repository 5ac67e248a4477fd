/// <summary>
/// Builds a Signature from a source's own references plus a context collection pass.
/// </summary>
internal static class NodeExtensions
{
	public static Signature Collect(this IReferenceSource source)
	{
		ChildCollector collector = new ChildCollector(null);
		source.CollectReferences(collector);
		collector.Collect(source as ContextBase);
		return collector.Build();
	}
}
