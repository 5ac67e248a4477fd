internal sealed class ConfigHashMap<TKey, TValue>
{
}
