/// <summary>
/// Checks licence keys and opens the data sealed with them for LicenceDomain. The product's
/// verification data is not part of this program, so no key is accepted and no sealed data is
/// opened: the licence check stays in force.
/// </summary>
internal sealed class LicenceStore
{
    private wb seedMixer;

    /// <summary>
    /// Sets the function that mixes the build flags into the verification seed.
    /// </summary>
    internal void __n13717ef2873c471090065994(wb mixer)
    {
        seedMixer = mixer;
    }

    /// <summary>
    /// Checks a decoded key (null asks whether the store is open without one). A positive result
    /// accepts it; here every key, and no key, is refused.
    /// </summary>
    internal int __nb104fe81cc6fdb0f1606ef27(sbyte[] key)
    {
        return seedMixer == null ? -1 : 0;
    }

    /// <summary>
    /// Gives the sealed key of a licensed resource id, or null for an id the store does not hold;
    /// this store holds none.
    /// </summary>
    internal string __n3842b5e9ccf3a37a47b03d94(int id)
    {
        return null;
    }

    /// <summary>
    /// Opens sealed data into output and returns its negated size (null output asks for the size).
    /// Without an accepted key nothing opens, so the size is always zero.
    /// </summary>
    internal int __n004722074c6950c53a096461(sbyte[] input, sbyte[] output)
    {
        return 0;
    }
}
