/// <summary>
/// An exception that can only be built through its factory methods, because the constructor is
/// private. Create carries no error info, Create2 attaches one, and ShowStack is false.
/// </summary>
internal sealed class GraphicsException : TinmanException
{
	[Factory]
	public static GraphicsException Create(string source, string message)
	{
		return new GraphicsException(source, message, null);
	}

	[Factory]
	public static GraphicsException Create2(string source, string message, ErrorInfo error)
	{
		return new GraphicsException(source, message, error);
	}

	protected override bool ShowStack
	{
		get
		{
			return false;
		}
	}

	private GraphicsException(string source, string message, ErrorInfo error)
		: base(source, message, error)
	{
	}
}
