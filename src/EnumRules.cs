using System;

// Types with requirements on its members.
internal sealed class EnumRules : Checker<CoreTypeRegistry>
{
    public static readonly Checker<CoreTypeRegistry> Instance = new EnumRules();

    private EnumRules()
    {
    }

    public void Analyze(CoreTypeRegistry a, DiagnosticCollector b)
    {
        ObjectTreeUtil.Traverse<OverloadSet2>(a, false, x =>
        {
            if (x.IsPartial)
                return;

            // Ordinal range of enum items.
            Point range = Point.Empty;
            // Tracks whether any item has the value 0. Without one, default(T) names no member.
            bool ac = false;
            foreach (ConstantExpression item in x.Overloads)
            {
                int a2;
                // The range grows to include every item, so for items 0, 1 and 3 the span is 4
                // while the count is 3.
                if ((a2 = item.IntValue.Raw) == 0)
                    ac = true;
                range = range.Include(a2);
            }
            if (!ac)
                b.Report(x, false, DiagnosticSeverity.Warning, "Missing default enum item with ordinal value 0!");

            // Last enum item of bitwise enums combines all flags.
            if (AnnotationExtensions.HasAnnotation<FlagsAttribute>(x))
            {
                int ib = 0;
                ConstantExpression ix = null;
                foreach (ConstantExpression item in x.Overloads)
                {
                    int a2;
                    a2 = item.IntValue.Raw;
                    // Items the traversal selects are treated as the all-flags item; when several
                    // are selected, the last one wins. Every other item is OR-ed into ib.
                    if (ObjectTreeUtil.Traverse(item, null))
                        ix = item;
                    else
                        ib |= a2;
                }
                if (ix == null || ix.IntValue.Raw != ib)
                {
                    // With flags 1, 2 and 4, ib is 7; an all-flags item of 8 gives combined 15, so
                    // the message offers both 7 and 15.
                    int combined = ib | (ix != null ? ix.IntValue.Raw : 0);
                    b.Report(x, false, DiagnosticSeverity.Warning, ib == combined
                        ? string.Format("Last enum item (all flags) must have the ordinal value {0}!", ib)
                        : string.Format("Last enum item (all flags) must have the ordinal value {0} or if missing {1}!", ib, combined));
                }
            }

            // Normal enums should form a contiguous ordinal range.
            else if (range.Size != x.Overloads.Count && !AnnotationExtensions.HasAnnotation<NonContiguousAttribute>(x))
                b.Report(x, false, DiagnosticSeverity.Suggestion, "Enum items should form a contiguous ordinal value range.");
        });
    }
}
