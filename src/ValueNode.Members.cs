internal sealed partial class ValueNode
{
    ContractExpression IHeaderProvider.Header => contract;

    DocBlockContent IMarkerSource.Marker => content;
}
