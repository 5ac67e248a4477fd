/// <summary>
/// What a path or scope filter decides; Exclude is the default (0), so an empty filter admits
/// nothing unless its default result says Include.
/// </summary>
internal enum FilterResult
{
    Exclude = 0,
    Include = 1,
}
