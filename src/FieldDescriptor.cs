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
	public static void SaveDocument(this IDocumentNode a, RenderContext b)
	{
		// Nothing is drawn or marked when the node's data is empty.
		var x = a.Data;
		if (x.IsEmpty) return;
		
		// Pending work is processed before the viewport is set to the node's data, and the node is
		// marked before loads are completed.
		b.ProcessPending();
		b.Viewport = x;
		
		a.Mark(b);
		b.CompleteLoads();
	}
	
	/// <summary>
	/// Hilfsfunktion um die Projekt-Settings zu laden.
	/// </summary>
	/// <remarks>
	/// Ist <paramref name="b"/> leer, wird "Settings.json" verwendet.
	/// </remarks>
	public static FilePath LoadSettings(this IDocumentNode a, string b = null)
	{
		// Returns null when the node has no location; otherwise the file name falls back to
		// "Settings.json" when b is empty.
		FilePath x;
		if((x = a.Location) == null) return null;

		x = x.Combine(StringUtil.IfEmpty(b, "Settings.json", true));
	    if(!PathExtensions.IsFile(x)) return null;
		
		// The parsed file content is handed to the node's LoadState, and the method returns the
		// parent of the settings path.
		var widget = ArrayBuilder.Parse(PathExtensions.ReadAllText(x, null, false));
		a.LoadState(widget);
	    return x.Parent();
	}
	
	/// <summary>
	/// Saves the node's state through SaveState into "Settings.json", or into b when given, next to
	/// the node's location, and creates the parent directory first; returns null when the node has
	/// no location.
	/// </summary>
	public static FilePath SaveSettings(this IDocumentNode a, string b = null)
	{
		FilePath x;
		if((x = a.Location) == null) return null;
		
		var widget = new ArrayBuilder();
		a.SaveState(widget);
		
	    x = x.Combine(StringUtil.IfEmpty(b, "Settings.json", true));
	    PathExtensions.WriteAllText(PathExtensions.CreateParentDirectory(x), widget.ToString(), null, false);
	    return x.Parent();
	}
	
	#endregion
}
