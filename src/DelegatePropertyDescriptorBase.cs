/*
 * Base for PropertyDescriptor types created with no attributes. Its defaults report values as
 * neither resettable nor serialized, and it adds an abstract WithValue that returns the component
 * with a value applied.
 */
using System;
using System.ComponentModel;

internal abstract class DelegatePropertyDescriptorBase : PropertyDescriptor
{
    public override bool CanResetValue(object component)
    {
        return false;
    }

    public abstract object WithValue(object component, object value);

    public override bool ShouldSerializeValue(object component)
    {
        return false;
    }

    protected DelegatePropertyDescriptorBase(string name) : base(name, new System.Attribute[0])
    {
    }
}
