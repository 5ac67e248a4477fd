/// <summary>Brings the device states of an effect up to date before it draws.</summary>
internal static class EffectStateTracker
{
    /// <summary>Applies the changed states; with <paramref name="flush"/> every state is applied again.</summary>
    public static void Update<T0, T1, T2, T3, T4>(EffectBase<T0, T1, T2, T3, T4> effect, bool flush) where T0 : GraphicsObject2 where T1 : class where T2 : class where T3 : class where T4 : class
    {
        effect.ApplyStates(flush);
    }
}
