/// <summary>
/// Read-only view of a shader's name, entry point, profile, target, source path and definition,
/// each a getter over a private field.
/// </summary>
sealed class ShaderMetadata
{
	private string name;
	private string entryPoint;
	private string profile;
	private string target;
	private string sourcePath;
	private string definition;

	public string Name => name;
	public string EntryPoint => entryPoint;
	public string Profile => profile;
	public string Target => target;
	public string SourcePath => sourcePath;
	public string Definition => definition;
}
