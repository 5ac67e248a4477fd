/*
 * Holds free-form dataset metadata as string pairs, keeps its keys in an ordinally sorted list,
 * and counts every change that alters a value. The seven Category fields are plain keys reached
 * through FieldName. Every write, whether from Set, Merge, copying or binary Decode, goes through
 * Set, so the key list and the counter stay in step. DatasetInfoSerializer maps the same data to a
 * config node with one text field per Category and a custom array of [key, value] pairs for the
 * rest.
 */
using System;

internal sealed class DatasetInfo : SerializableBase, INameLookup, IEquatable<INameLookup>, IFactory, ConfigBase
{
    /// <summary>
    /// Mirrors the dictionary's keys in ordinal order and is what Keys exposes, so Matches,
    /// CopyFrom and the serializer iterate in that order.
    /// </summary>
    private readonly IIndexedList<string> _customKeys;
    private readonly IDictionaryBase<string, string> _dictionary;
    /// <summary>
    /// Counts effective changes only. Setting a key to its current value, or removing a key that is
    /// not there, leaves it unchanged.
    /// </summary>
    private int _revision;

    public static IBinder<INameLookup> Serializer
    {
        get { return DatasetInfoSerializer.Instance.GetInstance(); }
    }

    public ConfigValue ToConfig()
    {
        return Serializer.ToValue(this);
    }

    public IReadOnlyList<string> Keys
    {
        get { return _customKeys; }
    }

    public int ChangeCount
    {
        get { return _revision; }
    }

    [HotPath, Factory]
    public static DatasetInfo From(INameLookup dset = null)
    {
        // An existing DatasetInfo is returned as is, not copied, so changes through the result
        // reach the caller's object. Null gives a new empty instance, and any other lookup is
        // copied.
        var i = dset as DatasetInfo;
        return i != null ? i : dset == null ? new DatasetInfo() : new DatasetInfo(dset);
    }

    public DatasetInfo()
        :base(TypeInfo)
    {
        _dictionary = new ConfigHashMap<string, string>(StringUtil.KeyComparer, StringUtil.ValueComparer, 12);
        _customKeys = new ArrayList<string>(12);
    }

    public DatasetInfo(INameLookup other)
        :base(TypeInfo)
    {
        _dictionary = new ConfigHashMap<string, string>(StringUtil.KeyComparer, StringUtil.ValueComparer, 12);
        _customKeys = new ArrayList<string>(12);
        CopyFrom(other);
    }

    [HotPath]
    public static string FieldName(Category field)
    {
        switch (field)
        {
            case Category.Name: return "Name";
            case Category.Version: return "Version";
            case Category.Description: return "Description";
            case Category.Copyright: return "Copyright";
            case Category.Citation: return "Citation";
            case Category.Weblink: return "Weblink";
            case Category.Remarks: return "Remarks";
        }
        TinmanException.ReportUnknownItem("DatasetInfo.GetFieldName", "DatasetInfoField", (int)field);
        return null;
    }

    /// <summary>
    /// Reads a count followed by that many key and value strings, storing each pair through Set, so
    /// every stored pair adds to ChangeCount.
    /// </summary>
    public override ISerializable Decode(int catalogVersion, BinaryStream2 stream)
    {
        _dictionary.Clear();
        int ctr = stream.GetInt();
        while (ctr-- > 0)
        {
            string key = stream.GetString();
            string value = stream.GetString();
            Set(key, value);
        }
        return this;
    }

    public bool Equals(INameLookup other)
    {
        if (other == null) return false;
        if (other == (object)this) return true;
        // Checks both directions because Matches only walks the keys of its second argument; a key
        // on one side only is compared against null.
        return Matches(this, other) && Matches(other, this);
    }

    public string Lookup(string key, string defaultValue = null)
    {
        return _dictionary.GetValueOrDefault(key, defaultValue);
    }

    public string Lookup(Category field, string defaultValue = null)
    {
        return Lookup(FieldName(field), defaultValue);
    }

    public override void Encode(int catalogVersion, BinaryStream2 stream)
    {
        stream.Put(_dictionary.Length);
        foreach (string key in _dictionary.FirstKeys)
        {
            stream.Put(key);
            stream.Put(_dictionary.GetValueOrDefault(key, null));
        }
    }

    /// <summary>
    /// A null value removes the key. Example: on an empty object, Set("Name", "A") adds the key and
    /// raises ChangeCount to 1. Repeating it leaves the count at 1, and Set("Name", null) then
    /// removes the key and makes the count 2.
    /// </summary>
    public DatasetInfo Set(string key, string value)
    {
        bool result;
        if (value != null)
        {
            // SetValue hands back the previous value, so null here means the key is new. The names
            // list is then re-sorted ordinally to keep Keys in order.
            string prev = _dictionary.SetValue(key, value);
            if (prev == null)
            {
                _customKeys.Add(key);
                ArrayUtil2<string>.Sort(_customKeys, StringUtil.OrdinalComparison);
            }
            result = !StringUtil.AreEqual(prev, value);
        }
        else
        {
            result = _dictionary.Remove(key, null) != null;
            _customKeys.Remove(key);
        }
        if (result) ++_revision;
        return this;
    }

    public DatasetInfo Set(Category field, string value)
    {
        return Set(FieldName(field), value);
    }

    /// <summary>
    /// Adds or overwrites every key of other but never removes keys that other lacks.
    /// </summary>
    public DatasetInfo Merge(INameLookup other)
    {
        CopyFrom(other);
        return this;
    }

    private static bool Matches(INameLookup l, INameLookup r)
    {
        for (int i = 0; i < r.Keys.Count; i++)
        {
            string key = r.Keys.GetAt(i);
            if (!StringUtil.AreEqual(l.Lookup(key, null), r.Lookup(key, null))) return false;
        }
        return true;
    }

    /// <summary>
    /// A key listed by other whose lookup returns null is removed here, because Set treats null as
    /// removal.
    /// </summary>
    private void CopyFrom(INameLookup other)
    {
        if (other == null || other == (object)this) return;
        IReadOnlyList<string> keys = other.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys.GetAt(i);
            Set(key, other.Lookup(key, null));
        }
    }

    public static readonly ReadContext TypeInfo = new ComponentFormatOf<DatasetInfo>("DatasetInfo", 22);
}

internal sealed class DatasetInfoSerializer : ConfiguratorObject<INameLookup>
{
    private readonly ClassType _nodeType;
    public override ConfigType Schema { get { return _nodeType; } }

    /// <summary>
    /// Reads only nodes of this exact schema. Empty named fields are skipped, and each custom
    /// element is read as a pair whose first two elements are the key and the value.
    /// </summary>
    protected override INameLookup Deserialize(ConfigValue a)
    {
        if (ReferenceEquals(a.ValueType, _nodeType))
        {
            var dset = new DatasetInfo();
            for (Category i = Category.Name; i <= Category.Remarks; ++i)
            {
                string fieldName = DatasetInfo.FieldName(i);
                string fieldValue = a.GetString(StringUtil.FirstToLower(fieldName), false);
                if (StringUtil.IsNullOrEmpty(fieldValue)) continue;
                dset.Set(i, fieldValue);
            }
            ConfigValue custom = a.GetChild("custom", false);
            if (!custom.IsNull)
            {
                for (int j = 0; j < custom.Elements.Count; j++)
                {
                    ConfigValue element = custom.Elements.GetAt(j);
                    string key = element.Elements.GetAt(0).AsString;
                    string value = element.Elements.GetAt(1).AsString;
                    dset.Set(key, value);
                }
            }
            return dset;
        }
        return base.Deserialize(a);
    }

    /// <summary>
    /// Writes non-empty named values under first-lowered field names, then puts every other key in
    /// custom. Keys whose first-lowered form matches any schema field, custom itself included, are
    /// left out of custom. Custom is attached only when it has entries.
    /// </summary>
    protected override ConfigValue ToValueCore(INameLookup instance)
    {
        ConfigValue node = _nodeType.CreateNode().NewInstance();
        for (Category i = Category.Name; i <= Category.Remarks; ++i)
        {
            string fieldName = DatasetInfo.FieldName(i);
            string fieldValue;
            if (StringUtil.IsNullOrEmpty( fieldValue = instance.Lookup(fieldName, null) ) ) continue;
            node.SetString(StringUtil.FirstToLower(fieldName), fieldValue);
        }
        ConfigValue custom = ConfigType.Text.ArrayOf().ArrayOf().CreateNode().NewInstance();
        foreach (string key in instance.Keys)
        {
            if (_nodeType.FindField(StringUtil.FirstToLower(key), false) != null) continue;
            ConfigValue kvp = custom.Elements.AddNew();
            kvp.NewInstance();
            kvp.Elements.AddNew().AsString = key;
            kvp.Elements.AddNew().AsString = instance.Lookup(key, null);
        }
        if (custom.Elements.Count > 0)
        {
            node.SetChild("custom", custom);
        }
        return node;
    }

    [Constructor]
    public DatasetInfoSerializer()
    {
        ClassTypeBuilder builder = ClassType.NewBuilder("Tinman.Dataset.Info", TerrainCacheConfig.Instance).WithConfigurator(this);
        for (Category i = Category.Name; i <= Category.Remarks; ++i)
        {
            builder.AddField(StringUtil.FirstToLower(DatasetInfo.FieldName(i)), ConfigType.Text, null, null);
        }
        builder.AddField("custom", ConfigType.Text.ArrayOf().ArrayOf(), null, null);
        _nodeType = builder.Build();
    }

    internal static readonly SingletonBase<DatasetInfoSerializer> Instance = new DefaultSingleton<DatasetInfoSerializer>();
}
