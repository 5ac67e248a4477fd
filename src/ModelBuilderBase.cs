/// <summary>Builds a derived model node (such as an outline) from the nodes of a model.</summary>
internal abstract class ModelBuilderBase
{
    /// <summary>The node for the model under the attributes; passed is the node of an earlier call to update, or null.</summary>
    public abstract ModelNode CreateDrawData(IModelNode model, ModelAttributes attributes, ModelNode passed);
}
