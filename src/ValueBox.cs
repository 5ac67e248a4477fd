using System;

/// <summary>Boxing and unboxing of T with a fallback for values of another type.</summary>
internal static class ValueBox<T>
{
    public static T Unbox(object value, T fallback) => value is T t ? t : fallback;
    public static object Box(T value) => value;
    public static T Convert(object value, T fallback) => Unbox(value, fallback);
    public static object Convert(T value) => value;
}
