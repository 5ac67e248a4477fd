/// <summary>
/// Delegate returning the IUnitValue for an int index.
/// </summary>
internal delegate IUnitValue ShapeProvider(int index);
