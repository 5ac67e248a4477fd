/// <summary>
/// Draws an on-screen indicator for a CameraController inside the configured rect. In free mode it
/// draws a gizmo at the rect's centre, fed with the orbit mode's inversion flag and the current
/// zoom, plus a "free camera" caption. Otherwise it projects the follow pivot (controller.Offset)
/// to the screen, draws two circles there, and captions drag, orbit or move according to
/// Follow.StateCode. Both Settings and Controller must be set before Mark draws anything.
/// </summary>
internal sealed class CameraOverlay : IMarker
{
    private Rect bounds;
    private CameraController controller;
    private readonly GizmoBuffer gizmo;

    public Rect Settings
    {
        set
        {
            bounds = value;
        }
    }
    public CameraController Controller
    {
        set
        {
            controller = value;
        }
    }

    public CameraOverlay()
    {
        bounds = Rect.Empty;
        gizmo = new GizmoBuffer();
    }

    public void Mark(RenderContext context)
    {
        if (controller == null || bounds.IsEmpty)
        {
            return;
        }
        IDispatchVisitor visitor = controller.Context;
        // The gizmo's context mirrors the controller's: it is detached when the controller has
        // none.
        if (visitor == null)
        {
            gizmo.Notify();
        }
        else
        {
            gizmo.Attach(visitor);
        }

        FontHandle font = (FontHandle)context.Resources.Get(FontHandle.DefaultKey, null);
        if (controller.IsTransitioning)
        {
            gizmo.SetInverted(controller.Damping.InvertControls);
            gizmo.Zoom = controller.Rig.State.Zoom;
            // Without the default font the free-mode gizmo and caption are both skipped.
            if (font != null)
            {
                Size2 center = bounds.Center;
                // The gizmo draws around its own origin, so the context is moved to the rect's
                // centre and back afterwards.
                context.Translate(center);
                gizmo.Mark(context);
                context.Translate(center.Negate());
                context.DrawText(font, "- free camera -", bounds.Center.X, bounds.Bottom - 5, -2678980608L, TextFlags.Center, -281474976710656L);
                return;
            }
        }
        else
        {
            IMathOpsExt ext = controller.Rig as IMathOpsExt;
            Vector32 screen;
            // Rigs that implement IMathOpsExt use the limited projection; others fall back to
            // plain screen projection.
            if (ext != null)
            {
                screen = ProjectionHelpers.ProjectWithLimit(ext, controller.Offset, 25.0);
            }
            else
            {
                screen = Converter.ToVector32(CameraViewExtensions.ToScreen(controller.Rig, controller.Offset), 0f);
            }
            // Nothing is drawn when the projected point is invalid.
            if (!screen.IsInvalid)
            {
                // The projected point is relative to the rect, so it is shifted by the rect's
                // top-left corner.
                screen = screen.Offset((float)bounds.Left, (float)bounds.Top, 0f);
                context.Translate(screen.XY);
                context.DrawCircle(0f, 0f, 18f, -281474976710656L, 3689573994723278847L);
                context.DrawCircle(0f, 0f, 5f, -3689573994723278848L, -2678980608L);
                context.PopTransform();
                string text;
                // StateCode 0 yields no caption, but the circles are still drawn.
                switch (controller.Follow.StateCode)
                {
                    case 1:
                        {
                            text = "- drag camera -";
                            break;
                        }
                    case 2:
                        {
                            text = "- orbit camera -";
                            break;
                        }
                    case 3:
                        {
                            text = "- move camera -";
                            break;
                        }
                    default:
                        {
                            text = null;
                            break;
                        }
                }
                if (text != null && font != null)
                {
                    context.DrawText(font, text, bounds.Center.X, bounds.Bottom - 5, -2678980608L, TextFlags.Center, -281474976710656L);
                }
            }
        }
    }
}
