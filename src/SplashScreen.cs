/// <summary>
/// A widget that draws a fixed splash frame centered in the render context: it fills with one
/// color, draws a 160 by 140 box around the center, writes a title in a large font and two text
/// lines in a small font, and places a logo image that is loaded once at type initialization.
/// Render brackets drawing with BeginFrame and EndFrame and disposes the context afterwards, each
/// in a finally block, so a failed draw still ends the frame and releases the context. ToConfig
/// returns an empty value, so the widget stores no settings.
/// </summary>
internal sealed class SplashScreen : WidgetBase
{
    private static readonly IComparableKey logo = Drawable.FromImage(ImageLoader.Load(ResourcePackage.Instance.GetResourcePath("Resources/logo.pxb"), (ImageDefaults)null, true), LineFlags.None);

    public override ConfigValue ToConfig()
    {
        return ConfigValue.EmptyValue;
    }

    public override void Render()
    {
        RenderContext context = Canvas.Context;
        try
        {
            context.Reset();
            int centerX = context.Width / 2;
            int centerY = context.Height / 2;
            long fcolor = PackedColor.FromBytes(239, 239, 239, 255);
            long acolor = -281474976710656L;
            long bcolor = PackedColor.FromBytes(244, 88, 0, 255);

            context.BeginFrame();
            try
            {
                context.Draw(acolor);

                context.Draw(centerX - 80, centerY - 70, 160, 140, 25, bcolor, PackedColor.Scale(bcolor, 0.15), BorderFlags.All);

                context.Draw(context.Resources.Acquire<FontHandle>(FontHandle.Large, null), "Solvedex 3D SDK", centerX, centerY - 44, fcolor, TextFlags.Middle, acolor);
                FontHandle font = context.Resources.Acquire<FontHandle>(FontHandle.Small, null);
                context.Draw(font, "https://www.sdk-vendor.example", centerX, centerY + 34, fcolor, TextFlags.Center, acolor);
                context.Draw(font, "info@sdk-vendor.example", centerX, centerY + 46, fcolor, TextFlags.Center, acolor);

                context.Draw(context.Resources.Acquire<Drawable>(logo, null), centerX, centerY, TextFlags.None, -1L);
            }
            finally
            {
                context.EndFrame();
            }
        }
        finally
        {
            context.Dispose();
        }
    }
}
