/*
 * Builds the configuration schemas for coordinate operations and turns values of the operation
 * schema back into CoordinateOperation objects. The constructor defines a parameter schema (a
 * number plus an optional unit) and an operation schema with an id, a name, a method and one
 * parameter field per slot. Deserialize reads those same fields in the same slot order, and values
 * of any other schema go to the base configurator.
 */
using System;

/// <summary>
/// Reads coordinate operations from configuration values. Each parameter slot of an operation
/// is stored as a child element holding a value and an optional unit.
/// </summary>
internal sealed class CoordinateOperationXmlSerializer : GeoObjectConfigurator<IBindingLookup>
{
	internal readonly ClassType OperationSchema;
	internal readonly ClassType ParamSchema;

	[Constructor]
	public CoordinateOperationXmlSerializer()
	{
		geoSchema = ClassType.NewBuilder( "Tinman.Georef.CoordOpBase", (TinmanModule)TerrainCacheConfig.Instance )
			.WithConfigurator( (IResolverFactory)this )
			.Open()
			.Build();

		ParamSchema = ClassType.NewBuilder( "Tinman.Georef.CoordOp.Param", (TinmanModule)TerrainCacheConfig.Instance )
			.AddFieldWithDefault( "value", ConfigType.Number, null )
			.AddTypedField( "unit", (INamed)UnitOfMeasure.Descriptor, null, null )
			.Build();

		ClassTypeBuilder builder = ClassType.NewBuilder( "Tinman.Georef.CoordOp", (TinmanModule)TerrainCacheConfig.Instance )
			.SetSuperClass( geoSchema )
			.AddTypedField( "id", (INamed)GeoObjectRef.Descriptor, null, null )
			.AddField( "name", ConfigType.String, null, null )
			.AddTypedField( "method", (INamed)CoordinateOperationMethod.Registry,
			    CoordinateOperationMethod.Registry.ToValue( null ), null );

		// This slot range must match the one in Deserialize, because both derive the child field
		// names from ParameterElementName. A slot outside
		// NORTH_POLE_GEODETIC_LATITUDE..SCALE_FACTOR gets no field and is never read back.
		for( SlotIndex slot = SlotIndex.NORTH_POLE_GEODETIC_LATITUDE; slot <= SlotIndex.SCALE_FACTOR; slot++ )
		{
			builder.AddField( ParameterElementName( slot ), (ConfigType)ParamSchema, null, null );
		}

		OperationSchema = builder.Build();
	}

	protected override IBindingLookup Deserialize( ConfigValue value )
	{
		// The cast makes this a reference comparison, so only values built from this exact
		// OperationSchema instance take this branch; all other values reach base.Deserialize.
		if( (object)value.ValueType == OperationSchema )
		{
			// When ReadObject yields an operation, it is returned as is and the method, name and
			// parameter fields below are not read.
			CoordinateOperation operation = (CoordinateOperation)ReadObject( value, null );
			if( operation != null )
				return operation;

			CoordinateOperationMethod method = CoordinateOperationMethod.Registry.Read( value, "method" );
			string name = value.GetString( "name", false );

			operation = new CoordinateOperation( method, name );

			for( SlotIndex slot = SlotIndex.NORTH_POLE_GEODETIC_LATITUDE; slot <= SlotIndex.SCALE_FACTOR; slot++ )
			{
				ConfigValue param = value.GetChild( ParameterElementName( slot ), false );
				// For a missing parameter child SetParameter is not called, so that slot stays
				// unset on the new operation.
				if( !param.IsNull )
				{
					UnitOfMeasure unit = UnitOfMeasure.Descriptor.Read( param, "unit" );
					operation.SetParameter( slot, param.GetNumber( "value" ), unit );
				}
			}

			return operation;
		}

		return base.Deserialize( value );
	}

	internal static string ParameterElementName( SlotIndex slot )
	{
		return StringUtil.ToCamelCase( CoordinateOperation.GetParameterName( slot ) );
	}

	internal static readonly SingletonBase<CoordinateOperationXmlSerializer> Instance
		= new DefaultSingleton<CoordinateOperationXmlSerializer>();
}
