/// <summary>
/// An effect whose ProcessRange changes no particle data.
/// </summary>
internal sealed class NullEffect : ChannelEffectBase
{
	public override void ProcessRange(int start, int count)
	{
	}
}
