/*
 * Equality key and loader for a list of texture nodes that become the layers of one array texture.
 * CreateLoader asks each non-null source for a sample level and fills every null slot with a blank
 * level shaped like the first present one. It then wraps the set with BufferArray.Wrap. Create
 * builds such a loader, creates the grid cell from it and disposes the loader even if creation
 * throws. Equals compares length and then each element in order, after the hash.
 */
using System;


internal sealed class TextureArray : IStyleRef, IComparableKey, IEquatable<IComparableKey>
{
  private readonly int                                m_hashCode;
  private readonly IScopeNode[]                       m_sources;


  public
  bool                                                IsStreamed
  {
    get { return  true; }
  }

  public
  IGridCell                                           Create          (RenderContext a)
  {
    ResolvedTexture                                   loader = CreateLoader();

    try
    {
      return  loader.Create(a);
    }
    finally
    {
      loader.Dispose();
    }
  }

  public
  bool                                                Equals          (IComparableKey other)
  {
    if  (other == this)  return  true;

    if  (!(other is TextureArray other2))  return  false;
    if  (m_hashCode != other2.m_hashCode)  return  false;
    if  (m_sources.Length != other2.m_sources.Length)  return  false;

    for  (int i=0;  i<m_sources.Length;  ++i)
    {
      if  (!EqualityHelper<IComparableKey>.AreEqual((IComparableKey)m_sources[i], (IComparableKey)other2.m_sources[i]))  return  false;
    }

    return  true;
  }

  public
  override
  int                                                 GetHashCode     ()
  {
    return  m_hashCode;
  }

  public
  ResolvedTexture                                     CreateLoader    ()
  {
    SampleLevel[]                                     levels = new SampleLevel[m_sources.Length];
    int                                               first = -1;


    for  (int i=0;  i<levels.Length;  ++i)
    {
      IScopeNode                                      source = m_sources[i];

      if  (source != null)
      {
        levels[i] = source.CreateTextureBuffer();

        if  (first < 0)  first = i;
      }
    }


    // At least one non-null source is required, because null slots need a template. An all-null or
    // zero-length array fails here.
    if  (first < 0)  throw  ConfigMessageFactory.Create("Texture arrays cannot be empty.", ConfigMessageKind.Error).WithSource("ModelTexture_Array.PreloadResource");


    for  (int i=0;  i<levels.Length;  ++i)
    {
      if  (levels[i] == null)
      {
        SampleLevel                                   template = levels[first];

        // Null slots become blank levels with the template's format, width, height, level count
        // and flag, so every layer matches. For example, sources {null, A, null} use A's level as
        // the template for slots 0 and 2.
        levels[i] = template.Format.CreateLevel(template.Width, template.Height, template.LevelCount);
        levels[i].Flag = template.Flag;
      }
    }


    return  BufferArray.Wrap(levels);
  }

  internal
  TextureArray                                        (IScopeNode[] sources)
  {
    m_sources             = sources;


    // The hash covers the length and then each source in order, consistent with the
    // element-by-element comparison in Equals.
    int                                               hashCode = HashCodeCombiner.MixInt(sources.Length, 1598818266);

    foreach  (IScopeNode source in sources)
    {
      hashCode = HashCodeCombiner.CombineObject(source, hashCode);
    }

    m_hashCode = hashCode;
  }
}
