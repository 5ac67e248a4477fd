using System;

#region Annotations

[Benchmark]
internal sealed class TestHookAttribute : Attribute {
    /// <summary>
    /// Constructs a new annotation.
    /// </summary>
    public TestHookAttribute() { }
}

#endregion
