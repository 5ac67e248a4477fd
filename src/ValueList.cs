/// <summary>
/// Converts a value interval to and from a configuration list of numbers: the interval spans the
/// listed values, and an empty interval is an empty list.
/// </summary>
internal sealed class ValueList : DescriptorBase<Interval>
{
    private static readonly SingletonBase<ValueList> instance = new DefaultSingleton<ValueList>();

    private readonly ConfigType schema;

    public static IBinder<Interval> Descriptor => instance.GetInstance();

    public override ConfigType Schema => schema;

    public override ConfigValue Serialize(Interval value)
    {
        ConfigValue list = schema.CreateValue().NewInstance();
        if (!value.IsEmpty)
        {
            list.Elements.AddNew().AsNumber = value.Min;
            list.Elements.AddNew().AsNumber = value.Max;
        }
        return list;
    }

    protected override Interval Deserialize(ConfigValue value)
    {
        if ((object)value.ValueType == (object)schema)
        {
            Interval result = Interval.Empty;
            if (!value.IsNull)
            {
                ConfigList elements = value.Elements;
                for (int i = 0; i < elements.Count; i++)
                    result = result.Include(elements.GetAt(i).AsNumber);
            }
            return result;
        }
        return base.Deserialize(value);
    }

    [Constructor]
    public ValueList()
    {
        schema = ConfigType.Number.MakeArray();
    }
}
