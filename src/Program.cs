using System;
using System.Linq;

/// <summary>
/// The program's start: <c>translate PROJECT-FILE</c> parses, checks and generates every workspace
/// of a project file; <c>run SCRIPT MEMBER</c> starts the modules and runs a member of a config script.
/// </summary>
internal static class Program
{
    internal static int Main(string[] args)
    {
        if (args.Length == 2 && args[0] == "translate")
        {
            try
            {
                return Translate(args[1]);
            }
            catch (Exception e) when (e is TinmanException || e is System.Xml.XmlException || e is System.IO.IOException || e is AggregateException)
            {
                // Sources are parsed in parallel, so their failures come wrapped: a file that is no
                // source, or the parser grammar's missing licence key, which the other threads then
                // meet as the failed grammar singleton's repeat report. Each failure is told once.
                var causes = e is AggregateException all ? all.Flatten().InnerExceptions : (System.Collections.Generic.IEnumerable<Exception>)new[] { e };
                foreach (string message in causes.Select(x => x.Message).Distinct())
                    Console.Error.WriteLine(message);
                return 1;
            }
        }
        if (args.Length == 3 && args[0] == "run")
        {
            // The top module registers the others through its dependencies; StartAll requires the
            // licence key and throws the licence's own error without one.
            TinmanModule top = ResourcePackage.Instance;
            try
            {
                TinmanModule.StartAll();
            }
            catch (LicenceException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            return Run(args[1], args[2]);
        }
        Console.Error.WriteLine("usage: translate PROJECT-FILE | run SCRIPT MEMBER");
        return 2;
    }

    /// <summary>
    /// Runs the translator over each workspace and prints its diagnostics; 1 where one is an error.
    /// </summary>
    internal static int Translate(string projectPath)
    {
        var projectFile = new ProjectFile();
        projectFile.LoadFile(FilePath.Parse(System.IO.Path.GetFullPath(projectPath)));
        var wordLists = new NamingWordLists(projectFile);
        int exitCode = 0;
        foreach (Workspace workspace in projectFile.Projects)
        {
            ProjectBuilder session = wordLists.CreateSession(workspace);
            // A source that doesn't parse leaves the model unloaded: its messages are told instead.
            ConfigState parsed = session.RunSourceParsing();
            if (!parsed.IsSuccess)
            {
                foreach (Diagnostic2 message in parsed.Diagnostics)
                    Console.Error.WriteLine(message);
                exitCode = 1;
                continue;
            }
            DiagnosticCollector diagnostics = session.Validate(true);
            Console.Write(diagnostics.ToString());
            if (diagnostics.CountResults(DiagnosticSeverity.Fatal, DiagnosticSeverity.Error) > 0)
            {
                exitCode = 1;
                continue;
            }
            foreach (BuildTarget target in workspace.Targets)
                session.Generate(target);
        }
        return exitCode;
    }

    /// <summary>
    /// Evaluates a member of a config script (modules started) and builds its object through the
    /// configurator of its class type; an operation is run, any other value is printed. The config
    /// grammar and the constraints of the class types are parsed with a grammar that the licence
    /// unlocks, so this path needs the key too.
    /// </summary>
    internal static int Run(string scriptPath, string member)
    {
        FilePath path = FilePath.Parse(System.IO.Path.GetFullPath(scriptPath));
        NameNormalizer script = NameNormalizer.LoadText(path.ReadAllText(), path);
        ConfigValue value = script.GetMember(member).ResolvedValue;
        ClassType type = value.ValueType.AsClassType();
        Drawing operation = type != null && type.Configurator != null ? value.Configure() as Drawing : null;
        if (operation == null)
        {
            Console.WriteLine(value.ToString());
            return 0;
        }
        return Run(operation);
    }

    /// <summary>
    /// Executes an operation and prints its progress and error; 1 where it reports an error.
    /// </summary>
    internal static int Run(Drawing operation)
    {
        using (operation)
        using (var progress = new ProgressCounter())
        {
            operation.Execute(progress);
            Pair<long, long> counts = progress.Counts;
            Console.WriteLine(operation.Name + ": " + counts.First + " / " + counts.Second);
            ErrorInfo error = progress.TakeError();
            if (error == null)
                return 0;
            Console.Error.WriteLine(error.ToString());
            return 1;
        }
    }
}
