/*
 * Holds a coordinate operation: a method plus nine numeric parameter slots, each with its own
 * unit, kept in parallel arrays indexed by SlotIndex. A slot counts as set only while its value is
 * finite, so NaN marks it empty; Supports, Measure, Equals and ToConfigValue all apply that test.
 * Lookup hands the instance itself, as the IMeasurer, to the method to build a transform.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Build.Framework;

internal sealed class CoordinateOperation : GeoObject, IBindingLookup, IMeasurer
{
	public static readonly ReadContext CoordinateOperationDescriptor = new ComponentFormatOf<CoordinateOperation>("CoordinateOperation", 23);

	private CoordinateOperationMethod method = null;
	/// <summary>
	/// Entry i of units and values belongs to the slot whose integer value is i. Both stay null
	/// after the parameterless constructor until Decode fills them.
	/// </summary>
	private UnitOfMeasure[] units = null;
	private double[] values = null;

	public static IBinder<IBindingLookup> TypeInfo
	{
		get
		{
			return CoordinateOperationXmlSerializer.Instance.GetInstance();
		}
	}

	public CoordinateOperationMethod Method
	{
		get
		{
			return method;
		}
	}

	public override ConfigValue ToConfigValue()
	{
		ConfigValue config = CoordinateOperationXmlSerializer.Instance.GetInstance().OperationSchema.CreateValue().NewInstance().SetConfigured("id", GeoObjectRef.FromObject((INamedItem)this)).SetString("name", this.Name).SetConfigured("method", method);

		// Steps the enum from Angle to Scale, so each value in that range must be a valid index
		// into the nine-element arrays; empty slots are left out of the config.
		for (var i = SlotIndex.Angle; i <= SlotIndex.Scale; i++)
		{
			if (!this.Supports(i)) continue;

			int idx = (int)i;
			UnitOfMeasure unit = units[idx];
			// The unit is written as null when it equals the default unit for the slot's kind, so
			// only non-default units appear in the output.
			var parameter = CoordinateOperationXmlSerializer.Instance.GetInstance().ParamSchema.CreateValue().NewInstance().SetNumber("value", values[idx]).SetConfigured("unit", (UnitOfMeasure.ForType(GetUnitKind(i)).Equals(unit) ? null : unit));

			config.SetChild(CoordinateOperationXmlSerializer.ParameterElementName(i), parameter);
		}

		return config.Resolve(this);
	}

	[Constructor]
	public CoordinateOperation() : base(CoordinateOperationDescriptor, TokenKind.CoordinateOperation, false)
	{
	}

	public CoordinateOperation(CoordinateOperationMethod operationMethod, string name = null) : base(CoordinateOperationDescriptor, TokenKind.CoordinateOperation, false, name)
	{
		method = operationMethod;

		// Every slot starts as NaN, that is empty, until SetParameter stores a finite value.
		values = new double[9];
		units = new UnitOfMeasure[9];

		for (int i = 0; i < values.Length; i++)
		{
			values[i] = MathUtil.NaN;
		}
	}

	public static string GetParameterName(SlotIndex slot)
	{
		switch (slot)
		{
			case SlotIndex.Angle:
				return "Angle";
			case SlotIndex.Azimuth:
				return "Azimuth";
			case SlotIndex.Easting:
				return "Easting";
			case SlotIndex.Latitude:
				return "Latitude";
			case SlotIndex.Longitude:
				return "Longitude";
			case SlotIndex.Northing:
				return "Northing";
			case SlotIndex.Parallel1:
				return "Parallel1";
			case SlotIndex.Parallel2:
				return "Parallel2";
			case SlotIndex.Scale:
				return "Scale";
			default:
				return "Unknown";
		}
	}

	/// <summary>
	/// Six slots take angular units, Easting and Northing take linear units, and Scale takes its
	/// own kind; an unknown slot is reported and then treated as linear.
	/// </summary>
	public static AnchorPoint GetUnitKind(SlotIndex slot)
	{
		switch (slot)
		{
			case SlotIndex.Angle:
			case SlotIndex.Azimuth:
			case SlotIndex.Latitude:
			case SlotIndex.Longitude:
			case SlotIndex.Parallel1:
			case SlotIndex.Parallel2:
				return AnchorPoint.Angular;
			case SlotIndex.Easting:
			case SlotIndex.Northing:
				return AnchorPoint.Linear;
			case SlotIndex.Scale:
				return AnchorPoint.Scale;
			default:
				TinmanException.ReportUnknownItem("CoordinateOperation.ParameterType", "CoordinateOperationParameter", (int)slot);
				return AnchorPoint.Linear;
		}
	}

	public IRangeValue Lookup(Ellipsoid ellipsoid)
	{
		return method.CreateTransform(ellipsoid, this);
	}

	public override ISerializable Decode(int version, BinaryStream2 stream)
	{
		// Reads in the same order Encode writes: base data, method, units array, then values.
		base.Decode(version, stream);

		method = ((CoordinateOperationMethod)stream.ReadObject());
		units = ArrayCodec<UnitOfMeasure>.ReadArray(stream);
		values = stream.ReadDoubles();

		return this;
	}

	public override bool Equals(INamedItem other)
	{
		CoordinateOperation operation = other as CoordinateOperation;

		if (operation == null) return false;

		if (!EqualityHelper<INamedItem>.AreEqual(method, operation.Method)) return false;

		// Presence must match slot by slot; for slots both have, units must be equal while values
		// need only be almost equal.
		for (var i = SlotIndex.Angle; i <= SlotIndex.Scale; i++)
		{
			int idx = (int)i;
			bool hasOwn = this.Supports(i);
			bool hasOther = operation.Supports(i);

			if (hasOwn != hasOther) return false;
			if (hasOwn)
			{
				if (!units[idx].Equals(operation.units[idx]) || !MathUtil.AlmostEqual(values[idx], operation.values[idx])) return false;
			}
		}

		return base.Equals(other);
	}
	public double Measure(SlotIndex slot, UnitOfMeasure target = null)
	{
		UnitOfMeasure unit = (target == null) ? UnitOfMeasure.ForType(GetUnitKind(slot)) : target;
		double value;
		int idx = (int)slot;

		value = values[idx];

		// An empty slot throws instead of returning a number, so callers should check Supports
		// first.
		if (MathUtil.IsNaN(value) || MathUtil.IsInfinity(value))
		{
			throw GeorefException.Create("CoordinateOperation.Get", slot);
		}

		return unit.ConvertFrom(value, units[idx]);
	}

	public bool Supports(SlotIndex slot)
	{
		double value = values[(int)slot];

		return !(MathUtil.IsNaN(value) || MathUtil.IsInfinity(value));
	}

	public override void Encode(int version, BinaryStream2 stream)
	{
		base.Encode(version, stream);

		stream.WriteObject(method);
		ArrayCodec<UnitOfMeasure>.WriteArray(stream, units);
		stream.WriteDoubles(values);
	}

	public CoordinateOperation SetParameters(LatLon position)
	{
		this.SetParameter(SlotIndex.Latitude, position.Latitude, null);
		this.SetParameter(SlotIndex.Longitude, position.Longitude, null);

		return this;
	}
	public CoordinateOperation SetParameter(SlotIndex slot, double value, UnitOfMeasure unit = null)
	{
		// A null unit stores the default unit for the slot's kind. Storing NaN or an infinity
		// empties the slot again, since Supports checks only the value.
		UnitOfMeasure actual = (unit == null) ? UnitOfMeasure.ForType(GetUnitKind(slot)) : unit;
		int idx = (int)slot;

		values[idx] = value;
		units[idx] = actual;

		return this;
	}

	/// <summary>
	/// Parameters are left out, so values that differ only within the AlmostEqual tolerance add
	/// nothing different to the hash.
	/// </summary>
	protected override int ComputeHash(int hash)
	{
		hash = base.ComputeHash(hash);
		hash = HashCodeCombiner.CombineObject((object)method, hash);

		return hash;
	}
}
