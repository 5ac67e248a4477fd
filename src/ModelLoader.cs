using System;
using System.Collections.Generic;

/// <summary>Argument checks, tracing and registration of named objects, each naming the calling method.</summary>
internal static class ModelLoader
{
    private static readonly Dictionary<string, object> registered = new Dictionary<string, object>();

    /// <summary>Throws when <paramref name="value"/> (the argument <paramref name="name"/> of <paramref name="method"/>) is null.</summary>
    public static void CheckNotNull(object value, string method, object state, string name, object detail)
    {
        if (value == null)
            throw new ArgumentNullException(name, method + ": argument '" + name + "' must not be null.");
    }

    /// <summary>Throws when <paramref name="value"/>, which <paramref name="method"/> needs, is missing.</summary>
    public static void Check(object value, string method, object state, string name, object detail)
    {
        if (value == null)
            throw new InvalidOperationException(method + ": " + (name ?? "value") + " is missing.");
    }

    /// <summary>Throws when <paramref name="node"/> was not parsed from <paramref name="input"/> by <paramref name="method"/>.</summary>
    public static void Validate(object node, string method, object input, object state, object detail)
    {
        if (node == null)
            throw new ArgumentNullException(nameof(node), method + ": no node" + (input == null ? "." : " for " + input + "."));
    }

    public static void Trace(object source, string method, object state, object name, object detail)
    {
        System.Diagnostics.Trace.WriteLine(method + ": " + source);
    }

    /// <summary>Registers <paramref name="value"/> under <paramref name="name"/>; returns the object registered before, if any.</summary>
    public static object Register(object value, string name, object state, object detail, object options)
    {
        lock (registered)
        {
            object previous;
            registered.TryGetValue(name, out previous);
            registered[name] = value;
            return previous;
        }
    }
}
