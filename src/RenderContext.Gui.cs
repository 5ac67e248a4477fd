using System;
using System.Collections.Generic;

/// <summary>
/// The GUI's drawing onto the widget canvas: boxes, lines, bitmap-font text and images, placed by
/// the translation and cut by the clip of <c>RenderContext.Widgets.cs</c>.
/// </summary>
internal partial class RenderContext
{
    private static readonly int[] ChannelShifts = { 32, 16, 0, 48 };

    private Size2 origin = Size2.Zero;
    private Rect clip = Rect.Everything;
    private readonly List<Rect> clips = new List<Rect>();
    private ColorBuffer canvas;
    private int[] swizzle = { 0, 1, 2, 3 };
    private float lineWidth = 1f;
    private bool inFrame;
    private int frameCount;

    /// <summary>The pixels the GUI is drawn into, sized to the device's viewport when first used.</summary>
    public ColorBuffer WidgetCanvas
    {
        get
        {
            if (canvas == null)
            {
                Rect viewport = device != null ? device.Viewport : Rect.FromSize(0, 0, 1, 1);
                canvas = ColorBuffer.Create(Math.Max(1, viewport.Width), Math.Max(1, viewport.Height));
            }
            return canvas;
        }
        set { canvas = value; }
    }

    /// <summary>The current translation.</summary>
    public Size2 Origin => origin;

    public void Translate(int dx, int dy)
    {
        origin = new Size2(origin.X + dx, origin.Y + dy);
    }

    public void Translate(Size2 offset)
    {
        Translate(offset.X, offset.Y);
    }

    public int Width => WidgetCanvas.Width4;

    public int Height => WidgetCanvas.Height4;

    /// <summary>0: outlines are one pixel wide; otherwise borders are drawn with their own widths.</summary>
    public int RenderMode { get; set; }

    public float LineWidth
    {
        get { return lineWidth; }
        set { lineWidth = value; }
    }

    /// <summary>The frames finished since the context was made.</summary>
    public int FrameCount => frameCount;

    /// <summary>Puts back the translation, clip, line width and channel order.</summary>
    public void Reset()
    {
        origin = Size2.Zero;
        clip = Rect.Everything;
        clips.Clear();
        lineWidth = 1f;
        swizzle = new int[] { 0, 1, 2, 3 };
    }

    public void BeginFrame()
    {
        Reset();
        inFrame = true;
    }

    public void EndFrame()
    {
        if (inFrame)
        {
            inFrame = false;
            frameCount++;
        }
    }

    /// <summary>Ends the frame the draws so far belong to.</summary>
    public void FinishFrame()
    {
        inFrame = true;
        EndFrame();
    }

    /// <summary>Gives the context back: the painting state is put back, the canvas is kept.</summary>
    public void Dispose()
    {
        EndFrame();
        Reset();
    }

    /// <summary>Channel order of images: the source channel (0 red, 1 green, 2 blue, 3 alpha) of each output channel.</summary>
    public void SetSwizzle(int red, int green, int blue, int alpha)
    {
        swizzle = new int[] { red & 3, green & 3, blue & 3, alpha & 3 };
    }

    private static int AlignAxis(int flags, int nearFlag, int farFlag, int far, int near)
    {
        if (flags == nearFlag)
        {
            return near;
        }
        if (flags == farFlag)
        {
            return far;
        }
        // No flag, or both: the middle.
        return near + (far - near) / 2;
    }

    /// <summary>Horizontal alignment: <paramref name="far"/> is where a right-aligned box starts.</summary>
    public static int Align(TextFlags flags, int far, int near)
    {
        return AlignAxis((int)(flags & TextFlags.HorizontalMask), (int)TextFlags.Left, (int)TextFlags.Right, far, near);
    }

    /// <summary>Vertical alignment: <paramref name="far"/> is where a bottom-aligned box starts; plus <paramref name="offset"/>.</summary>
    public static int Align(TextFlags flags, int far, int near, int offset)
    {
        return AlignAxis((int)(flags & TextFlags.VerticalMask), (int)TextFlags.Top, (int)TextFlags.Bottom, far, near) + offset;
    }

    /// <summary>Fills the whole canvas with the colour.</summary>
    public void Draw(long color)
    {
        ColorBuffer target = WidgetCanvas;
        target.FillRect(0, 0, target.Width4, target.Height4, color);
    }

    /// <summary>A box with rounded corners (those in <paramref name="corners"/>): outline colour, then fill colour.</summary>
    public void Draw(int x, int y, int width, int height, int radius, long stroke, long fill, BorderFlags corners)
    {
        if (width <= 0 || height <= 0)
        {
            return;
        }
        radius = Math.Max(0, Math.Min(radius, Math.Min(width, height) / 2));
        ColorBuffer target = WidgetCanvas;
        for (int row = 0; row < height; row++)
        {
            // Rows within the radius of a rounded corner are inset on that side, along the arc.
            int insetLeft = CornerInset(radius, row, height - 1 - row, corners, BorderFlags.TopLeft, BorderFlags.BottomLeft);
            int insetRight = CornerInset(radius, row, height - 1 - row, corners, BorderFlags.TopRight, BorderFlags.BottomRight);
            int start = x + insetLeft;
            int end = x + width - insetRight;
            if (stroke != 0L && (row == 0 || row == height - 1))
            {
                Span(target, start, end, y + row, stroke);
                continue;
            }
            if (stroke != 0L)
            {
                Span(target, start, start + 1, y + row, stroke);
                Span(target, end - 1, end, y + row, stroke);
                start++;
                end--;
            }
            if (fill != 0L)
            {
                Span(target, start, end, y + row, fill);
            }
        }
    }

    private static int CornerInset(int radius, int fromTop, int fromBottom, BorderFlags corners, BorderFlags topCorner, BorderFlags bottomCorner)
    {
        int distance;
        if ((corners & topCorner) != 0 && fromTop < radius)
        {
            distance = radius - fromTop;
        }
        else if ((corners & bottomCorner) != 0 && fromBottom < radius)
        {
            distance = radius - fromBottom;
        }
        else
        {
            return 0;
        }
        double dy = distance - 0.5;
        return radius - (int)Math.Round(Math.Sqrt(Math.Max(0.0, radius * radius - dy * dy)));
    }

    /// <summary>Pixels [start, end) of row y (relative to the translation), cut by the clip and the canvas.</summary>
    private void Span(ColorBuffer target, int start, int end, int y, long color)
    {
        start += origin.X;
        end += origin.X;
        y += origin.Y;
        if (y < Math.Max(0, clip.MinY) || y > Math.Min(target.Height4 - 1, clip.MaxY))
        {
            return;
        }
        start = Math.Max(Math.Max(start, clip.MinX), 0);
        end = (int)Math.Min(Math.Min(end, clip.MaxX + 1L), target.Width4);
        if (end > start)
        {
            target.FillRect(start, y, end - start, 1, color);
        }
    }

    public void DrawFrame(int x, int y, int width, int height, int radius, long stroke, long fill, BorderFlags corners)
    {
        Draw(x, y, width, height, radius, stroke, fill, corners);
    }

    /// <summary>A border of the given corner style (its radius), <see cref="LineWidth"/> pixels wide.</summary>
    public void DrawBorder(int x, int y, int width, int height, int style, long stroke, long fill, BorderFlags corners)
    {
        Draw(x, y, width, height, style, stroke, fill, corners);
        int inset = 1;
        while (inset < (int)lineWidth && stroke != 0L)
        {
            Draw(x + inset, y + inset, width - 2 * inset, height - 2 * inset, Math.Max(0, style - inset), stroke, 0L, corners);
            inset++;
        }
    }

    public void DrawBorder(Rect box, int style, long fill, long stroke, BorderFlags corners)
    {
        DrawBorder(box.MinX, box.MinY, box.Width, box.Height, style, stroke, fill, corners);
    }

    public void DrawRectangle(int x, int y, int width, int height, long stroke, long fill)
    {
        Draw(x, y, width, height, 0, stroke, fill, BorderFlags.None);
    }

    public void DrawHorizontalLine(int x, int y, int length, long color)
    {
        Draw(x, y, length, 1, 0, 0L, color, BorderFlags.None);
    }

    public void DrawVerticalLine(int x, int y, int length, long color)
    {
        Draw(x, y, 1, length, 0, 0L, color, BorderFlags.None);
    }

    /// <summary>A vertical line at x from y0 to y1.</summary>
    public void DrawVerticalSpan(int x, int y0, int y1, long color)
    {
        DrawVerticalLine(x, y0, y1 - y0, color);
    }

    /// <summary>Text anchored at (x, y) by the flags; a non-zero background fills the text's box first.</summary>
    public void DrawText(FontHandle font, string text, int x, int y, long color, TextFlags flags, long background)
    {
        if (font == null || string.IsNullOrEmpty(text) || font.Image == null)
        {
            return;
        }
        Size2 size = TextMeasure.Measure(font, text, 0, -1);
        int left = Align(flags, x - size.Width, x);
        int top = Align(flags, y - size.Height, y, 0);
        if (background != 0L)
        {
            Draw(left, top, size.Width, size.Height, 0, 0L, background, BorderFlags.None);
        }
        int pen = left;
        for (int i = 0; i < text.Length; i++)
        {
            GlyphShadow glyph = font.GetGlyph(text[i]);
            if (glyph != null)
            {
                DrawGlyph(font.Image, glyph, pen, top, color);
                pen += glyph.Advance;
            }
            if (i + 1 < text.Length)
            {
                pen += font.GetAdvance(text[i], text[i + 1]);
            }
        }
    }

    public void DrawText(FontHandle font, string text, int x, int y, long color, TextFlags flags)
    {
        DrawText(font, text, x, y, color, flags, 0L);
    }

    public void Draw(FontHandle font, string text, int x, int y, long color, TextFlags flags, long background)
    {
        DrawText(font, text, x, y, color, flags, background);
    }

    public void DrawChar(FontHandle font, char character, int x, int y, long color, TextFlags flags)
    {
        DrawText(font, character.ToString(), x, y, color, flags, 0L);
    }

    /// <summary>The glyph's inked pixels (half dark or more on white, as PixelFont reads the image) in the colour.</summary>
    private void DrawGlyph(ColorBuffer image, GlyphShadow glyph, int penX, int top, long color)
    {
        ColorBuffer target = WidgetCanvas;
        Rect source = glyph.Font;
        for (int row = 0; row < source.Height; row++)
        {
            for (int column = 0; column < source.Width; column++)
            {
                long texel = image.GetPixel(source.MinX + column, source.MinY + row);
                if (PixelFontBuilder.ToAlphaValue(texel) < 0x8000)
                {
                    Plot(target, penX + glyph.Spacing.X + column, top + glyph.Spacing.Y + row, color);
                }
            }
        }
    }

    /// <summary>The image scaled to width by height, anchored at (x, y), tinted by the colour (-1: untinted).</summary>
    public void DrawImage(Drawable image, int x, int y, int width, int height, TextFlags flags, long tint)
    {
        if (image == null || image.Pixels == null || image.Width <= 0 || image.Height <= 0)
        {
            return;
        }
        int left = Align(flags, x - width, x);
        int top = Align(flags, y - height, y, 0);
        BlitImage(image, left, top, width, height, tint, false);
    }

    /// <summary>The image at its own size, anchored at (x, y).</summary>
    public void Draw(Drawable image, int x, int y, TextFlags flags, long tint)
    {
        if (image != null)
        {
            DrawImage(image, x, y, image.Width, image.Height, flags, tint);
        }
    }

    /// <summary>The image's shape in one colour (a highlight pass under the image).</summary>
    public void DrawSilhouette(Drawable image, int x, int y, TextFlags flags, long color)
    {
        if (image == null || image.Pixels == null)
        {
            return;
        }
        BlitImage(image, Align(flags, x - image.Width, x), Align(flags, y - image.Height, y, 0), image.Width, image.Height, color, true);
    }

    private void BlitImage(Drawable image, int left, int top, int width, int height, long color, bool solid)
    {
        ColorBuffer target = WidgetCanvas;
        ColorBuffer pixels = image.Pixels;
        Rect region = image.Region;
        Size2 offset = image.Offset;
        for (int row = 0; row < height; row++)
        {
            // Nearest sampling in the drawable's box, then into the region placed at its offset.
            int boxY = (int)((long)row * image.Height / height) - offset.Y;
            if (boxY < 0 || boxY >= region.Height)
            {
                continue;
            }
            for (int column = 0; column < width; column++)
            {
                int boxX = (int)((long)column * image.Width / width) - offset.X;
                if (boxX < 0 || boxX >= region.Width)
                {
                    continue;
                }
                long texel = Swizzle(pixels.GetPixel(region.MinX + boxX, region.MinY + boxY));
                if (PackedColor.IsTransparent(texel))
                {
                    continue;
                }
                long value = solid ? color : (color == -1L ? texel : PackedColor.Multiply(texel, color));
                Plot(target, left + column, top + row, value);
            }
        }
    }

    private long Swizzle(long color)
    {
        long result = 0L;
        for (int channel = 0; channel < 4; channel++)
        {
            result |= ((color >> ChannelShifts[swizzle[channel]]) & 0xFFFFL) << ChannelShifts[channel];
        }
        return result;
    }

    /// <summary>One pixel at (x, y) relative to the translation, when inside the clip and the canvas.</summary>
    private void Plot(ColorBuffer target, int x, int y, long color)
    {
        Span(target, x, x + 1, y, color);
    }
}
