/// <summary>
/// An image computed by an operation: its reader is the operation's worker
/// (<see cref="CreateWorker"/>) and its configuration the operation's description
/// (<see cref="DescribeOperation"/>).
/// </summary>
internal abstract class ImageOperation : ImageValue
{
    protected abstract IMutableMeasurement CreateWorker(Axes axes);

    protected abstract ConfigValue DescribeOperation();

    protected sealed override IMutableMeasurement Realize(Axes axes) => CreateWorker(axes);

    protected sealed override ConfigValue BuildConfig() => DescribeOperation();
}
