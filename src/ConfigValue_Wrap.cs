/*
 * Runs external producers and virtual-field handlers through SafeInvoker and turns any captured
 * error into a ConfigException that names the field. Each call builds a small wrapper holding its
 * inputs and a result slot, since the delegate passed to SafeInvoker receives only an ignored
 * object.
 */
using System.Collections.Generic;

internal class ConfigValueWrap
{
    /// <summary>
    /// Result slot shared by the subclasses: the invoked target writes it, and the static helpers
    /// read it after SafeInvoker returns.
    /// </summary>
    protected ConfigValue result;
    internal static ConfigValue CallExternal(Producer func1, VariableDeclaration field, IReadOnlyList<ConfigValue> argv)
    {
        ExternalCallWrap wrap = new ExternalCallWrap(func1, field, argv);
        ErrorInfo error = SafeInvoker<object>.InvokeSafely("ConfigValue_Wrap.CallExternalFunction", new ReleaseAction<object>(wrap.InvokeTarget), null);
        if (error != null)
            throw ConfigException.FunctionCallError("ConfigValue_Wrap.CallExternalFunction", field.Name, error);

        return wrap.result;
    }
    /// <summary>
    /// The result is preset before the call so the handler fills the caller's value in place; that
    /// same object is returned.
    /// </summary>
    internal static ConfigValue GetVirtual(Handler vtableBinder, IFactory domain, VariableDeclaration field, ConfigValue result)
    {
        VirtualFieldWrap wrap = new VirtualFieldWrap(vtableBinder, domain, field.Name);
        wrap.result = result;
        ErrorInfo error = SafeInvoker<object>.InvokeSafely("ConfigValue_Wrap.GetVirtualField", new ReleaseAction<object>(wrap.InvokeSetter), null);
        if (error != null)
            throw ConfigException.VirtualFieldError("ConfigValue_Wrap.GetVirtualField", field.ResolvedType2.TypeName, field.Name, error);

        return wrap.result;
    }
    public ConfigValueWrap()
    {
    }
}

internal sealed class ExternalCallWrap : ConfigValueWrap
{
    private readonly IReadOnlyList<ConfigValue> _argv;
    private readonly Producer _func1;
    private readonly VariableDeclaration _field;
    internal ExternalCallWrap(Producer func1, VariableDeclaration field, IReadOnlyList<ConfigValue> argv)
    {
        this._argv = argv;
        this._func1 = func1;
        this._field = field;
    }
    internal void InvokeTarget([Ignored] object _)
    {
        this.result = this._func1(this._field, this._argv);
    }
}

internal sealed class VirtualFieldWrap : ConfigValueWrap
{
    private readonly Handler _vtableBinder;
    private readonly IFactory _domain;
    private readonly string _path;
    internal VirtualFieldWrap(Handler vtableBinder, IFactory domain, string path)
    {
        this._vtableBinder = vtableBinder;
        this._domain = domain;
        this._path = path;
    }
    /// <summary>
    /// Passes the domain, the field name and the preset result to the handler.
    /// </summary>
    internal void InvokeSetter([Ignored] object _)
    {
        this._vtableBinder(this._domain, this._path, this.result);
    }
}
