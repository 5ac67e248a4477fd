/// <summary>
/// Categories; Unknown = 0.
/// </summary>
internal enum Category
{
	Unknown = 0, Alpha, Beta, Gamma, Delta, Epsilon, Zeta, Eta
}
