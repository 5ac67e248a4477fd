using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[CollectionDefinition("Console", DisableParallelization = true)]
public class ConsoleCollection
{
}

[Collection("Console")]
public class TranslateTests
{
    /// <summary>Copies examples/hello to a temp folder; returns the project file's path.</summary>
    private static string CopyExample()
    {
        DirectoryInfo root = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(root.FullName, "examples", "hello")))
            root = root.Parent;
        string source = Path.Combine(root.FullName, "examples", "hello");
        string target = Directory.CreateTempSubdirectory().FullName;
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(target, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        return Path.Combine(target, "hello.xml");
    }

    private static (int, string) Translate(string project)
    {
        TextWriter error = Console.Error;
        var captured = new StringWriter();
        Console.SetError(captured);
        try
        {
            return (Program.Main(new[] { "translate", project }), captured.ToString());
        }
        finally
        {
            Console.SetError(error);
        }
    }

    [Fact]
    public void Translate_Example_LoadsTheProjectAndStopsAtTheParserLicence()
    {
        // The C# grammar is unlocked by the licence key; without one the run ends with its error.
        // The grammar's singleton tells that error once per process (a later try gets its repeat
        // report), so the program runs on its own, parsing eight sources in parallel.
        string project = CopyExample();
        string greeter = Path.Combine(Path.GetDirectoryName(project), "src", "Greeter.cs");
        for (int i = 1; i < 8; i++)
            File.WriteAllText(greeter.Replace("Greeter", "Greeter" + i), File.ReadAllText(greeter).Replace("Greeter", "Greeter" + i));
        var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { RedirectStandardError = true };
        foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Translator.dll"), "translate", project })
            start.ArgumentList.Add(arg);
        using Process run = Process.Start(start);
        string error = run.StandardError.ReadToEnd();
        run.WaitForExit();

        Assert.Equal(1, run.ExitCode);
        Assert.Contains("No licence key to unlock domain 'solvedex_3d'.", error);
    }

    [Fact]
    public void Translate_ReportsAFileThatIsNoSource_AndABadTargetLanguage()
    {
        string project = CopyExample();
        string sources = Path.Combine(Path.GetDirectoryName(project), "src");
        File.Delete(Path.Combine(sources, "Greeter.cs"));
        File.WriteAllText(Path.Combine(sources, "notes.txt"), "not a source");
        (int code, string error) = Translate(project);
        Assert.Equal(1, code);
        Assert.Contains("Unknown input source file: notes.txt", error);

        File.WriteAllText(project, File.ReadAllText(project).Replace("language=\"CPP\"", "language=\"cpp\""));
        (code, error) = Translate(project);
        Assert.Equal(1, code);
        Assert.Contains("Invalid value for <target language = ? />: cpp", error);
    }
}
