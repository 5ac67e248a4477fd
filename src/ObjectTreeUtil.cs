using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Walks, copies and describes trees of model objects. A node's children are the objects its
/// slots own; its siblings are the other items of the slot that holds it.
/// </summary>
internal static class ObjectTreeUtil
{
    /// <summary>
    /// Calls <paramref name="action"/> for every node below <paramref name="root"/> (and for the
    /// root itself when <paramref name="includeRoot"/> is set) that is a <typeparamref name="T"/>,
    /// parents before children, in slot order.
    /// </summary>
    public static void Traverse<T>(ContextBase root, bool includeRoot, Action<T> action) where T : class
    {
        if (includeRoot && root is T item)
            action(item);
        Walk(root, action);
    }

    public static void ForEach<T>(ContextBase root, bool includeRoot, Action<T> action) where T : class => Traverse(root, includeRoot, action);

    public static void VisitAll<T>(ContextBase root, bool includeRoot, Action<T> action) where T : class => Traverse(root, includeRoot, action);

    public static void VisitDescendants<T>(ContextBase root, bool includeRoot, Action<T> action) where T : class => Traverse(root, includeRoot, action);

    public static void CollectDescendants<T>(ContextBase root, bool includeRoot, Action<T> action) where T : class => Traverse(root, includeRoot, action);

    private static void Walk<T>(ContextBase node, Action<T> action) where T : class
    {
        var parent = node as ObjectBase;
        if (parent == null)
            return;
        for (int i = 0; i < parent.ChildCount; i++)
        {
            var slot = parent.GetChild(i) as PersistableObject;
            if (slot == null)
                continue;
            ContextBase child;
            for (int k = 0; (child = slot.GetChildAt(k)) != null; k++)
            {
                // Only the slot that owns a node leads to it, so a node that a list merely
                // references is not visited twice.
                if (child is ObjectBase owned && owned.Container != slot)
                    continue;
                if (child is T item)
                    action(item);
                Walk(child, action);
            }
        }
    }

    /// <summary>
    /// The <typeparamref name="T"/> nodes that <paramref name="root"/> or a node below it refers
    /// to, as the reference tracker counts them, that pass <paramref name="filter"/> (null passes
    /// all).
    /// </summary>
    public static IEnumerable<T> Traverse<T>(ContextBase root, ReferenceFilter<ContextBase, T> filter) where T : class, ContextBase
    {
        var nodes = new List<ContextBase> { root };
        Walk<ContextBase>(root, nodes.Add);
        foreach (ContextBase node in nodes)
        {
            foreach (T target in ReferenceTracker.Instance.FindReferencedBy<T>(node, filter))
                yield return target;
        }
    }

    /// <summary>
    /// True when <paramref name="root"/> or a node below it refers to a node that passes
    /// <paramref name="filter"/>.
    /// </summary>
    public static bool Traverse(ContextBase root, ReferenceFilter<ContextBase, ContextBase> filter)
    {
        return Traverse<ContextBase>(root, filter).Any();
    }

    /// <summary>
    /// The <typeparamref name="T"/> nodes that <paramref name="root"/> refers to and that match.
    /// </summary>
    public static IEnumerable<T> FindAll<T>(ContextBase root, Func<T, bool> predicate) where T : class, ContextBase
    {
        return Traverse<T>(root, null).Where(predicate);
    }

    /// <summary>
    /// Runs the checkers on <paramref name="root"/> and on every <typeparamref name="T"/> below it.
    /// </summary>
    public static void RunCheckers<T>(ContextBase root, DiagnosticCollector result, params Checker<T>[] checkers) where T : class, ContextBase
    {
        var runner = new RuleRunner<T>().AddRules(checkers);
        Traverse<T>(root, true, node => runner.RunRules(node, result, false));
    }

    public static ContextBase Create(ContextBase item, PersistenceContext context) => Clone(item, context);

    /// <summary>
    /// A deep copy of <paramref name="item"/>: a new object of its type whose slots copy the
    /// source's slots. The copy has no parent.
    /// </summary>
    public static ContextBase Clone(ContextBase item, PersistenceContext context)
    {
        var source = item as ObjectBase;
        if (source == null)
            return item;
        var copy = (ObjectBase)Activator.CreateInstance(item.GetType(), true);
        for (int i = 0; i < source.ChildCount; i++)
        {
            Child from = source.GetChild(i);
            if (from != null && copy.GetChild(i) is PersistableObject slot)
                slot.CopyFrom(from, context);
        }

        return copy;
    }

    /// <summary>
    /// Takes <paramref name="item"/> out of the slot that holds it.
    /// </summary>
    public static void DetachFromParent(ContextBase item)
    {
        var node = item as ObjectBase;
        if (node == null || node.Container == null)
            return;
        (node.Container as PersistableObject)?.RemoveChild(item);
        node.Container = null;
    }

    /// <summary>
    /// The nearest node, from <paramref name="node"/> up, that stands in a list slot (a statement
    /// rather than a part of an expression); the node itself when none does.
    /// </summary>
    public static ContextBase Unwrap(ContextBase node)
    {
        for (ContextBase current = node; current != null; current = current.Parent)
        {
            if ((current as ObjectBase)?.Container is IEnumerable)
                return current;
        }

        return node;
    }

    private static PersistableObject SlotOf(ContextBase node)
    {
        return (node as ObjectBase)?.Container as PersistableObject;
    }

    private static ContextBase SiblingAt(ContextBase node, int offset)
    {
        PersistableObject slot = SlotOf(node);
        if (slot == null)
            return null;
        int index = slot.IndexOfChild(node) + offset;
        return index >= 0 ? slot.GetChildAt(index) : null;
    }

    public static ContextBase GetPrevious(ContextBase node) => SiblingAt(node, -1);

    public static ContextBase PreviousSibling(ContextBase node) => SiblingAt(node, -1);

    public static ContextBase GetNext(ContextBase node) => SiblingAt(node, 1);

    /// <summary>
    /// The siblings before (<paramref name="step"/> -1) or after (+1) <paramref name="node"/>,
    /// nearest first.
    /// </summary>
    private static IEnumerable<ContextBase> Siblings(ContextBase node, int step)
    {
        for (ContextBase current = SiblingAt(node, step); current != null; current = SiblingAt(current, step))
            yield return current;
    }

    public static bool IsFirst(ContextBase node) => SiblingAt(node, -1) == null;

    /// <summary>
    /// True when every sibling after <paramref name="node"/> is one that <paramref name="skip"/>
    /// passes over (null skips none).
    /// </summary>
    public static bool IsLast(ContextBase node, Func<ContextBase, bool> skip)
    {
        return Siblings(node, 1).All(sibling => skip != null && skip(sibling));
    }

    /// <summary>
    /// True when no earlier sibling is a <typeparamref name="T"/> that matches.
    /// </summary>
    public static bool IsFirstMatching<T>(ContextBase node, Func<T, bool> predicate) where T : class
    {
        return !Siblings(node, -1).OfType<T>().Any(predicate);
    }

    /// <summary>
    /// True when no later sibling is a <typeparamref name="T"/> that matches.
    /// </summary>
    public static bool IsLastMatching<T>(ContextBase node, Func<T, bool> predicate) where T : class
    {
        return !Siblings(node, 1).OfType<T>().Any(predicate);
    }

    public static bool IsPrecededBy<T>(ContextBase node, Func<T, bool> predicate) where T : class => !IsFirstMatching(node, predicate);

    public static bool IsFollowedBy<T>(ContextBase node, Func<T, bool> predicate) where T : class => !IsLastMatching(node, predicate);

    /// <summary>
    /// Where <paramref name="node"/> stands in its tree, from the root down: each step names the
    /// owner's field that holds the node, its index in a list, and the node's type.
    /// </summary>
    public static string Describe(ContextBase node)
    {
        var parts = new List<string>();
        for (ContextBase current = node; current != null; current = current.Parent)
        {
            string part = current.GetType().Name;
            PersistableObject slot = SlotOf(current);
            if (slot != null)
                part = slot.OwnerFieldName + (slot is IEnumerable ? "[" + slot.IndexOfChild(current) + "]" : "") + ":" + part;
            parts.Insert(0, part);
        }

        return string.Join("/", parts);
    }

    public static string DescribeOrDefault(ContextBase node, string fallback)
    {
        return node == null ? fallback : Describe(node);
    }
}
