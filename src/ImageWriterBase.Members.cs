/// <summary>The <see cref="IApplicable"/> members of an image writer.</summary>
internal abstract partial class ImageWriterBase
{
    bool IApplicable.IsLocked => IsFinished;

    int IApplicable.Priority
    {
        get => Priority2;
        set => Priority2 = value;
    }
}
