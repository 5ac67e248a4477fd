using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Xunit;

// The code's registries and trackers (ReferenceTracker.Instance, the module list) are process-wide,
// so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RunTests
{
    // Without the product's key in the environment the command ends with the licence's own error.
    [Fact]
    public void RunWithoutLicenceKeyFails()
    {
        TextWriter error = Console.Error;
        var text = new StringWriter();
        Console.SetError(text);
        try
        {
            Assert.Equal(1, Program.Main(new[] { "run", "none.cfg", "job" }));
        }
        finally
        {
            Console.SetError(error);
        }
        Assert.Contains("No licence key to unlock domain 'solvedex_3d'.", text.ToString());
    }

    // Behind the licence check and the script (the config grammar and the operation types'
    // constraints are licence resources): a sequence that copies a file and checksums the copy.
    [Fact]
    public void RunCopiesAFileAndChecksumsTheCopy()
    {
        string dir = Directory.CreateTempSubdirectory("run").FullName;
        string source = Path.Combine(dir, "a.txt"), target = Path.Combine(dir, "out", "a.txt");
        File.WriteAllText(source, "copy me");
        var job = new SequentialOperation("job");
        job.AddOperation(Operation.CreateCopy(FilePath.Parse(source), FilePath.Parse(target), manyFiles: false));
        job.AddOperation(Operation.CreateChecksum(FilePath.Parse(target)));

        Assert.Equal(0, Program.Run(job));

        Assert.Equal("copy me", File.ReadAllText(target));
        string md5 = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(source)));
        Assert.Equal(md5 + " *a.txt", File.ReadAllText(Path.Combine(dir, "out", "a.md5")).Trim(), ignoreCase: true);
        Directory.Delete(dir, true);
    }

    // Progress rescaled to 0..factor (about 2^31) in a nested sequence does not overflow: all done.
    [Fact]
    public void NestedSequenceReportsItsCopiesDone()
    {
        string dir = Directory.CreateTempSubdirectory("run").FullName, source = Path.Combine(dir, "a.txt");
        File.WriteAllText(source, "x");
        var inner = new SequentialOperation("inner");
        for (int i = 0; i < 3; i++)
            inner.AddOperation(Operation.CreateCopy(FilePath.Parse(source), FilePath.Parse(Path.Combine(dir, i + ".txt")), manyFiles: false));
        var outer = new SequentialOperation("outer");
        outer.AddOperation(inner);
        using var progress = new ProgressCounter();
        outer.Execute(progress);
        Assert.Equal(progress.Counts.Second, progress.Counts.First);
        Directory.Delete(dir, true);
    }
}

// The program makes its modules before anything else runs; a module's constructor holds the global
// lock while it makes the "res:" file system, which needs FilePath's static constructor, and that
// one takes the global lock: tests first touching both on two threads deadlock. Both are set up
// here, in that order, before any test runs.
internal static class StartOrder
{
    [ModuleInitializer]
    internal static void Initialize()
    {
        RuntimeHelpers.RunClassConstructor(typeof(FilePath).TypeHandle);
        RuntimeHelpers.RunClassConstructor(typeof(DiagnosticsModule).TypeHandle);
    }
}
