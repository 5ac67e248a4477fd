/*
 * Declares delegate signatures: Producer and Handler work with config values, Transform maps one
 * ConfigType to another, and the generic ones test, compare, project or build items of type T0.
 */
#region Delegates
[Exposed]
internal delegate ConfigValue Producer(VariableDeclaration declaration, IReadOnlyList<ConfigValue> arguments);

internal delegate ConfigType Transform(ConfigType type);

[Exposed]
internal delegate void Handler(IFactory factory, string name, ConfigValue value);

internal delegate void ItemAction<T0>(IBuilder<T0> builder);

internal delegate bool Predicate2<in T0>(T0 item);

internal delegate int Comparison2<in T0>(T0 left, T0 right);

internal delegate bool Equality<in T0>(T0 left, T0 right);

internal delegate int Selector<in T0>(T0 item);

internal delegate bool Filter<in T0>(T0 item);
#endregion
