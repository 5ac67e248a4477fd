/// <summary>
/// Keys for INameLookup.Lookup(Category), numbered 0 through 14 with no gaps or shared values.
/// </summary>
internal enum Category
{
	Unknown = 0, Alpha, Beta, Gamma, Delta, Epsilon, Zeta, Eta,
	Citation = 8,
	Copyright = 9,
	Description = 10,
	Name = 11,
	Remarks = 12,
	Version = 13,
	Weblink = 14,
}
