/// <summary>
/// A named item whose Lookup maps an Ellipsoid to an IRangeValue.
/// </summary>
internal interface IBindingLookup : INamedItem, ISerializable, IFactory, System.IEquatable<INamedItem>
{
	IRangeValue Lookup(Ellipsoid ellipsoid);
}
