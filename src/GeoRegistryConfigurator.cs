/// <summary>
/// Builds a coordinate reference system from a configuration value. Each component is resolved
/// through a resolver chosen by the section name of its item kind, and the components are then
/// assembled in CrsBuilder.
/// </summary>
internal sealed class GeoRegistryConfigurator : IResolverFactory, INamed, IDirectoryProvider
{
   private readonly IPairCollection<string, IBuilder<INamedItem>> resolvers;

   private readonly string typeName;

   public ConfigType Name
   {
      get
      {
         // A ConfigException while parsing typeName is reported as impossible, and the property
         // yields null.
         try
         {
            return ConfigType.Parse(this.typeName);
         }
         catch (ConfigException exception)
         {
            TinmanException.ReportImpossible("GeoRegistry_Configurator.Type", exception);
            return null;
         }
      }
   }

   /// <summary>
   /// Each component is read from its own key in config. When a whole coordinate system is given
   /// under coordSys, it is merged with the components built from the other keys; otherwise the
   /// built components stand alone.
   /// </summary>
   public IFactory BuildConfig(ConfigValue config)
   {
      CrsBuilder builder = new CrsBuilder(null);
      builder.Projection = (IBindingLookup)this.ResolveObject(config, "coordOp", TokenKind.CoordinateOperation);
      builder.Datum = (Datum)this.ResolveObject(config, "datum", TokenKind.Datum);
      builder.Spheroid = (Ellipsoid)this.ResolveObject(config, "ellipsoid", TokenKind.Ellipsoid);
      builder.PrimeMeridian = (Meridian)this.ResolveObject(config, "meridian", TokenKind.Meridian);
      builder.AngularUnit = (UnitOfMeasure)this.ResolveObject(config, "unitGeographic", TokenKind.Unit);
      builder.LinearUnit = (UnitOfMeasure)this.ResolveObject(config, "unitProjected", TokenKind.Unit);
      builder.VerticalUnit = (UnitOfMeasure)this.ResolveObject(config, "unitVertical", TokenKind.Unit);
      builder.VerticalDatum = (VerticalDatum)this.ResolveObject(config, "vertical", TokenKind.VerticalDatum);
      CoordinateSystem coordSys = (CoordinateSystem)this.ResolveObject(config, "coordSys", TokenKind.CoordinateSystem);
      if (coordSys != null)
      {
         return CrsBuilder.MergeCrs(coordSys, builder.Build(), null);
      }
      return builder.Build();
   }

   public void Initialize()
   {
   }

   public void Apply(ConfigValue config, ErrorCollector errors)
   {
   }

   private INamedItem ResolveObject(ConfigValue config, string key, TokenKind kind)
   {
      // Selects the resolver registered under the kind's section name and lets it read the key
      // from config.
      return this.resolvers.GetValueOrDefault(GeoRegistry.GetConfigSectionName(kind), null).Resolve(config, key);
   }
}
