/// <summary>
/// How a value of a type is passed or held in generated C++: by value, as a const reference (In),
/// by reference (Ref), as an out argument, or as the object itself (Self).
/// </summary>
internal enum PassingMode
{
    Value,
    In,
    Ref,
    Out,
    Self
}
