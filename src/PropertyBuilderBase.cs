using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

/// <summary>
/// Type converter that shows the parts of an immutable value as properties; a changed part
/// rebuilds the value through the part's setter (see CreateInstance).
/// </summary>
internal abstract class PropertyBuilderBase<T> : ExpandableObjectConverter
{
    private readonly bool readOnly;
    private readonly List<Part> parts = new List<Part>();

    protected PropertyBuilderBase(bool readOnly)
    {
        this.readOnly = readOnly;
    }

    protected void Def<TValue>(string name, Func<T, TValue> getter, Func<T, TValue, T> setter) => AddProperty(name, getter, setter);

    protected void AddProperty<TValue>(string name, Func<T, TValue> getter, Func<T, TValue, T> setter)
    {
        parts.Add(new Part(name, typeof(TValue), v => getter(v), (v, x) => setter(v, (TValue)x)));
    }

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
        var result = new PropertyDescriptor[parts.Count];
        for (int i = 0; i < parts.Count; i++)
            result[i] = new PartDescriptor(parts[i]);
        return new PropertyDescriptorCollection(result);
    }

    /// <summary>Parses the text form of a value (as typed into a property grid); without an override, text is not convertible.</summary>
    protected virtual T ConvertFromString(string text) => (T)base.ConvertFrom(null, null, text);

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
        sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) =>
        value is string text ? ConvertFromString(text) : base.ConvertFrom(context, culture, value);

    public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) => !readOnly;

    /// <summary>Rebuilds the value from the edited parts, starting from the default value.</summary>
    public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
    {
        T value = default(T);
        foreach (Part part in parts)
        {
            if (propertyValues.Contains(part.Name))
                value = part.Setter(value, propertyValues[part.Name]);
        }
        return value;
    }

    private sealed class Part
    {
        public readonly string Name;
        public readonly Type Type;
        public readonly Func<T, object> Getter;
        public readonly Func<T, object, T> Setter;

        public Part(string name, Type type, Func<T, object> getter, Func<T, object, T> setter)
        {
            Name = name;
            Type = type;
            Getter = getter;
            Setter = setter;
        }
    }

    private sealed class PartDescriptor : PropertyDescriptor
    {
        private readonly Part part;

        public PartDescriptor(Part part) : base(part.Name, null)
        {
            this.part = part;
        }

        public override Type ComponentType => typeof(T);
        public override Type PropertyType => part.Type;

        // The value is immutable: edits go through CreateInstance.
        public override bool IsReadOnly => true;
        public override bool CanResetValue(object component) => false;
        public override object GetValue(object component) => part.Getter((T)component);
        public override void ResetValue(object component) => throw new NotSupportedException();
        public override void SetValue(object component, object value) => throw new NotSupportedException();
        public override bool ShouldSerializeValue(object component) => false;
    }
}
