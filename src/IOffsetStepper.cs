/// <summary>
/// A contract with one Step taking an x, y position and a distance.
/// </summary>
[InterfaceContract]
internal interface IOffsetStepper
{
	void Step(int x, int y, int distance);
}
