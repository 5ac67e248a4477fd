/// <summary>
/// The device block shared by the effects: it carries the graphics API profile the effect was built
/// for, which picks the passes an effect declares.
/// </summary>
internal sealed partial class DeviceState : GraphicsObject2
{
    private readonly Direction3 profile;

    public DeviceState(Direction3 profile) : base("Device")
    {
        this.profile = profile;
    }

    public Direction3 Profile => profile;

    public Direction3 Api => profile;

    public override void Release()
    {
    }
}
