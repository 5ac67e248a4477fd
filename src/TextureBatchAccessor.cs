/// <summary>
/// Presents a scope block's layers as an indexed item source. Length is the block's Depth, and Get
/// returns the layer buffer at an index. Remove re-binds that one layer through Bind rather than
/// deleting anything.
/// </summary>
internal sealed class TextureBatchAccessor : IItemSource<SampleLevel>
{
  private readonly IScopeBlock                        m_block;


  public
  int                                                 Length
  {
    get { return  m_block.Depth; }
  }

  public
  SampleLevel                                         Get             (int index)
  {
    return  m_block.GetBuffer(index);
  }

  public
  void                                                Remove          (int index)
  {
    // Rebinds the single layer at index, with a depth of 1.
    m_block.Bind(CubeBounds.Create(0, 0, index, m_block.Spacing, m_block.Columns, 1));
  }
}
