// Quad Tree
sealed class TileKeyQuadtree : CandidateSearch<PatchKey>
{
    protected override Rect2d ToRange(PatchKey key)
    {
        // The cell edge is 2^30 shifted right by the level. Level 0 spans 1073741824 and level 2
        // spans 268435456, and X and Y are cell counts at that size.
        int size = 1073741824 >> key.Level;
        return Rect2d.FromOriginAndSize((double)(key.X * size), (double)(key.Y * size), (double)size, (double)size);
    }

    protected override Orientation ToCategory(PatchKey key)
    {
        return key.Face;
    }

    protected override bool TryFromCategory(Orientation face, out PatchKey key)
    {
        // The Flat face is always allowed, and other faces only when the switch is On.
        if (face != Orientation.Flat && switchState != SwitchState.On)
        {
            key = PatchKey.Empty;
            return false;
        }
        // Each allowed face starts as a single level-0 key at (0,0).
        key = new PatchKey(face, 0, 0, 0);
        return true;
    }

    protected override bool IsDuplicate(PatchKey key, IDeque<PatchKey> queue)
    {
        // A key is split only while its children stay below maxLevel. With maxLevel 3, level 1
        // keys get four level-2 children and level 2 keys are not split.
        if (key.Level + 1 >= maxLevel) return false;
        for (int index = 0; index < 4; index++) queue.AddLast(key.Child(index));
        return true;
    }

    /// <summary>Constructs a new instance</summary>
    internal TileKeyQuadtree(SwitchState mode, int levels)
    {
        switchState = mode;
        maxLevel = levels;
    }

    readonly int maxLevel;

    readonly SwitchState switchState;
}
