/*
 * Identifies a dataset by a Guid128 and a revision that is never negative. A config binding reads
 * both from a node; nodes of any other type go to the base class.
 */
using System;

[Tag]
[Flag]
[Inline]
internal partial struct DatasetId : IEquatable<DatasetId>, IComparable<DatasetId>
{
    /// <summary>
    /// Never assigned, so it holds the struct default, whose Revision is 0 rather than the
    /// constructor's default of 1.
    /// </summary>
    public static readonly DatasetId Empty;
    public readonly Guid128 Guid;
    public readonly int Revision;

    public static IBinder<DatasetId> Serializer
    {
        get { return DatasetIdSerializer.Instance.GetInstance(); }
    }

    public DatasetId(Guid128 guid, int revision = 1)
    {
        Guid = guid;
        Revision = MathUtil.Max(0, revision);
    }
}

internal sealed partial class DatasetIdSerializer : DescriptorBase<DatasetId>
{
    private readonly ClassType _nodeType;
    public override ConfigType Schema { get { return _nodeType; } }

    /// <summary>
    /// A missing or empty guid string gives Guid128.Empty, and the revision passes through the
    /// constructor's clamp to zero or more.
    /// </summary>
    protected override DatasetId Deserialize(ConfigValue value)
    {
        if (ReferenceEquals(value.ValueType, _nodeType))
        {
            var guid_str = value.GetString("guid", false);
            Guid128 guid;
            if (StringUtil.IsNullOrEmpty(guid_str))
            {
                guid = Guid128.Empty;
            }
            else
            {
                guid = Guid128.Parse(guid_str);
            }
            int version = value.GetInt("revision");
            return new DatasetId(guid, version);
        }
        return base.Deserialize(value);
    }

    [Constructor]
    public DatasetIdSerializer()
    {
        _nodeType = ClassType.NewBuilder("Tinman.Dataset.Id", TerrainCacheConfig.Instance)
            .AddFieldWithDefault("guid", ConfigType.Text, "# != null")
            .AddFieldWithDefault("revision", ConfigType.Integer, "# >= 0")
            .Build();
    }

    internal static readonly SingletonBase<DatasetIdSerializer> Instance = new DefaultSingleton<DatasetIdSerializer>();
}
