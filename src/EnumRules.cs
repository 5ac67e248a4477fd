using System;

// Types with requirements on its members.
internal sealed class EnumRules : Checker<CoreTypeRegistry>
{
    public static readonly Checker<CoreTypeRegistry> Instance = new EnumRules();

    private EnumRules()
    {
    }

    public void Analyze(CoreTypeRegistry context, DiagnosticCollector result)
    {
        ObjectTreeUtil.Traverse<OverloadSet2>(context, false, enumType =>
        {
            if (enumType.IsPartial)
                return;

            // Ordinal range of enum items.
            Point range = Point.Empty;
            // Tracks whether any item has the value 0. Without one, default(T) names no member.
            bool hasZero = false;
            foreach (ConstantExpression item in enumType.Overloads)
            {
                int value;
                // The range grows to include every item, so for items 0, 1 and 3 the span is 4
                // while the count is 3.
                if ((value = item.IntValue.Raw) == 0)
                    hasZero = true;
                range = range.Include(value);
            }
            if (!hasZero)
                result.Report(enumType, false, DiagnosticSeverity.Warning, "Missing default enum item with ordinal value 0!");

            // Last enum item of bitwise enums combines all flags.
            if (AnnotationExtensions.HasAnnotation<FlagsAttribute>(enumType))
            {
                int otherFlags = 0;
                ConstantExpression allFlagsItem = null;
                foreach (ConstantExpression item in enumType.Overloads)
                {
                    int value;
                    value = item.IntValue.Raw;
                    // Items the traversal selects are treated as the all-flags item; when several
                    // are selected, the last one wins. Every other item is OR-ed into otherFlags.
                    if (ObjectTreeUtil.Traverse(item, null))
                        allFlagsItem = item;
                    else
                        otherFlags |= value;
                }
                if (allFlagsItem == null || allFlagsItem.IntValue.Raw != otherFlags)
                {
                    // With flags 1, 2 and 4, otherFlags is 7; an all-flags item of 8 gives combined 15, so
                    // the message offers both 7 and 15.
                    int combined = otherFlags | (allFlagsItem != null ? allFlagsItem.IntValue.Raw : 0);
                    result.Report(enumType, false, DiagnosticSeverity.Warning, otherFlags == combined
                        ? string.Format("Last enum item (all flags) must have the ordinal value {0}!", otherFlags)
                        : string.Format("Last enum item (all flags) must have the ordinal value {0} or if missing {1}!", otherFlags, combined));
                }
            }

            // Normal enums should form a contiguous ordinal range.
            else if (range.Size != enumType.Overloads.Count && !AnnotationExtensions.HasAnnotation<NonContiguousAttribute>(enumType))
                result.Report(enumType, false, DiagnosticSeverity.Suggestion, "Enum items should form a contiguous ordinal value range.");
        });
    }
}
