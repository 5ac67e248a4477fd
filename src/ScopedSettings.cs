using System;
using System.Collections.Generic;

/// <summary>
/// A stack of name-to-value scopes; lookups search from the innermost scope outwards, so inner
/// values shadow outer ones.
/// </summary>
internal sealed class ScopedSettings : CacheObject
{
    // sentinel object representing a false value
    [Singleton]
    private static readonly object FalseValue = new object();

    // sentinel object representing a true value, checked by reference in IsTrue
    [Singleton]
    private static readonly object TrueValue = new object();

    /// <summary>
    /// The stack of all application state objects.
    /// </summary>
    private readonly IIndexedList<IDictionaryBase<string, object>> scopes;

    /// <summary>
    /// Creates an <see cref="T:System.Object"/> instance.
    /// </summary>
    public ScopedSettings()
    {
        // The outermost scope is created here and Pop never removes it, so Last() and Find always
        // have at least one scope.
        scopes = new ArrayList<IDictionaryBase<string, object>>(12);
        scopes.Add(new ConfigHashMap<string, object>(StringUtil.KeyEquality, StringUtil.ValueEquality, 12));
    }

    /// <summary>
    /// Pushes a new empty innermost scope; values set afterwards stay in it until Pop.
    /// </summary>
    public void ResetScope()
    {
        scopes.Add(new ConfigHashMap<string, object>(StringUtil.KeyEquality, StringUtil.ValueEquality, 12));
    }

    public ScopedSettings Declare(string name)
    {
        // Removes the name from the innermost scope only, so a value of the same name in an outer
        // scope becomes visible again.
        scopes.Last().Remove(name, null);
        return this;
    }

    public void Pop()
    {
        // The root scope is kept, so extra Pop calls do nothing.
        if (scopes.Length == 1) {
            return;
        }

        scopes.RemoveAt(scopes.Length - 1);
    }

    /// <summary>
    /// Retrieves a value from state, searching from the innermost scope outwards.
    /// </summary>
    /// <param name="name">The name by which the state value is known.</param>
    /// <returns>
    /// The requested state value, or <b>null</b> if there is no state value with the given name.
    /// </returns>
    [HotPath]
    public object Find(string name)
    {
        for (int i = scopes.Length - 1; i >= 0; i--) {
            IDictionaryBase<string, object> dictionary = scopes.GetAt(i);
            // ContainsKey is checked first so that a key stored with a null value still stops the
            // search and hides outer scopes.
            if (dictionary.ContainsKey(name)) {
                return dictionary.GetValueOrDefault(name, null);
            }
        }

        return null;
    }

    /// <summary>
    /// Returns <b>true</b> if a state value with the given name exists; otherwise, the given default.
    /// </summary>
    [HotPath]
    public bool GetBool(string name, bool defaultValue = false)
    {
        // Any non-null value counts as true, including the value stored by SetBool(name, false);
        // IsTrue is the check that tells the two apart.
        if (Find(name) == null)
        {
            return defaultValue;
        }

        return true;
    }

    /// <summary>
    /// Retrieves the integer value of the state value with the given name.
    /// </summary>
    [HotPath]
    public int GetInt(string name, int defaultValue = 0)
    {
        return ValueBox<int>.Convert(Find(name), defaultValue);
    }

    /// <summary>
    /// Retrieves the boolean value of the state value with the given name.
    /// </summary>
    [HotPath]
    public bool IsTrue(string name)
    {
        // Compared by reference against the sentinel, so only values stored through SetBool(name,
        // true) are true.
        return Find(name) == TrueValue;
    }

    /// <summary>
    /// Sets a value in the innermost state scope.
    /// </summary>
    /// <param name="name">A name by which the state value is known.</param>
    /// <param name="value">The state value.</param>
    /// <returns>The current state manager.</returns>
    public ScopedSettings Set(string name, object value)
    {
        scopes.Last().SetValue(name, value);
        return this;
    }

    /// <summary>
    /// Sets a value in the innermost state scope to a boolean value.
    /// </summary>
    /// <param name="name">A name by which the state value is known.</param>
    /// <param name="value">The state value.</param>
    /// <returns>The current state manager.</returns>
    public ScopedSettings SetBool(string name, bool value)
    {
        if (value)
        {
            Set(name, TrueValue);
        }
        else
        {
            Set(name, FalseValue);
        }

        return this;
    }

    /// <summary>
    /// Sets a value in the innermost state scope to an integer.
    /// </summary>
    /// <param name="name">A name by which the state value is known.</param>
    /// <param name="value">The state value.</param>
    /// <returns>The current state manager.</returns>
    public ScopedSettings SetInt(string name, int value)
    {
        Set(name, ValueBox<int>.Convert(value));
        return this;
    }
}
