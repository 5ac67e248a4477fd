using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Acronyms are matched regardless of case, but keywords only with the exact casing they were
/// given.
/// </summary>
internal sealed class CaseInsensitiveSet
{
    private readonly HashSet<string> keywords;
    private readonly HashSet<string> acronyms;

    /// <summary>
    /// <para>Initializes a new instance of the <see cref="CaseInsensitiveSet"/> class.</para>
    /// </summary>
    /// <param name="acronymList">
    /// <para>The acronyms.</para>
    /// </param>
    /// <param name="keywordList">
    /// <para>The keywords.</para>
    /// </param>
    public CaseInsensitiveSet(IEnumerable<string> acronymList, IEnumerable<string> keywordList)
    {
        // Acronyms are stored upper-cased with the invariant culture, so lookups behave the same
        // under any current culture.
        acronyms = new HashSet<string>(acronymList.Select(g => g.ToUpperInvariant()));
        keywords = new HashSet<string>(keywordList);
    }

    /// <summary>
    /// <para>Checks if the specified string is defined as a keyword, or is an acronym.</para>
    /// </summary>
    /// <param name="value">
    /// <para>The string to check.</para>
    /// </param>
    public bool ContainsIgnoreCase(string value)
    {
        return keywords.Contains(value) || acronyms.Contains(value.ToUpperInvariant());
    }
}
