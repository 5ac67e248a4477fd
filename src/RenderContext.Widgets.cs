using System;

/// <summary>
/// The clip stack and the filled boxes widgets paint with, recorded like the other draws of
/// <see cref="RenderContext"/>; coordinates are relative to the current translation.
/// </summary>
internal partial class RenderContext
{
    private IconResources icons;

    /// <summary>The icon images, fetched through the resource cache of this context.</summary>
    public IconResources Icons => icons ??= new IconResources(this);

    /// <summary>The device rectangle drawing goes to.</summary>
    public Rect Viewport
    {
        get { return device.Viewport; }
        set { device.SetViewport(value); }
    }

    /// <summary>Narrows the clip to the given rectangle; false when nothing of it stays visible. Every push pairs with a <see cref="PopClip"/>.</summary>
    public bool PushClip(int x, int y, int width, int height)
    {
        clips.Add(clip);
        clip = Rect.FromSize(x + origin.X, y + origin.Y, width, height).Intersect(clip);
        return !clip.IsEmpty;
    }

    public bool PushClip(Rect rect)
    {
        return PushClip(rect.MinX, rect.MinY, rect.Width, rect.Height);
    }

    public void PopClip()
    {
        if (clips.Count == 0)
        {
            clip = Rect.Everything;
            return;
        }
        clip = clips[clips.Count - 1];
        clips.RemoveAt(clips.Count - 1);
    }

    /// <summary>A rectangle outlined in <paramref name="stroke"/> and filled with <paramref name="fill"/> (0: not drawn).</summary>
    public void FillRect(int x, int y, int width, int height, long stroke, long fill)
    {
        DrawRectangle(x, y, width, height, stroke, fill);
    }

    /// <summary>A box filled with <paramref name="fill"/> and outlined in <paramref name="stroke"/>, the corners in <paramref name="corners"/> rounded by the radius.</summary>
    public void FillRect(int x, int y, int width, int height, int radius, long fill, long stroke, BorderFlags corners)
    {
        Draw(x, y, width, height, radius, stroke, fill, corners);
    }

    public void FillRect(Rect rect, int radius, long fill, long stroke, BorderFlags corners)
    {
        FillRect(rect.MinX, rect.MinY, rect.Width, rect.Height, radius, fill, stroke, corners);
    }

    public void DrawBox(Rect rect, int radius, long fill, long stroke, BorderFlags corners)
    {
        FillRect(rect, radius, fill, stroke, corners);
    }

    /// <summary>The x of an item placed by the horizontal part of the alignment in free space that starts at start.</summary>
    public static int AlignOffset(TextFlags alignment, int free, int start)
    {
        return Align(alignment, start + free, start);
    }

    /// <summary>The anchor x between start and end for text drawn with the alignment.</summary>
    public static int AlignX(TextFlags alignment, int end, int start)
    {
        return Align(alignment, end, start);
    }

    /// <summary>Runs the device's pending work before a frame is drawn.</summary>
    public void ProcessPending()
    {
        if (device != null)
            device.TryComplete();
    }

    /// <summary>Waits until the loader has created every resource requested while drawing.</summary>
    public void CompleteLoads()
    {
        if (loader != null)
            loader.Flush();
        if (device != null)
            device.Flush();
    }

    /// <summary>Takes the context for the calling thread; a thread may take it again.</summary>
    public bool Lock()
    {
        System.Threading.Monitor.Enter(clips);
        return true;
    }

    /// <summary>Releases one take of <see cref="Lock"/>.</summary>
    public void Unlock()
    {
        System.Threading.Monitor.Exit(clips);
    }

    /// <summary>The icons of a render context: each is a resource key resolved in the context's cache.</summary>
    internal sealed class IconResources
    {
        private readonly RenderContext context;

        public IconResources(RenderContext context)
        {
            this.context = context;
        }

        /// <summary>The icon's image, or the fallback's when the icon cannot be made.</summary>
        public IGridCell Resolve(IComparableKey icon, IComparableKey fallback)
        {
            return context.Resources.GetOrCreate(icon, fallback);
        }

        public Drawable GetDrawable(IComparableKey icon, IComparableKey fallback)
        {
            return (Drawable)Resolve(icon, fallback);
        }
    }
}
