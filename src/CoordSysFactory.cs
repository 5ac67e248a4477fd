/// <summary>
/// Reads coordinate systems from configuration values. The constructor builds the schema kept in
/// geoSchema, listing each field with its descriptor and giving flags a default of empty
/// LayerFlags. Deserialize recognises values of that schema by reference, reads every field by name
/// and passes them to the CoordinateSystem constructor. It hands any other value type to the base
/// class.
/// </summary>
internal sealed class CoordSysFactory : GeoObjectConfigurator<CoordinateSystem>
{
   protected override CoordinateSystem Deserialize(ConfigValue f)
   {
      if(ReferenceEquals(f.ValueType, geoSchema))
      {
         var @ref = ReadObject(f, null);
         // A non-null result from ReadObject is returned as is, skipping the field reads below.
         if(@ref != null)
            return @ref;
         var g = Datum.Definition.ReadField(f, "geographic");
         var p = CoordinateOperation.TypeInfo.ReadField(f, "projection");
         var v = VerticalDatum.Descriptor.ReadField(f, "vertical");
         var gu = UnitOfMeasure.Descriptor.ReadField(f, "geographicUnit");
         var pu = UnitOfMeasure.Descriptor.ReadField(f, "projectionUnit");
         var vu = UnitOfMeasure.Descriptor.ReadField(f, "verticalUnit");
         var lu = UnitOfMeasure.Descriptor.ReadField(f, "localUnit");
         var flags = CoordinateSystem.FlagsFactory.ReadField(f, "flags");
         var name = f.GetString("name", false);
         return new CoordinateSystem(g, p, v, gu, pu, vu, lu, flags, name);
      }
      else return base.Deserialize(f);
   }


   /// <summary>
   /// A static DefaultSingleton wrapper for this factory type.
   /// </summary>
   internal static readonly SingletonBase<CoordSysFactory> SchemaRegistry = new DefaultSingleton<CoordSysFactory>();

   [Constructor]
   public CoordSysFactory()
   {
      geoSchema = BuildSchema("Tinman.Georef.CoordSys")
         .AddField("geographic", Datum.Definition)
         .AddField("projection", CoordinateOperation.TypeInfo)
         .AddField("vertical", VerticalDatum.Descriptor)
         .AddField("geographicUnit", UnitOfMeasure.Descriptor)
         .AddField("projectionUnit", UnitOfMeasure.Descriptor)
         .AddField("localUnit", UnitOfMeasure.Descriptor)
         .AddField("verticalUnit", UnitOfMeasure.Descriptor)
         .AddField("flags", CoordinateSystem.FlagsFactory, CoordinateSystem.FlagsFactory.ToValue(default(LayerFlags)))
         .Build();
   }
}
