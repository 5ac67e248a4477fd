/// <summary>The parts of a method declaration under the names the shader writers use.</summary>
internal sealed partial class OverloadCandidate
{
    /// <summary>What precedes the declaration in output: its documentation; null when there is none.</summary>
    public DocComment Qualifier => Documentation;
}
