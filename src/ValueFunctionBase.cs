using System;

/// <summary>
/// Base for functions that are evaluated per sample point and can be simplified algebraically using
/// identity values.
/// </summary>
internal abstract partial class ValueFunctionBase<T0> : SerializableBase, INumericValue<T0> where T0 : struct, IEquatable<T0>
{
	/// <summary>
	/// A constant function is evaluated once at the origin. A non-constant function returns the
	/// default value.
	/// </summary>
	public T0 ConstantValue => IsConstant ? Evaluate(0, 0, 0) : default(T0);
	private readonly bool p_can_consume_from_right_nmp;
	public virtual bool IsConstant => false;
	public abstract ConfigValue ToConfigValue();
	public T0 Evaluate(Vector3 p) => Evaluate(p.X, p.Y, p.Z);
	private readonly T0 p_right_identity_nmp;
	private readonly T0 p_left_identity_nmp;
	/// <summary>
	/// Evaluate this color function constant value for a given surface position, and noise offset applied.<para>
	/// x - The noise space x position for the color sample point.</para><para>
	/// y - The noise space y position for the color sample point.</para><para>
	/// z - The noise space z position for the color sample point.</para>
	/// </summary>
	public abstract T0 Evaluate(double x, double y, double z);
	public bool IsEqualTo(T0 o) => this.IsConstant && ValuesEqual(ConstantValue, o);
	public abstract bool Equals(IValueMarker parent);
	public abstract INumericValue<T0> Combine(T0 b, T0 a);
	protected abstract bool ValuesEqual(T0 lhs, T0 rhs);
	/// <summary>
	/// Precomputes some unnecessary parts of the color function.
	/// </summary>
	public virtual INumericValue<T0> Zero() { if (IsConstant) return Combine(p_right_identity_nmp, ConstantValue); return this; }
	protected ValueFunctionBase(ReadContext f, bool r, T0 l, T0 le) : base(f) { p_can_consume_from_right_nmp = r; p_left_identity_nmp = le; p_right_identity_nmp = l; }
	/// <summary>
	/// Adding the right identity returns the other operand. Adding a constant is folded into the
	/// non-constant side's Combine.
	/// </summary>
	protected INumericValue<T0> SimplifyAdd(INumericValue<T0> a, INumericValue<T0> b) { if (a.IsEqualTo(p_right_identity_nmp)) return b.Zero(); else if (b.IsEqualTo(p_right_identity_nmp)) return a.Zero(); else if (!a.IsNumeric && b.IsNumeric) return a.Combine(p_left_identity_nmp, b.Value).Zero(); else if (a.IsNumeric && !b.IsNumeric) return b.Combine(p_left_identity_nmp, a.Value).Zero(); return null; }
	/// <summary>
	/// Multiplying by the right identity gives a constant made of the right identity; multiplying
	/// by the left identity returns the other operand.
	/// </summary>
	protected INumericValue<T0> SimplifyMultiply(INumericValue<T0> a, INumericValue<T0> b) { if (a.IsEqualTo(p_right_identity_nmp) || b.IsEqualTo(p_right_identity_nmp)) return Combine(p_right_identity_nmp, p_right_identity_nmp); else if (a.IsEqualTo(p_left_identity_nmp)) return b.Zero(); else if (b.IsEqualTo(p_left_identity_nmp)) return a.Zero(); else if (!a.IsNumeric && b.IsNumeric) return a.Combine(b.Value, p_right_identity_nmp).Zero(); else if (a.IsNumeric && !b.IsNumeric) return b.Combine(a.Value, p_right_identity_nmp).Zero(); return null; }
	/// <summary>
	/// Equal operands give a constant made of the right identity. The other folds run only when the
	/// right operand can be consumed, which is never the case for colours because they pass false.
	/// </summary>
	protected INumericValue<T0> SimplifyMin(INumericValue<T0> a, INumericValue<T0> b) { if (b.IsEqualTo(p_right_identity_nmp)) return a.Zero(); else if (a.Equals((IValueMarker)b)) return Combine(p_right_identity_nmp, p_right_identity_nmp); else if (!p_can_consume_from_right_nmp) return null; else if (a.IsEqualTo(p_right_identity_nmp)) return b.Combine(Inverse(p_left_identity_nmp), p_right_identity_nmp).Zero(); else if (b.IsNumeric) return a.Combine(p_left_identity_nmp, Inverse(b.Value)).Zero(); else if (a.IsNumeric) return b.Combine(Inverse(p_left_identity_nmp), a.Value).Zero(); return null; }
	protected virtual T0 Inverse(T0 value) => default(T0);
}
