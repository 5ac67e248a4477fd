using System;

/// <summary>
/// The free-camera gizmo: a ring whose size follows the zoom, with four key marks around it (W, A,
/// S, D) that light up while their key is held. Drawn around the context's translation.
/// </summary>
internal sealed class GizmoBuffer : IMarker
{
    private const long Outline = -281474976710656L;
    private const long Lit = -1L;
    private const long Unlit = 3689573994723278847L;

    private IDispatchVisitor keys;
    private bool inverted;

    public double Zoom { get; set; } = 1d;

    /// <summary>Reads the held keys from the visitor from now on.</summary>
    public void Attach(IDispatchVisitor visitor)
    {
        keys = visitor;
    }

    /// <summary>Forgets the visitor: no key is shown as held.</summary>
    public void Notify()
    {
        keys = null;
    }

    /// <summary>With inverted controls forward and back swap places.</summary>
    public void SetInverted(bool value)
    {
        inverted = value;
    }

    public void Mark(RenderContext context)
    {
        // The ring grows by 6 pixels per doubling of the zoom, between 8 and 30 pixels.
        double zoom = Zoom > 0d ? Zoom : 1d;
        float ring = (float)Math.Clamp(16d + 6d * Math.Log2(zoom), 8d, 30d);
        context.DrawCircle(0f, 0f, ring, Outline, Unlit);
        float offset = ring + 8f;
        DrawKey(context, 0f, inverted ? offset : -offset, KeyCode.W);
        DrawKey(context, 0f, inverted ? -offset : offset, KeyCode.S);
        DrawKey(context, -offset, 0f, KeyCode.A);
        DrawKey(context, offset, 0f, KeyCode.D);
    }

    private void DrawKey(RenderContext context, float x, float y, KeyCode key)
    {
        bool held = keys != null && keys.MatchesRegister(key);
        context.DrawCircle(x, y, 5f, Outline, held ? Lit : Unlit);
    }
}
