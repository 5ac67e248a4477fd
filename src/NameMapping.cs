/// <summary>
/// Maps a source name to a target name.
/// </summary>
internal sealed class NameMapping
{
	/// <summary>
	/// The name in the source.
	/// </summary>
	private string sourceName;

	/// <summary>
	/// The name in the output.
	/// </summary>
	private string targetName;

	/// <summary>
	/// The owner of the name.
	/// </summary>
	private QualifiedName owner;

	public string SourceName
	{
		get
		{
			return this.sourceName;
		}
	}

	public string TargetName
	{
		get
		{
			return this.targetName;
		}
	}

	public QualifiedName Owner
	{
		get
		{
			return this.owner;
		}
	}

	/// <summary>
	/// With nothing set, all three properties return null.
	/// </summary>
	public NameMapping()
	{
	}
}
