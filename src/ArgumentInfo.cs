/// <summary>
/// What the emitters and rules ask of a declared symbol: its access level and how it is passed.
/// </summary>
internal interface ArgumentInfo : IAnnotatable
{
    bool IsPublic { get; }

    bool IsProtected { get; }

    bool IsInternal { get; }

    /// <summary>
    /// Seen from outside the assembly: public (this one) or protected (<see cref="IsOut"/>);
    /// ArgumentExtensions.IsPlainArgument is false for such declarations.
    /// </summary>
    bool IsByRef => IsPublic;

    bool IsOut => IsProtected;
}
