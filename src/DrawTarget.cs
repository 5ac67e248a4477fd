/*
 * Abstract drawing target: subclasses report Dimensions and Render into a ColorBuffer, optionally
 * limited to an area, and ClipRegion defaults to an empty path.
 */
using System;

internal abstract partial class DrawTarget : DisposableBase, ISessionHandle, Disposable, IDisposableResource, IDisposable, ErrorContext
{
    public virtual FilePath ClipRegion
    {
        get
        {
            return FilePath.Empty;
        }
    }

    public abstract Vector2f Dimensions
    {
        get;
    }

    public abstract void Render(ColorBuffer target, Rect2f area = default(Rect2f));

    protected DrawTarget() : base(false)
    {
    }
}
