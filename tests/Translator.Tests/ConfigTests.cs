using Xunit;

public class ConfigTests
{
    // The config-script parser (NameNormalizer) makes binary operators under one set of names and
    // the evaluator (ConfigBinaryExpression) switches on another; each pair must be one value.
    [Fact]
    public void ParserAndEvaluatorOperatorNamesAgree()
    {
        Assert.Equal(new[] { Stage.Equal, Stage.Inequal, Stage.Less, Stage.LessOrEqual, Stage.Greater, Stage.GreaterOrEqual,
                Stage.ShiftLeft, Stage.ShiftRight, Stage.Modulo, Stage.LogicAnd, Stage.LogicOr, Stage.LogicXor,
                Stage.ConditionalAnd, Stage.ConditionalOr },
            new[] { Stage.Equals, Stage.NotEquals, Stage.LessThan, Stage.LessThanOrEqual, Stage.GreaterThan, Stage.GreaterThanOrEqual,
                Stage.LeftShift, Stage.RightShift, Stage.Remainder, Stage.And, Stage.Or, Stage.XOr,
                Stage.LogicalAnd, Stage.LogicalOr });
    }
}
