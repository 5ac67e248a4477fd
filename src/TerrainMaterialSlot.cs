/*
 * Holds one terrain layer's texture index, two tints and UV scale, which TerrainMaterial reads by
 * flag bits during upload; Release has nothing to clear.
 */
using System;

internal sealed class TerrainMaterialSlot : GraphicsObject2
{
	private Color tint = Color.White;

	private Color secondaryTint = Color.White;

	private int index;

	private Vector2f uvScale = Vector2f.One;

	public Color Tint => tint;

	public Color SecondaryTint => secondaryTint;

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
