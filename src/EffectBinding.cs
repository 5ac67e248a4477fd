[ApiId("9850744B-BAA0-417B-9D79-A45A1BBBED5F")]
sealed partial class EffectBinding : DisposableBase, IDocumentSource, INativeHandleOwner, Disposable, IDisposableResource, System.IDisposable, IStringSink
{
	[Hook]
	public void Write(string a)
	{
	}

	[Hook]
	public void WriteLine(string a)
	{
	}
	public nint NativeHandle => nativeHandle;

	public Mode2 ShaderStage => stage;

	[HotPath]
	public static Rect GetViewportBounds(nint nativeTexture, Mode2 type)
	{
		// Outside window mode or off the Windows API the result stays Rect.Empty.
		Rect result = Rect.Empty;
		if (type == Mode2.Window && PlatformInfo.IsWindowsApi)
		{
			NativeMethods.NativeRect rect;
			// A failed call falls back to a zero rectangle or origin instead of throwing.
			if (!NativeMethods.GetClientRect(nativeTexture, out rect))
			{
				rect = default(NativeMethods.NativeRect);
			}
			NativeMethods.NativePoint origin;
			if (!NativeMethods.ClientToScreen(nativeTexture, out origin))
			{
				origin = default(NativeMethods.NativePoint);
			}
			// The origin is the client area's screen position, while right and bottom come from
			// the client rectangle.
			result = Rect.FromBounds(origin.X, origin.Y, rect.Right, rect.Bottom);
		}
		return result;
	}
}
