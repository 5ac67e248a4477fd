/*
 * Tests whether a node carries an attribute, either by name through FindAttribute or by attribute
 * type through its well-known name.
 */
using System;

internal static class AnnotationExtensions
{
    public static bool HasAnnotation(this IAnnotatable node, string name)
    {
        return node.FindAttribute(name) != null;
    }

    public static bool HasAnnotation<T0>(this IAnnotatable node)
        where T0 : Attribute
    {
        return node.HasAnnotation(WellKnownNames.NameOf<T0>());
    }
}
