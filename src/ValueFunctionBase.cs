/*
 * Base class for value functions over a struct type T0 that can fold themselves into simpler
 * nodes. Subclasses supply Evaluate, ValuesEqual and Combine, which wraps the node in a
 * scale-and-offset form. The base uses these to spot constants and to rewrite nodes. The
 * constructor fixes two identity values and a flag, which the protected Simplify helpers read when
 * a subclass's Zero override tries them before falling back to the base Zero.
 */
using System;

internal abstract partial class ValueFunctionBase<T0> : SerializableBase, INumericValue<T0> where T0 : struct, IEquatable<T0>
{
	public T0 ConstantValue => IsConstant ? Evaluate(0, 0, 0) : default(T0);
	/// <summary>
	/// When false, SimplifyMin returns null right after its two equality checks. ColorFunctionBase
	/// passes false.
	/// </summary>
	private readonly bool p_can_consume_from_right_nmp;
	public virtual bool IsConstant => false;
	public abstract ConfigValue ToConfigValue();
	public T0 Evaluate(Vector3 p) => Evaluate(p.X, p.Y, p.Z);
	/// <summary>
	/// Acts as the additive identity and the multiplicative zero in the Simplify helpers, and as
	/// the scale in Zero. For colors it is 0.
	/// </summary>
	private readonly T0 p_right_identity_nmp;
	/// <summary>
	/// Acts as the multiplicative identity and as the unit scale passed to Combine when a numeric
	/// addend is folded into an offset. ColorFunctionBase uses -1.
	/// </summary>
	private readonly T0 p_left_identity_nmp;
	/// <summary>
	/// Evaluate this color function constant value for a given surface position, and noise offset applied.<para>
	/// x - The noise space x position for the color sample point.</para><para>
	/// y - The noise space y position for the color sample point.</para><para>
	/// z - The noise space z position for the color sample point.</para>
	/// </summary>
	public abstract T0 Evaluate(double x, double y, double z);
	public bool IsEqualTo(T0 other) => this.IsConstant && ValuesEqual(ConstantValue, other);
	public abstract bool Equals(IValueMarker other);
	public abstract INumericValue<T0> Combine(T0 scale, T0 offset);
	protected abstract bool ValuesEqual(T0 lhs, T0 rhs);
	/// <summary>
	/// Precomputes some unnecessary parts of the color function.
	/// </summary>
	public virtual INumericValue<T0> Zero() { if (IsConstant) return Combine(p_right_identity_nmp, ConstantValue); return this; }
	protected ValueFunctionBase(ReadContext schema, bool canConsumeFromRight, T0 rightIdentity, T0 leftIdentity) : base(schema) { p_can_consume_from_right_nmp = canConsumeFromRight; p_left_identity_nmp = leftIdentity; p_right_identity_nmp = rightIdentity; }
	/// <summary>
	/// Returns null when no rule applies, so the caller falls back. Color example: a left constant
	/// 0 gives right.Zero(); a numeric right c with a non-numeric left gives left.Combine(-1, c).
	/// </summary>
	protected INumericValue<T0> SimplifyAdd(INumericValue<T0> left, INumericValue<T0> right) { if (left.IsEqualTo(p_right_identity_nmp)) return right.Zero(); else if (right.IsEqualTo(p_right_identity_nmp)) return left.Zero(); else if (!left.IsNumeric && right.IsNumeric) return left.Combine(p_left_identity_nmp, right.Value).Zero(); else if (left.IsNumeric && !right.IsNumeric) return right.Combine(p_left_identity_nmp, left.Value).Zero(); return null; }
	/// <summary>
	/// Either operand equal to the zero value yields this node's Combine(0, 0), a constant node. A
	/// numeric operand otherwise becomes the scale of a linear node around the other operand.
	/// </summary>
	protected INumericValue<T0> SimplifyMultiply(INumericValue<T0> left, INumericValue<T0> right) { if (left.IsEqualTo(p_right_identity_nmp) || right.IsEqualTo(p_right_identity_nmp)) return Combine(p_right_identity_nmp, p_right_identity_nmp); else if (left.IsEqualTo(p_left_identity_nmp)) return right.Zero(); else if (right.IsEqualTo(p_left_identity_nmp)) return left.Zero(); else if (!left.IsNumeric && right.IsNumeric) return left.Combine(right.Value, p_right_identity_nmp).Zero(); else if (left.IsNumeric && !right.IsNumeric) return right.Combine(left.Value, p_right_identity_nmp).Zero(); return null; }
	/// <summary>
	/// Operands equal under Equals give the constant node from Combine(0, 0). The branches using
	/// Inverse are reached only when the consume-from-right flag is set.
	/// </summary>
	protected INumericValue<T0> SimplifyMin(INumericValue<T0> left, INumericValue<T0> right) { if (right.IsEqualTo(p_right_identity_nmp)) return left.Zero(); else if (left.Equals((IValueMarker)right)) return Combine(p_right_identity_nmp, p_right_identity_nmp); else if (!p_can_consume_from_right_nmp) return null; else if (left.IsEqualTo(p_right_identity_nmp)) return right.Combine(Inverse(p_left_identity_nmp), p_right_identity_nmp).Zero(); else if (right.IsNumeric) return left.Combine(p_left_identity_nmp, Inverse(right.Value)).Zero(); else if (left.IsNumeric) return right.Combine(Inverse(p_left_identity_nmp), left.Value).Zero(); return null; }
	protected virtual T0 Inverse(T0 value) => default(T0);
}
