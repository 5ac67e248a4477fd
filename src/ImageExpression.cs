/// <summary>
/// An image described as an expression: the reader it creates (<see cref="CreateNode"/>), its
/// configuration (<see cref="DescribeCore"/>) and the equality of expressions.
/// </summary>
internal abstract class ImageExpression : ImageValue
{
    protected abstract IMutableMeasurement CreateNode(Axes axes);

    protected abstract ConfigValue DescribeCore();

    /// <summary>True when <paramref name="expression"/> describes the same image; the base compares types.</summary>
    protected virtual bool EqualsCore(ImageExpression expression) => expression.GetType() == GetType();

    protected sealed override IMutableMeasurement Realize(Axes axes) => CreateNode(axes);

    protected sealed override ConfigValue BuildConfig() => DescribeCore();

    protected sealed override bool IsSameAs(ImageValue other) => other is ImageExpression expression && EqualsCore(expression);
}
