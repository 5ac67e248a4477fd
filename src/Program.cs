using System;

/// <summary>
/// The program's start: <c>translate PROJECT-FILE</c> parses, checks and generates every workspace
/// of a project file.
/// </summary>
internal static class Program
{
    internal static int Main(string[] args)
    {
        if (args.Length == 2 && args[0] == "translate")
            return Translate(args[1]);
        Console.Error.WriteLine("usage: translate PROJECT-FILE");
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
            session.RunSourceParsing();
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
}
