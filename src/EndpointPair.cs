/*
 * Holds two shapes as a pair; First is fixed after construction while Second stays writable.
 */
#pragma warning disable 0162
#pragma warning disable 0429
#pragma warning disable 0219
#pragma warning disable 1591

#region Types

internal sealed class EndpointPair
{
    #region EndpointPair(Shape, Shape)

    internal EndpointPair(Shape first, Shape second)
    {
        First = first;
        Second = second;
    }

    #endregion
    #region Fields

    public Shape Second;

    public readonly Shape First;

    #endregion
}


#endregion
