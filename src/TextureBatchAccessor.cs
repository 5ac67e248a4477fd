internal sealed class TextureBatchAccessor : IItemSource<SampleLevel>
{
  private readonly IScopeBlock                        m_block;


  public
  int                                                 Length
  {
    get { return  m_block.Depth; }
  }

  public
  SampleLevel                                         Get             (int a)
  {
    return  m_block.GetBuffer(a);
  }

  public
  void                                                Remove          (int a)
  {
    // Rebinds the single layer a, with a depth of 1.
    m_block.Bind(CubeBounds.Create(0, 0, a, m_block.Spacing, m_block.Columns, 1));
  }
}
