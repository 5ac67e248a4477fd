using System;

/// <summary>
/// Moves a terrain object along its animations, one step per drawn frame.
/// </summary>
internal sealed class ObjectAnimator
{
    private readonly ArrayList<Affine3d> frames = new ArrayList<Affine3d>();
    private int current;

    /// <summary>
    /// The number of frames that are still to be played.
    /// </summary>
    public int Count
    {
        get { return this.frames.Count - this.current; }
    }

    public void Add(Affine3d frame)
    {
        this.frames.Add(frame);
    }

    /// <summary>
    /// Places the object at the next frame; the view is the one that draws it.
    /// </summary>
    public void Animate(TerrainObject item, TerrainView view)
    {
        if(this.current < this.frames.Count)
        {
            item.Transform = this.frames.GetAt(this.current++);
        }
    }
}
