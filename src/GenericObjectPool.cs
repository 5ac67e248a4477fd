/*
 * Builds pool items with a type's parameterless constructor: DefaultPoolPolicy<T0>.Create
 * delegates to DefaultConstructorInvoker, which catches a TinmanException, reports it and returns
 * null instead of throwing.
 */
using System;

internal static class DefaultConstructorInvoker<T0> where T0 : class, new() {
    [Configure]
    public static T0 CreateDefault() {
        try {
            return Activator.CreateInstance<T0>();
        }
        catch (TinmanException exception) {
            TinmanException.ReportImpossible("DefaultConstructor.Invoke", exception);
            return default(T0);
        }
    }
}
internal sealed class DefaultPoolPolicy<T0> : ObjectFactory<T0> where T0 : class, new() {
    public override T0 Create() {
        return DefaultConstructorInvoker<T0>.CreateDefault();
    }
    private DefaultPoolPolicy() {
    }
    [Singleton]
    public static readonly Handle<T0> Instance = new DefaultPoolPolicy<T0>();
}
