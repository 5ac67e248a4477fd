/*
 * Defines the base for coordinate operation methods and keeps one static instance of each, with
 * two oblique and two transverse Mercator variants built from different constructor arguments.
 * Subclasses supply CreateTransform and may override the ApplyDefaults and CollectParameters
 * hooks, which do nothing here. A registry, produced by CreateRegistry through a factory
 * singleton, maps normalized names to instances, and ToConfigValue writes a method as its registry
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Microsoft.Build.Framework;

[Singleton]
internal abstract class CoordinateOperationMethod : GeoObject
{
	/// <summary>
	/// RegisterMethods reads MethodD, MethodL and MethodM, so the registry must not be created
	/// before those static fields below are assigned.
	/// </summary>
	private static readonly SingletonBase<IBinder<CoordinateOperationMethod>> registry = new FactorySingleton<IBinder<CoordinateOperationMethod>>(new FactoryMethod<IBinder<CoordinateOperationMethod>>(CreateRegistry));

	public static readonly CoordinateOperationMethod MethodA = new AlbersMethod();
	public static readonly CoordinateOperationMethod MethodB = new CassiniMethod();
	public static readonly CoordinateOperationMethod MethodC = new EquirectangularMethod();
	public static readonly CoordinateOperationMethod MethodD = new CubemapFaceMethod();
	public static readonly CoordinateOperationMethod MethodE = new LambertAzimuthalMethod();
	public static readonly CoordinateOperationMethod MethodF = new LambertConicMethod();
	public static readonly CoordinateOperationMethod MethodG = new LambertCylindricalMethod();
	public static readonly CoordinateOperationMethod MethodH = new MercatorMethod();
	public static readonly CoordinateOperationMethod MethodIndexZero = new ObliqueMercatorMethod(0);
	public static readonly CoordinateOperationMethod MethodIndexOne = new ObliqueMercatorMethod(1);
	public static readonly CoordinateOperationMethod MethodI = new ObliqueStereographicMethod();
	public static readonly CoordinateOperationMethod MethodJ = new PolarStereographicMethod();
	public static readonly CoordinateOperationMethod MethodK = new PopularMercatorMethod();
	public static readonly CoordinateOperationMethod MethodL = new SinusoidalMethod();
	public static readonly CoordinateOperationMethod MethodM = new ToastMethod();
	public static readonly CoordinateOperationMethod MethodNoFlag = new TransverseMercatorMethod(false);
	public static readonly CoordinateOperationMethod MethodFlag = new TransverseMercatorMethod(true);

	public static IBinder<CoordinateOperationMethod> Registry
	{
		get
		{
			return registry.GetInstance();
		}
	}

	public override ConfigValue ToConfigValue()
	{
		return Registry.ToValue(this);
	}

	public abstract IRangeValue CreateTransform(Ellipsoid ellipsoid, IMeasurer measurer);
	[Hook]
	public virtual void ApplyDefaults(CoordinateOperation operation)
	{
	}

	/// <summary>
	/// The list serves as the collector passed to the CollectParameters hook; when the hook adds
	/// nothing, as in this base class, the result is null rather than an empty array.
	/// </summary>
	public SlotIndex[] GetParameterTypes(IMeasurer measurer)
	{
		IIndexedList<SlotIndex> b = new ArrayList<SlotIndex>(12);

		CollectParameters(measurer, b);

		if (b.Length == 0) return null;

		return ((ISequence<SlotIndex>)b).ToArray();
	}

	[Hook]
	protected virtual void CollectParameters(IMeasurer measurer, IMatchTest<SlotIndex> parameters)
	{
	}

	protected CoordinateOperationMethod(ReadContext descriptor) : base(descriptor, TokenKind.CoordinateOperationMethod, true)
	{
	}
	protected CoordinateOperationMethod(ReadContext descriptor, string name) : base(descriptor, TokenKind.CoordinateOperationMethod, true, name)
	{
	}

	private static int CompareByName(INamedItem first, INamedItem second)
	{
		return StringUtil.Compare(first.Name, second.Name);
	}
	private static IBinder<CoordinateOperationMethod> CreateRegistry()
	{
		// Builds the registry under the given key, with RegisterMethods as the callback that fills
		// it.
		return EnumFactory<CoordinateOperationMethod>.Create("Tinman.Georef.CoordOp.Type", TerrainCacheConfig.Instance, null, new ItemAction<CoordinateOperationMethod>(RegisterMethods), false);
	}
	private static void RegisterMethods(IBuilder<CoordinateOperationMethod> builder)
	{
		// Registers the default entry "none" with no method attached.
		builder.AddDefault("none", null, null);

		// Starts from every method GeoRegistry.Default lists for this token kind, then adds three
		// instances directly.
		IIndexedList<INamedItem> methods = new ArrayList<INamedItem>(12);

		((IMutableList<INamedItem>)methods).AddRange(GeoRegistry.Default.FindAll(TokenKind.CoordinateOperationMethod), 0, -1);
		methods.Add(MethodD);
		methods.Add(MethodL);
		methods.Add(MethodM);

		Comparison2<INamedItem> comparison = new Comparison2<INamedItem>(CompareByName);

		// Sorting by name with StringUtil.Compare fixes the registration order regardless of the
		// order FindAll returns.
		ArrayUtil2<INamedItem>.Sort(methods, comparison);

		for (int i = 0; i < methods.Length; i++)
		{
			var method = methods.GetAt(i);

			// Each method is registered under its name as converted by
			// NameNormalizer.ToIdentifier.
			builder.Add(NameNormalizer.ToIdentifier(method.Name), (CoordinateOperationMethod)(method), null);
		}

		builder.Complete(false, false);
	}
}
