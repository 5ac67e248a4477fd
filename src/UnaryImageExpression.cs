/// <summary>An image expression over one other image, <see cref="Operand"/>.</summary>
internal abstract class UnaryImageExpression : ImageExpression
{
    protected readonly IUnitValue Operand;

    protected UnaryImageExpression(IUnitValue operand)
    {
        Operand = operand;
    }

    protected override bool EqualsCore(ImageExpression expression) => base.EqualsCore(expression) && EqualityHelper<IUnitValue>.AreEqual(Operand, ((UnaryImageExpression)expression).Operand);

    public override int GetHashCode() => HashCodeCombiner.MixInt(Operand == null ? 0 : Operand.GetHashCode(), base.GetHashCode());
}
