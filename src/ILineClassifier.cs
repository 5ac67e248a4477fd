/// <summary>
/// Tells, line by line, whether source text lies inside a delimited region.
/// </summary>
internal interface ILineClassifier
{
    LineState ParseLine(string line);
}
