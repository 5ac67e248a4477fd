using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// The C++ generator. Every declaration gets a header (<see cref="CodexHeaderWriter"/>, ".h");
/// classes, structs and interfaces also get a definitions file (<see cref="CppHeaderWriter"/>),
/// ".hpp" for a generic type, ".cpp" otherwise. Files go to one folder per namespace part below the
/// project's target namespace; with internals split off, non-public declarations go to an
/// "__internals__" subfolder. Hand-written files may sit beside the generated ones: they are
/// never deleted, and <see cref="IsNameAllowed"/> tells them apart.
/// </summary>
internal sealed class ElementFilter : GeneratorBase, NameProvider
{
    private const string InternalsFolder = "__internals__";

    private readonly NameProvider names = new DefaultNameProvider();

    public override NativeBlockPlacement[] ReferencedTypes
    {
        get { return new NativeBlockPlacement[] { NativeBlockPlacement.Default, NativeBlockPlacement.Declaration, NativeBlockPlacement.ClassBody, NativeBlockPlacement.FilePrologue }; }
    }

    /// <summary>
    /// With internals split off, headers of non-public types are included from the internals folder.
    /// </summary>
    public bool UsesInternalsFolder => SplitsInternals;

    /// <summary>
    /// True for a declaration that gets generated files: not the secondary part of a partial type
    /// and not a static class holding extension methods only.
    /// </summary>
    public static bool IsGenerated(DeclarationBase item)
    {
        return !item.IsPartial && !item.AllMethodsFlagged;
    }

    /// <summary>
    /// True for a declaration that also gets a definitions file: a class (but not one marked
    /// special, which gets a header only), a struct or an interface.
    /// </summary>
    public static bool HasDefinitionsFile(DeclarationBase item)
    {
        return IsGenerated(item) && (item is ClassSymbol2 && !item.IsMarkedSpecial || item is StructDeclaration || item is AnnotatedNode);
    }

    /// <summary>
    /// True for a type whose header takes part in the include graph.
    /// </summary>
    public static bool IsIncluded(DeclarationBase type) => IsGenerated(type);

    /// <summary>
    /// True for a type that has a definitions file; for a generic type that is its template header.
    /// </summary>
    public static bool Matches(DeclarationBase type) => HasDefinitionsFile(type);

    /// <summary>
    /// True for a member that the definitions file defines: not an extension method (written with
    /// its type), not abstract (nothing to define), and not a generic method of a non-generic
    /// owner (its body stays inline in the header).
    /// </summary>
    public static bool IsEmittable(Symbol symbol)
    {
        if (symbol.IsDelegated || symbol.IsAbstract)
            return false;
        ClassSymbol3 method = symbol as ClassSymbol3;
        return method == null || !method.HasTypeParameters || method.RequiredOwner.HasChildren;
    }

    /// <summary>
    /// The header of a declaration; relative to the output folder when <paramref name="relative"/>
    /// is set, else full.
    /// </summary>
    public FilePath HeaderPath(DeclarationBase item, bool relative)
    {
        return GetPath(item, ".h", relative);
    }

    /// <summary>
    /// The definitions file of a declaration; relative to the output folder when
    /// <paramref name="relative"/> is set, else full.
    /// </summary>
    public FilePath DefinitionsPath(DeclarationBase item, bool relative)
    {
        return GetPath(item, item.HasChildren ? ".hpp" : ".cpp", relative);
    }

    /// <summary>
    /// True for a file this generator writes; a relative name is taken from the output folder.
    /// </summary>
    public override bool IsNameAllowed(string fileName)
    {
        string full = FullPath(fileName);
        foreach (DeclarationBase item in Types)
        {
            if (!IsGenerated(item))
                continue;
            if (PathEquals(FullPath(HeaderPath(item, true).ToString()), full))
                return true;
            if (HasDefinitionsFile(item) && PathEquals(FullPath(DefinitionsPath(item, true).ToString()), full))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Reports the native blocks of the generated files: NATIVE_REGION blocks as Default and
    /// NATIVE_INCLUDE blocks as Include; NATIVE_BLOCK blocks are Declaration blocks in a definitions
    /// file, and in a header the file prologue for the first block of an id, class body after it.
    /// </summary>
    public override void EmitUnit(BlockHandler writer, ReportHandler report)
    {
        string root = FullPath("");
        if (!Directory.Exists(root))
            return;
        foreach (string file in Directory.GetFiles(root, "*.*", SearchOption.AllDirectories))
        {
            bool header = file.EndsWith(".h", StringComparison.OrdinalIgnoreCase);
            if (!header && !file.EndsWith(".hpp", StringComparison.OrdinalIgnoreCase) && !file.EndsWith(".cpp", StringComparison.OrdinalIgnoreCase))
                continue;
            HashSet<Guid> seen = new HashSet<Guid>();
            StringBuilder text = new StringBuilder();
            string endMarker = null;
            NativeBlockPlacement kind = NativeBlockPlacement.Default;
            Guid id = Guid.Empty;
            int lineNumber = 0, startLine = 0;
            foreach (string line in File.ReadLines(file))
            {
                lineNumber++;
                string trimmed = line.Trim();
                if (endMarker == null)
                {
                    string name;
                    if (!TryParseMarker(trimmed, "_BEGIN", out name, out id))
                        continue;
                    if (name == "NATIVE_REGION")
                        kind = NativeBlockPlacement.Default;
                    else if (name == "NATIVE_INCLUDE")
                        kind = NativeBlockPlacement.Include;
                    else if (name == "NATIVE_BLOCK")
                        kind = !header ? NativeBlockPlacement.Declaration : seen.Add(id) ? NativeBlockPlacement.FilePrologue : NativeBlockPlacement.ClassBody;
                    else
                        continue;
                    endMarker = name + "_END";
                    startLine = lineNumber;
                    text.Clear();
                }
                else
                {
                    string name;
                    Guid endId;
                    if (TryParseMarker(trimmed, "_END", out name, out endId) && name + "_END" == endMarker && endId == id)
                    {
                        writer(file, startLine, id, kind, text.ToString());
                        endMarker = null;
                    }
                    else
                        text.AppendLine(line);
                }
            }
        }
    }

    public override void Generate(GenerationContext context)
    {
        WriterCache cache = new WriterCache(null, this);
        string includeName = TargetNamespace == null || TargetNamespace.Depth == 0 ? Scope.ProjectName : TargetNamespace.JoinWith("/");
        foreach (DeclarationBase item in Types)
        {
            if (!IsGenerated(item))
                continue;
            WriteFile(HeaderPath(item, false).ToString(), context, includeName, false, item, cache);
            if (HasDefinitionsFile(item))
                WriteFile(DefinitionsPath(item, false).ToString(), context, includeName, true, item, cache);
        }
        FinishOutput();
    }

    public override string GetFieldName(Symbol field)
    {
        return names.GetFieldName(field);
    }

    public override string GetMemberName(ParameterDeclaration member)
    {
        return names.GetMemberName(member);
    }

    public override string GetClassName(DeclarationBase declaration, bool useQualifiers = false)
    {
        return names.GetClassName(declaration, useQualifiers);
    }

    /// <summary>
    /// C++ output takes the names of the project's naming style as they are; there is nothing to
    /// check.
    /// </summary>
    public override void ValidateSettings()
    {
    }

    /// <summary>
    /// Writes the header or, with <paramref name="definitions"/> set, the definitions file of a
    /// declaration.
    /// </summary>
    private void WriteFile(string fileName, GenerationContext context, string includeName, bool definitions, DeclarationBase declaration, WriterCache cache)
    {
        EnsureDirectory(fileName);
        StringWriter writer = new StringWriter();
        using (CppWriterBase markup = definitions ? new CppHeaderWriter(writer, context, includeName) : new CodexHeaderWriter(writer, context, includeName))
        {
            ConfigureEmitter(markup);
            markup.Scope = Scope;
            markup.Header = Scope.CreateHeader(Path.GetFileName(fileName.Replace('\\', '/')));
            markup.Style = this;
            markup.CurrentScope = cache;
            markup.EmitApiMacro = true;
            // The writer is disposed before ToString, so its pending text is flushed.
            declaration.Accept(markup, null);
        }
        WriteOutput(fileName, writer.ToString());
    }

    /// <summary>
    /// The file of a declaration: one folder per namespace part below the target namespace, the
    /// internals folder for a split-off non-public type, then the type name and extension.
    /// </summary>
    private FilePath GetPath(DeclarationBase item, string extension, bool relative)
    {
        Context space = item.ContainingType.Names.aidf;
        int start = TargetNamespace == null || !space.Includes(TargetNamespace) ? 0 : TargetNamespace.Depth;
        StringBuilder path = new StringBuilder();
        if (space.Depth > start)
            path.Append(space.SubName(start, space.Depth - start).JoinWith("/")).Append('/');
        if (UsesInternalsFolder && InternalsHelper.IsInternal(item))
            path.Append(InternalsFolder).Append('/');
        path.Append(GetTypeName(item)).Append(extension);
        FilePath file = FilePath.ParseText(path.ToString());
        return relative ? file : FilePath.ParseText(OutputFolder).AppendPath(file);
    }

    private string GetTypeName(DeclarationBase item) => ((NameProvider)this).GetTypeName(item, false);

    private string FullPath(string fileName)
    {
        return Path.GetFullPath(Path.Combine(OutputFolder.Replace('\\', '/'), fileName.Replace('\\', '/')));
    }

    private static bool PathEquals(string a, string b)
    {
        return string.Equals(a, b, Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
    }

    /// <summary>
    /// Reads a marker line such as NATIVE_BLOCK_BEGIN ("guid"): the marker name before the suffix
    /// and the id.
    /// </summary>
    private static bool TryParseMarker(string line, string suffix, out string name, out Guid id)
    {
        name = null;
        id = Guid.Empty;
        int open = line.IndexOf("(\"", StringComparison.Ordinal);
        int close = line.LastIndexOf("\")", StringComparison.Ordinal);
        if (open < 0 || close <= open)
            return false;
        string head = line.Substring(0, open).TrimEnd();
        if (!head.StartsWith("NATIVE_", StringComparison.Ordinal) || !head.EndsWith(suffix, StringComparison.Ordinal))
            return false;
        name = head.Substring(0, head.Length - suffix.Length);
        return Guid.TryParse(line.Substring(open + 2, close - open - 2), out id);
    }
}
