/// <summary>
/// A device renderer of the post-process effect: the effect's parameters are set through
/// <see cref="Technique"/>, then a pass is selected and drawn between Begin and End.
/// </summary>
internal interface PostFilter : IEventSource<ProcessEffect>
{
    /// <summary>Binds the effect's program and states for drawing.</summary>
    void Begin();

    /// <summary>Restores the states Begin changed.</summary>
    void End();

    ProcessEffect Technique => Source;

    ProcessEffect Effect => Source;

    /// <summary>Uploads the changed parameters and selects the pass.</summary>
    void Apply(int pass)
    {
        Update();
        Select(pass);
    }

    void SelectPass(int pass) => Apply(pass);

    /// <summary>Uploads the parameters changed since the pass was selected.</summary>
    void Refresh() => Update();
}
