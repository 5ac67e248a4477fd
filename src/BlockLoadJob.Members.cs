/// <summary>The names the canvas and copy code use for the three parts.</summary>
internal partial struct BlockLoadJob<T0, T1, T2>
{
    public T0 Source => First;

    public T1 Target => Second;

    public T2 Area => Third;

    public static BlockLoadJob<T0, T1, T2> Of(T0 first, T1 second, T2 third) => Create(first, second, third);
}
