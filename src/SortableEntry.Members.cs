using System;

internal partial struct SortableEntry
{
    public bool Equals(SortableEntry other)
    {
        return this.SortKey == other.SortKey && this.Start.Equals(other.Start) && this.End.Equals(other.End)
            && this.LeftNode.Equals(other.LeftNode) && this.RightNode.Equals(other.RightNode) && this.Payload.Equals(other.Payload);
    }
}
