using System;

#region Annotations

[Benchmark]
internal sealed class BenchmarkAttribute : Attribute {
    /// <summary>
    /// Constructs a new annotation.
    /// </summary>
    public BenchmarkAttribute() { }
}

#endregion
