/// <summary>
/// How tightly a rule binds when written as grammar text; a higher value binds tighter.
/// </summary>
internal enum Precedence
{
    None,
    Choice,
    Sequence,
    Except,
    Atom
}
