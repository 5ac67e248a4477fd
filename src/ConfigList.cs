using System.Collections.Generic;

/// <summary>The elements of a config array value; new elements are created with the element type.</summary>
internal sealed class ConfigList
{
    private readonly ConfigType elementType;
    private readonly List<ConfigValue> items = new List<ConfigValue>();

    public ConfigList(ConfigType elementType)
    {
        this.elementType = elementType;
    }

    public int Count
    {
        get { return items.Count; }
    }

    public ConfigValue GetAt(int index)
    {
        return items[index];
    }

    /// <summary>Appends a new value of the element type and returns it, to be filled by the caller.</summary>
    public ConfigValue AddNew()
    {
        ConfigValue value = elementType.CreateValue();
        items.Add(value);
        return value;
    }

    /// <summary>True when an element equals the value.</summary>
    public bool Contains(ConfigValue value)
    {
        foreach (ConfigValue item in items)
        {
            if (item.Equals(value))
            {
                return true;
            }
        }
        return false;
    }

    public void Clear()
    {
        items.Clear();
    }

    /// <summary>The number of elements (the same as <see cref="Count"/>).</summary>
    public int Size => Count;

    public ConfigValue Get(int index) => GetAt(index);

    public ConfigValue GetItem(int index) => GetAt(index);

    // Other names under which callers append a new element to fill.
    public ConfigValue Add() => AddNew();

    public ConfigValue AddItem() => AddNew();

    public ConfigValue Append() => AddNew();

    public ConfigValue AddEntry() => AddNew();
}
