internal sealed partial class MemberGroup2
{
    public override ReferenceNode.ChildCollectionReference<GroupNode2, IContainer> Method => Scope5;
}
