/// <summary>What a change invalidates; values rise with the amount of work (the strongest pending one is kept).</summary>
internal enum CaseKind
{
    None = 0,
    Style = 1,
    Arrange = 2,
    InvalidateArrange = 2,
    InvalidateBoundsChanged = 4,
    Layout = 4,
    InvalidateMeasure = 4,
    Collapsible = 4,
    Ceiling = 5
}
