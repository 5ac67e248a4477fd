/// <summary>The <see cref="INumericValue{T}"/> names of a value function's own members.</summary>
internal abstract partial class ValueFunctionBase<T0>
{
    T0 INumericValue<T0>.Value => ConstantValue;

    T0 INumericValue<T0>.From(double x, double y, double z) => Evaluate(x, y, z);

    /// <summary>A constant function stands for a plain number.</summary>
    bool IValueMarker.IsNumeric => IsConstant;

    ConfigValue IFactory.ToConfig() => ToConfigValue();
}
