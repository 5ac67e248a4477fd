/// <summary>
/// Consumes and disposes a session, skipping items the checker rejects, and unions each non-null
/// shape into one normalized result. It returns null when no shape is found.
/// </summary>
static class ShapeCollector
{
	[Releases]
	public static IVectorShape ReadShapes(this IRouteSession session, IRouteChecker checker = null)
	{
		using (session) {
			var filter = checker ?? ReadSkipFilter.ReadFilter;
			IVectorShape result = null;
			while (!session.IsResolved) {
				if (!filter.Check(session)) {
					session.IsValid();
				} else {
					IVectorShape shape;
					if ((shape = session.GetShape()) != null) {
						if (result == null) {
							result = ShapeBase.Create(shape.Anchor, null, 0);
						}
						result.Union(shape);
					}
				}
			}
			return result?.Normalize();
		}
	}
}
