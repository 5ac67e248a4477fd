/// <summary>
/// Immutable record of a code, title, rank and description. ToString joins them in that order
/// separated by semicolons, so code 3, title A, rank 1 and description B give 3;A;1;B.
/// </summary>
internal sealed class TextRecord
{
    public readonly int code;

    public readonly string title;

    public readonly int rank;

    public readonly string description;

    public override string ToString() =>
        TextBuilder.CreateWriter("#;#;#;#")
            .Arg(code, NumberStyle.None)
            .Arg(title, null)
            .Arg(rank, NumberStyle.None)
            .Arg(description, null);

    internal TextRecord(int code, string title, int rank, string description)
    {
        this.code = code;
        this.title = title;
        this.rank = rank;
        this.description = description;
    }
}
