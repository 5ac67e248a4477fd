using System;

/// <summary>
/// Per-slot layer data read by TerrainMaterial; flag 1 is Tint, 2 SecondaryTint, 4 Index and 8
/// UvScale.
/// </summary>
internal sealed class TerrainMaterialSlot : GraphicsObject2
{
	private Color4 tint = Color4.White;

	private Color4 secondaryTint = Color4.White;

	private int index;

	private Vector2f uvScale = Vector2f.One;

	public Color4 Tint => tint;

	public Color4 SecondaryTint => secondaryTint;

	public int Index => index;

	public Vector2f UvScale => uvScale;

	public TerrainMaterialSlot()
		: base("TerrainMaterialSlot")
	{
	}

	public override void Release()
	{
	}
}
