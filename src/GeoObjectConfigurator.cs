/*
 * Base configurator for named geo objects whose configuration can refer to an existing object by
 * id. BuildSchema starts each subclass schema with an id field bound to the object repository and
 * a name field. ReadObject resolves that id against the current registry and returns the object
 * only when it has the expected type. Apply runs the same lookup only to collect warnings.
 */
using System;

internal abstract class GeoObjectConfigurator<T> : ConfiguratorObject<T> where T : class, INamedItem
{
	protected internal ClassType geoSchema;

	public sealed override ConfigType Schema => geoSchema;

	public override void Apply(ConfigValue value, ErrorCollector errors)
	{
		if (value.ValueType == geoSchema)
		{
			// SelectPart scopes warnings to the id child, and the finally block calls Leave, so
			// the scope closes even when ReadObject throws.
			errors.SelectPart("id", value.GetChild("id", false));
			try
			{
				GeoObjectConfigurator<T>.ReadObject(value, errors);
			}
			finally
			{
				errors.Leave();
			}
		}
	}

	protected ClassTypeBuilder BuildSchema(string name)
	{
		try
		{
			return ClassType.NewBuilder(name, TerrainCacheConfig.Instance).WithConfigurator(this).AddTypedField("id", GeoObjectRef.Repository, null, null)
				.AddField("name", ConfigType.NameType, null, null);
		}
		catch (ParseException ex)
		{
			TinmanException.ReportImpossible("GeoObject_Configurator.Build", ex);
		}
		catch (ConfigException ex2)
		{
			TinmanException.ReportImpossible("GeoObject_Configurator.Build", ex2);
		}
		// Reached only after a build failure has been reported, so callers get null instead of a
		// builder.
		return null;
	}

	internal static T ReadObject(ConfigValue value, ErrorCollector errors = null)
	{
		GeoObjectRef key;
		try
		{
			key = GeoObjectRef.Repository.BindMember(value, "id");
		}
		catch (ParseException ex)
		{
			TinmanException.ReportImpossible("GeoObject_Configurator.Lookup", ex);
			return null;
		}
		catch (ArchiveIoException ex2)
		{
			TinmanException.ReportImpossible("GeoObject_Configurator.Lookup", ex2);
			return null;
		}
		// An absent id is not an error; DatumConfigurator.Deserialize then builds the object from
		// the other fields.
		if (key == null)
		{
			return null;
		}
		INamedItem item;
		if ((item = TransformLookupExtensions.FindObjectByKey(GeoRegistry.Current, key)) != null)
		{
			if (item is T val)
			{
				return val;
			}
			if (errors != null)
			{
				errors.Warn(ConfigMessageFactory.FromMessage(TextBuilder.CreateEncoder("Mismatching #: '#'").Append(GeoObjectRef.Repository.Name.DisplayNameFor(null, null), null).njh(key), ConfigMessageKind.Error));
			}
		}
		else if (errors != null)
		{
			errors.Warn(ConfigMessageFactory.FromMessage(TextBuilder.CreateEncoder("Unknown #: '#'").Append(GeoObjectRef.Repository.Name.DisplayNameFor(null, null), null).njh(key), ConfigMessageKind.Error));
		}
		return null;
	}
}
