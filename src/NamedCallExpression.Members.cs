internal sealed partial class NamedCallExpression
{
    MethodName PrimitiveType.ReferenceName => symbolName;
}
