/// <summary>
/// Pairs a primary and a secondary TextureTile with two blend vectors and a blend factor, all
/// written at the batch's own index. Its flag mask folds in bit 1 for the primary tile and bit 2
/// for the secondary, and BindBuffer, SetAllFlags and Release all pass on to both tiles.
/// </summary>
internal sealed class TexturingBatch : GraphicsObject2
{
	public readonly TextureTile PrimaryTile = new TextureTile();

	public readonly TextureTile SecondaryTile = new TextureTile();

	private int index;

	private int blend0Slot = -1;

	private int blend1Slot = -1;

	private int blendFactorSlot = -1;

	private FloatVector4 blend0 = FloatVector4.Zero;

	private FloatVector4 blend1 = FloatVector4.Zero;

	private float blendFactor;

	public TexturingBatch()
		: base("TexturingBatch")
	{
	}

	public override void Upload(ITableSource table, bool force = false)
	{
		long flags = GetFlags();
		// Bits 1 and 2 come from the two tiles through GetFlags; force uploads both tiles
		// regardless.
		if (force || (flags & 1L) != 0L)
		{
			PrimaryTile.Upload(table, force);
		}
		if (force || (flags & 2L) != 0L)
		{
			SecondaryTile.Upload(table, force);
		}
		if ((flags & 4L) != 0L)
		{
			table.SetVector4(blend0Slot, index, blend0);
		}
		if ((flags & 8L) != 0L)
		{
			table.SetVector4(blend1Slot, index, blend1);
		}
		if ((flags & 0x10L) != 0L)
		{
			table.SetFloat(blendFactorSlot, index, blendFactor);
		}
	}

	public override long GetFlags()
	{
		return base.GetFlags() | PrimaryTile.FlagOrDefault(1L) | SecondaryTile.FlagOrDefault(2L);
	}

	public override void SetAllFlags(bool value)
	{
		base.SetAllFlags(value);
		PrimaryTile.SetAllFlags(value);
		SecondaryTile.SetAllFlags(value);
	}

	public override void Release()
	{
		PrimaryTile.Release();
		SecondaryTile.Release();
	}

	public override void BindBuffer(ITableSource table, int options = 0)
	{
		// The low two bits give the batch's element in the three-entry blend arrays; bit 4 marks
		// the reduced layout.
		index = options & 3;
		bool reduced = (options & 4) != 0;
		blend0Slot = table.Register(LayerKind.Vector4, "g_tileBlend0", 3);
		blend1Slot = table.Register(LayerKind.Vector4, "g_tileBlend1", 3);
		blendFactorSlot = table.Register(LayerKind.Float, "g_tileBlendFactor", 3);
		// + binds tighter than |, so index 2 with reduced set gives (3 + 2) | 16 = 21, which the
		// tile reads as element 5 with slices skipped.
		PrimaryTile.BindBuffer(table, 3 + index | (reduced ? 16 : 0));
		SecondaryTile.BindBuffer(table, index | (reduced ? 16 : 0));
	}
}
