using System;
using System.Collections.Generic;

/// <summary>
/// A generator setting under the name a workspace target or project property gives it. The
/// settings the generators read are the static fields; any other property name becomes a setting
/// of its own through <see cref="jvc"/>, so one name always gives the same instance.
/// </summary>
internal sealed class BuildFlags
{
    private static readonly Dictionary<string, BuildFlags> byName = new Dictionary<string, BuildFlags>(StringComparer.Ordinal);

    /// <summary>
    /// Names the naming style of a project: "Camel" stands for the type CamelNamingStyle.
    /// </summary>
    public static readonly BuildFlags NamingStyle = jvc("NamingStyle");

    /// <summary>
    /// Rewrites generated names that are reserved words of the target language.
    /// </summary>
    public static readonly BuildFlags AvoidReservedWords = jvc("AvoidReservedWords");

    /// <summary>
    /// A project with this on gets a second generation pass, into the prefixed target folder, with
    /// its non-public declarations split off.
    /// </summary>
    public static readonly BuildFlags juy = jvc("SplitInternals");

    /// <summary>
    /// Set by the project builder when the output is generated for an IDE.
    /// </summary>
    public static readonly BuildFlags jus = jvc("ForIde");

    /// <summary>
    /// The property name of the setting.
    /// </summary>
    public readonly string jva;

    private BuildFlags(string name)
    {
        jva = name;
    }

    public string Name => jva;

    /// <summary>
    /// The setting of the given property name.
    /// </summary>
    public static BuildFlags jvc(string name)
    {
        lock (byName)
        {
            BuildFlags flag;
            if (!byName.TryGetValue(name, out flag))
                byName.Add(name, flag = new BuildFlags(name));
            return flag;
        }
    }

    public override string ToString() => jva;

    /// <summary>
    /// The settings given to one generator: property values (text) or flags set in code (bool).
    /// </summary>
    internal sealed class Values
    {
        private readonly Dictionary<BuildFlags, object> values = new Dictionary<BuildFlags, object>();

        /// <summary>
        /// Sets a value; a later value for the same setting replaces the earlier one.
        /// </summary>
        public void jvl(BuildFlags flag, object value)
        {
            values[flag] = value;
        }

        /// <summary>
        /// The value of a setting, or null when it is not set.
        /// </summary>
        public object GetValue(BuildFlags flag)
        {
            object value;
            return values.TryGetValue(flag, out value) ? value : null;
        }

        /// <summary>
        /// True when a setting is on: set to true, or to a text that reads as true.
        /// </summary>
        public bool Has(BuildFlags flag)
        {
            object value = GetValue(flag);
            bool on;
            if (value is bool)
                return (bool)value;
            return value is string && bool.TryParse(((string)value).Trim(), out on) && on;
        }
    }
}
