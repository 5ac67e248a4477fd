/// <summary>
/// Immutable description of one field: its name, transition kind, and an optional default value and
/// hint, both null when not given.
/// </summary>
internal sealed class FieldDescriptor
{
	public readonly string Name;
	public readonly TransitionKind Kind;
	public readonly object DefaultValue;
	public readonly object Hint;

	public FieldDescriptor(string name, TransitionKind kind, object defaultValue = null, object hint = null)
	{
		Name = name;
		Kind = kind;
		DefaultValue = defaultValue;
		Hint = hint;
	}
}

internal static class SettingsExtensions
{
	#region Hilfsfunktionen

	/// <summary>
	/// Hilfsfunktion um den Knoten über den Kontext auszugeben.
	/// </summary>
	public static void SaveDocument(this IDocumentNode node, RenderContext context)
	{
		// Nothing is drawn or marked when the node's data is empty.
		var data = node.Data;
		if (data.IsEmpty) return;
		
		// Pending work is processed before the viewport is set to the node's data, and the node is
		// marked before loads are completed.
		context.ProcessPending();
		context.Viewport = data;
		
		node.Mark(context);
		context.CompleteLoads();
	}
	
	/// <summary>
	/// Hilfsfunktion um die Projekt-Settings zu laden.
	/// </summary>
	/// <remarks>
	/// Ist <paramref name="fileName"/> leer, wird "Settings.json" verwendet.
	/// </remarks>
	public static FilePath LoadSettings(this IDocumentNode node, string fileName = null)
	{
		// Returns null when the node has no location; otherwise the file name falls back to
		// "Settings.json" when fileName is empty.
		FilePath path;
		if((path = node.Location) == null) return null;

		path = path.Combine(StringUtil.IfEmpty(fileName, "Settings.json", true));
	    if(!PathExtensions.IsFile(path)) return null;
		
		// The parsed file content is handed to the node's LoadState, and the method returns the
		// parent of the settings path.
		var widget = ArrayBuilder.Parse(PathExtensions.ReadAllText(path, null, false));
		node.LoadState(widget);
	    return path.Parent();
	}
	
	/// <summary>
	/// Saves the node's state through SaveState into "Settings.json", or into fileName when given, next to
	/// the node's location, and creates the parent directory first; returns null when the node has
	/// no location.
	/// </summary>
	public static FilePath SaveSettings(this IDocumentNode node, string fileName = null)
	{
		FilePath path;
		if((path = node.Location) == null) return null;
		
		var widget = new ArrayBuilder();
		node.SaveState(widget);
		
	    path = path.Combine(StringUtil.IfEmpty(fileName, "Settings.json", true));
	    PathExtensions.WriteAllText(PathExtensions.CreateParentDirectory(path), widget.ToString(), null, false);
	    return path.Parent();
	}
	
	#endregion
}
