/// <summary>
/// What static analysis found in a rule: whether it captures nodes and whether it refers to
/// itself.
/// </summary>
internal struct RuleAnalysis
{
    private const int CaptureFlag = 1;
    private const int CyclicFlag = 2;
    private readonly int flags;

    public static readonly RuleAnalysis None = new RuleAnalysis(0);
    public static readonly RuleAnalysis Capture = new RuleAnalysis(CaptureFlag);
    public static readonly RuleAnalysis Cyclic = new RuleAnalysis(CyclicFlag);

    public bool IsCyclic => (flags & CyclicFlag) != 0;
    public bool HasCapture => (flags & CaptureFlag) != 0;

    /// <summary>
    /// The analysis of two rules matched one after the other.
    /// </summary>
    public RuleAnalysis Combine(RuleAnalysis next) => new RuleAnalysis(flags | next.flags);

    /// <summary>
    /// The analysis of a rule that adds the findings of another to its own.
    /// </summary>
    public RuleAnalysis Merge(RuleAnalysis other) => new RuleAnalysis(flags | other.flags);

    private RuleAnalysis(int flags)
    {
        this.flags = flags;
    }
}
