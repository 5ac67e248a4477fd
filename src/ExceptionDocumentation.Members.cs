internal sealed partial class ExceptionDocumentation
{
    /// <summary>The exceptions that this documentation's own statements throw, for documentation outside a constructor.</summary>
    private Signature DefaultSignature
    {
        get
        {
            ChildCollector collector = new ChildCollector(null);
            CollectExceptions(collector);
            return collector.Build();
        }
    }

    /// <summary>How the statements of this block may end by throwing (see <see cref="Signature.Outcome"/>).</summary>
    public Signature ControlFlow => DefaultSignature;
}
