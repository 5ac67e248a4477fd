/*
 * Helpers for the code writers. They classify symbols and declarations: access kind, accessor
 * names, member-access operator, and whether a type counts as system or managed. They also pick
 * out non-static OwnerScope members that need extra handling and supply comparison delegates. The
 * last one writes a filtered, optionally sorted list of items to a SourceWriter under an optional
 * comment header, then restores the writer's wrap setting.
 */
using System;
using System.Collections.Generic;

internal static partial class CodeExtensions {
    /// <summary>
    /// Public is tested first, so a symbol flagged both public and protected maps to Public. A
    /// symbol that is neither public nor protected is Private.
    /// </summary>
    public static AccessKind GetAccessKind(this Symbol symbol) {
        if (symbol.IsPublic) return AccessKind.Public;
        if (!symbol.IsProtected) return AccessKind.Private;
        return AccessKind.Protected;
    }

    /// <summary>
    /// Only non-plain ValueNode2 properties get a prefix. For a property named Count, getter true
    /// gives GetCount and false gives SetCount, and every other symbol keeps its bare name.
    /// </summary>
    public static string GetAccessorName(Symbol symbol, bool getter) {
        if (!(symbol is ValueNode2 property)) return symbol.Name.Value;
        if (property.IsPlainAccessor) return symbol.Name.Value;

        return getter ? "Get" + symbol.Name.Value : "Set" + symbol.Name.Value;
    }

    /// <summary>
    /// Lazily yields non-static OwnerScope members of declaration.Methods, skipping static ones and
    /// other symbols. A member is yielded when it is in included, or when its resolved type is a
    /// delegate, has a declaration of kind 0, or is a class with the Nullable annotation. Each
    /// check ends with continue, so no member is yielded twice.
    /// </summary>
    public static IEnumerable<OwnerScope> EnumerateStaticMembers(this DeclarationBase declaration, ISequence<OwnerScope> included = null) {
        foreach (Symbol member in declaration.Methods) {
            OwnerScope field = member as OwnerScope;
            if (field == null || field.IsStatic) continue;

            if (included != null && included.Contains(field)) {
                yield return field;
                continue;
            }

            LookupResult lookup = field.Scope4.Value;
            if (lookup.Is(SymbolKind.Delegate)) {
                yield return field;
                continue;
            }
            if (lookup.HasDeclaration && lookup.Declaration.Kind == 0) {
                yield return field;
                continue;
            }
            if (lookup.Is(SymbolKind.Class) && AnnotationExtensions.HasAnnotation(field, WellKnownNames.NullableName)) {
                yield return field;
            }
        }
    }

    public static string GetMemberAccessOperator(this LookupResult lookup) {
        if (lookup.Is(SymbolKind.Struct) || lookup.Is(SymbolKind.Value) || lookup.Is(SymbolKind.Reference)) return ".";
        return "->";
    }

    public static bool IsPlainProperty(this Symbol symbol) {
        return symbol.IsExported && !symbol.IsConcrete;
    }

    public static bool IsSystemType(this DeclarationBase declaration) {
        return declaration.FullName.BeginsWith("::System");
    }

    public static bool IsManagedType(this DeclarationBase declaration) {
        if (declaration is OverloadSet2) return true;
        if (declaration is StructDeclaration) return true;
        if (declaration is TypeSymbol3) return true;

        return (declaration.FullName == WellKnownNames.StringName) ||
            declaration.IsDerivedFrom(WellKnownNames.ExceptionType);
    }

    public static bool AreEqualKinds(Context a, Context b) { return a == b; }
    public static int CompareByName(DeclarationBase a, DeclarationBase b) { return a.FullName.CompareTo(b.FullName); }
    public static int CompareKinds(Context a, Context b) { return a.CompareTo(b); }
    public static int CompareByIndex(OrderedItem a, OrderedItem b) { return a.Index.CompareTo(b.Index); }

    /// <summary>
    /// A null in items is a group separator: it sets a pending break that attaches to the next kept
    /// item. Break flags are tracked only when no comparison is given and wrap is on, because
    /// sorting would separate flags from their items. For example, unsorted items A, null, B give
    /// flags false, true, so a line end is written between A and B.
    /// </summary>
    public static void WriteSortedItems<TItem, TSource>(SourceWriter writer, string header, TSource exclude, IEnumerable<TSource> items, Comparison<TItem> comparison, ItemFormatter<TItem> formatter, ItemFilter<TSource> filter, bool keepCompact = false) where TItem : class where TSource : class {
        List<TItem> selected = new List<TItem>(16);
        List<bool> breaks = comparison == null && !writer.SuppressWrap ? new List<bool>(16) : null;
        bool pendingBreak = false;

        foreach (TSource item in items) {
            if (item == null) {
                pendingBreak = true;
                continue;
            }
            if (!(item is TItem)) continue;

            if (filter != null) {
                // With a filter, exclusion is left to the filter, and true means skip. The plain
                // reference test against exclude applies only when there is no filter.
                if (filter.Invoke(item, exclude)) continue;
            }
            else if (item == exclude) continue;

            selected.Add(item as TItem);
            breaks?.Add(pendingBreak);
            pendingBreak = false;
        }

        if (selected.Count <= 0) return;

        if (comparison != null) selected.Sort(comparison);

        bool suppressWrap = writer.SuppressWrap;
        // Compact mode stays on only if it was already on and keepCompact is set. The original
        // setting is restored after the items.
        writer.SuppressWrap = suppressWrap & keepCompact;
        if (header != null && !writer.SuppressWrap) {
            writer.Write("// " + header);
            writer.EndLine();
        }

        for (int i = 0; i < selected.Count; i++) {
            if (breaks != null && breaks[i]) writer.EndLine();
            writer.Write(formatter.Invoke(selected[i]));
        }

        writer.SuppressWrap = suppressWrap;
        writer.EndLine();
    }
}
