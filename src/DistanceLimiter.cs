/// <summary>
/// The distance beyond which objects and attachments are not drawn; zero for no limit.
/// </summary>
internal sealed class DistanceLimiter : Attachment
{
    public double Distance;
}
