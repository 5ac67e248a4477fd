using System;
using System.IO;
using System.Text;

/// <summary>
/// The C# generator: writes one .cs file per type through <see cref="CSharpWriter"/>, in a folder
/// per unit, and reads the native regions ("#region Native {guid}") back out of the written files.
/// </summary>
internal sealed class ta : GeneratorBase
{
    private readonly NameProvider names = new DefaultNameProvider();

    public override NativeBlockPlacement[] ReferencedTypes
    {
        get { return new NativeBlockPlacement[] { NativeBlockPlacement.Default }; }
    }

    public override bool IsNameAllowed(string fileName)
    {
        return fileName.EndsWith(".cs", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Reports every native region of the generated files with its first line and its text.
    /// </summary>
    public override void EmitUnit(BlockHandler writer, ReportHandler report)
    {
        string root = ExecutionDirectory.Replace('\\', Path.DirectorySeparatorChar);
        if (!Directory.Exists(root))
            return;
        foreach (string file in Directory.GetFiles(root, "*.cs", SearchOption.AllDirectories))
        {
            NativeRegionParser parser = new NativeRegionParser();
            StringBuilder text = new StringBuilder();
            int lineNumber = 0;
            int startLine = 0;
            foreach (string line in File.ReadLines(file))
            {
                lineNumber++;
                switch (parser.ParseLine(line))
                {
                    case LineState.Begin:
                        text.Clear();
                        startLine = lineNumber;
                        break;
                    case LineState.Inside:
                        text.AppendLine(line);
                        break;
                    case LineState.End:
                        writer(file, startLine, parser.NativeGuid, NativeBlockPlacement.Default, text.ToString());
                        break;
                }
            }
        }
    }

    public override void Generate(GenerationContext context)
    {
        CleanOutput("*.cs", new string[0]);

        foreach (DeclarationBase e in Types)
        {
            // The parts of a partial type are written with their primary declaration.
            if (e.IsPartial)
                continue;

            string subPath = e.ContainingType.Unit.Name.GetFullName().ToString();
            string fileName = $"{ExecutionDirectory}\\{subPath.Replace(".", "\\")}\\{GetClassName(e, false)}.cs";
            EnsureDirectory(fileName);

            string text;
            using (StringWriter writer = new StringWriter())
            {
                using (SourceWriterBase markup = new CSharpWriter(writer, context))
                {
                    ConfigureEmitter(markup);
                    markup.Scope = Scope;
                    markup.Header = Scope.CreateHeader(Path.GetFileName(fileName));
                    markup.Style = this;
                    // VisitedToken makes the type write its whole file: header comment, usings and
                    // namespace, with the type inside.
                    e.Accept(markup, CSharpWriter.VisitedToken);
                }
                text = writer.ToString();
            }

            WriteOutput(fileName, text);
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
    /// C# output takes the names of the project's naming style as they are; there is nothing to
    /// check.
    /// </summary>
    public override void ValidateSettings()
    {
    }
}
