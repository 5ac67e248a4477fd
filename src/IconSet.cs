using System;
using System.Collections.Generic;

/// <summary>
/// A table of icons cut from one atlas image. Every icon is drawn in a cell of the same size, its
/// atlas part placed at its offset inside the cell.
/// </summary>
internal class IconSet
{
    private readonly int cellWidth;
    private readonly int cellHeight;
    private readonly Drawable atlas;
    private readonly Dictionary<string, Icon> icons = new Dictionary<string, Icon>();

    protected IconSet(int cellWidth, int cellHeight, Drawable atlas)
    {
        this.cellWidth = cellWidth;
        this.cellHeight = cellHeight;
        this.atlas = atlas;
    }

    public Size2 CellSize => new Size2(cellWidth, cellHeight);

    public Drawable Atlas => atlas;

    /// <summary>Registers the atlas part (x, y, width, height) drawn at (offsetX, offsetY) in the cell.</summary>
    public Icon Add(string name, int x, int y, int width, int height, int offsetX, int offsetY)
    {
        Icon icon = new Icon(this, name, Rect.FromSize(x, y, width, height), new Size2(offsetX, offsetY));
        icons[name] = icon;
        return icon;
    }

    /// <summary>The icon registered under <paramref name="name"/>, or null.</summary>
    public Icon Get(string name)
    {
        Icon icon;
        return icons.TryGetValue(name, out icon) ? icon : null;
    }

    internal Drawable Render(Icon icon)
    {
        return atlas.Crop(icon.Source, CellSize, icon.Offset);
    }
}
