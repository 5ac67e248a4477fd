/*
 * Base for nodes that print themselves through WriteTo and report which nodes lie under a source
 * position. FindDeclaration first tries the whole name as a global type, then treats the namespace
 * part as a type and searches its fields, then its enum members, for the simple name.
 */
using System;

abstract class SyntaxNode : ScriptNode, CodeNode
{
	public abstract void WriteTo(CodeWriter writer, ScopedSettings settings);
	
	
	
	public static SyntaxNode FindDeclaration(string name)
	{
		if (name == null) {return null;}
		
		var v = ConfigType.LookupType(name, null, null);
		if (v != null) {return v;}
		
		v = ConfigType.LookupType(ConfigContextExtensions.NamespaceOf(name), null, null);
		if (v == null) {return null;}
		
		var s = ConfigContextExtensions.GetSimpleName(name);
		
		foreach (VariableDeclaration m in v.Fields)
		{
			if (m.Name == s) {return m;}
		}
		
		var n = v.AsEnum();
		if (n != null)
		{
			var i = n.IndexOf(s, false);
			if (i >= 0)
			{
				return n.GetMember(i);
			}
		}
		
		return null;
	}
	
	
	public virtual void CollectNodes(Point position, IMatchTest<ConfigNode> results)
	{
		if (Span.Covers(position))
		{
			results.Add(this);
		}
	}
	
	
	
	public override string ToString()
	{
		return SourceCodeExtensions.ToSourceCode(this, 100, "  ", default(FormatOptions));
	}
}
