internal sealed partial class IntHashTable
{
    /// <summary>Adds the key with value 0 unless it is already present (Touch); returns its slot.</summary>
    public int Add(int key) => Touch(key);
}
