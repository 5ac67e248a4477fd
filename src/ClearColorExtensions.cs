/// <summary>
/// Passes a colour to SetColor through a cast to IDrawable, which throws for any other writer; the
/// three-component form passes 0 as the fourth channel.
/// </summary>
internal static class ClearColorExtensions
{
	[MemberTag]
	public static void SetClearColor(this IVertexElementWriter writer, Vector32 color)
	{
		((IDrawable)writer).SetColor(color.X, color.Y, color.Z, 0f);
	}

	[MemberTag]
	public static void SetClearColor(this IVertexElementWriter writer, FloatVector4 color)
	{
		((IDrawable)writer).SetColor(color.X, color.Y, color.Z, color.W);
	}
}
