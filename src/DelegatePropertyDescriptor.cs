/*
 * Exposes one property of a struct type TComponent through a getter delegate and an optional
 * setter delegate. Because the component is a value type, writing goes through WithValue, which
 * unboxes the component, passes it with the new value to the setter and returns the component the
 * setter yields.
 */
using System;

internal sealed class DelegatePropertyDescriptor<TComponent, TValue> : DelegatePropertyDescriptorBase where TComponent : struct
{
    private readonly System.Func<TComponent, TValue> getter;

    private readonly System.Func<TComponent, TValue, TComponent> setter;

    public override System.Type ComponentType
    {
        get
        {
            return typeof(TComponent);
        }
    }

    public override bool IsReadOnly
    {
        get
        {
            // Read-only exactly when no setter was passed to the constructor.
            return setter == null;
        }
    }

    public override System.Type PropertyType
    {
        get
        {
            return typeof(TValue);
        }
    }

    public override object WithValue(object component, object value)
    {
        // Both arguments are unboxed by cast, so a component or value of another type throws
        // InvalidCastException. A setter is required, so callers check IsReadOnly first.
        return this.setter.Invoke((TComponent)component, (TValue)value);
    }

    public override bool CanResetValue(object component)
    {
        return true;
    }

    public override object GetValue(object component)
    {
        return this.getter.Invoke((TComponent)component);
    }

    public DelegatePropertyDescriptor(string name, System.Func<TComponent, TValue> getter, System.Func<TComponent, TValue, TComponent> setter = null) : base(name)
    {
        this.getter = getter;
        this.setter = setter;
    }

    public override void ResetValue(object component)
    {
    }

    public override bool ShouldSerializeValue(object component)
    {
        return true;
    }

    public override void SetValue(object component, object value)
    {
    }
}
