/// <summary>
/// What the emitters and rules ask of a declared symbol: its access level and how it is passed.
/// </summary>
internal interface ArgumentInfo : IAnnotatable
{
    bool IsPublic { get; }

    bool IsProtected { get; }

    bool IsInternal { get; }

    /// <summary>
    /// Declarations are not passed by reference; only parameters may say otherwise.
    /// </summary>
    bool IsByRef => false;

    bool IsOut => false;
}
