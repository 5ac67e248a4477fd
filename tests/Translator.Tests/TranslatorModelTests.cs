using System.IO;
using System.Linq;
using Xunit;

public class TranslatorModelTests
{
    private sealed class Node : ContextBase
    {
        public ContextBase Parent => null;

        public void OnAfterLoad()
        {
        }

        public void WriteTo(BinaryWriter writer, int mode)
        {
        }
    }

    [Fact]
    public void ReferenceTracker_CountsLinks_UntilTheLastOneIsRemoved()
    {
        var tracker = ReferenceTracker.Instance;
        var source = new Node();
        var target = new Node();
        tracker.AddReference(source, target);
        tracker.AddReference(source, target);

        tracker.RemoveReference(source, target);
        Assert.Same(target, tracker.FindReferencedBy(source, (ReferenceFilter<ContextBase, Node>)null).Single());
        Assert.Same(source, tracker.FindReferencedBy(target, (ReferenceFilter<Node, ContextBase>)null).Single());

        tracker.RemoveReference(source, target);
        Assert.Empty(tracker.FindReferencedBy(source, (ReferenceFilter<ContextBase, Node>)null));
        Assert.Empty(tracker.FindReferencedBy(target, (ReferenceFilter<Node, ContextBase>)null));
    }

    [Fact]
    public void ReferenceTracker_Unlink_ForgetsTheItemInBothRoles()
    {
        var tracker = ReferenceTracker.Instance;
        var a = new Node();
        var b = new Node();
        var c = new Node();
        tracker.AddReference(a, b);
        tracker.AddReference(b, c);

        tracker.Unlink(b);

        Assert.Empty(tracker.FindReferencedBy(a, (ReferenceFilter<ContextBase, Node>)null));
        Assert.Empty(tracker.FindReferencedBy(c, (ReferenceFilter<Node, ContextBase>)null));
    }
}
