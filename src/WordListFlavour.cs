/// <summary>
/// The kind of a naming word list of a project file.
/// </summary>
internal enum WordListFlavour
{
    Dictionary = 0,
    Reserved = 1,
    Abbreviation = 2,
    Designation = 3,
}
