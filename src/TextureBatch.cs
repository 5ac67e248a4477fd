/*
 * Mutable texture array that holds one SampleLevel per layer and tracks the device slices created
 * from it. Create allocates an array slice sized after layer 0, uploads every layer into it and
 * records the slice. Bind later re-uploads a range of layers into each recorded slice that is
 * still started, and drops the others. Enter, CreateTextureBuffer, Format and the First properties
 * read layer 0 only. ReleaseResources disposes all layers and forgets the slices, and equality is
 * by reference.
 */
using System;


/// <summary>Array of texture images.</summary>
/// <remarks>The entire array must have the same dimensions.</remarks>
internal sealed partial class TextureBatch : DisposableBase, IScopeBlock, IScopeNode, IStyleRef, IComparableKey, IEquatable<IComparableKey>, IFactory, IGridLayout, IToggleable, Disposable, IDisposableResource, IDisposable
{
  /// <summary>
  /// Layer z of the batch is at index z. ReleaseResources sets this to null, after which the
  /// members indexing it cannot be used.
  /// </summary>
  [Borrowed]
  private SampleLevel[]                               m_arrayPixels;

  /// <summary>
  /// Slices produced by Create that Bind keeps in sync. Bind removes any slice that is no longer
  /// started.
  /// </summary>
  private Deque<IGridSlice>                           m_references;


  public
  ConfigValue                                         ToConfig        ()
  {
    return  ConfigValue.EmptyValue;
  }

  public
  bool                                                IsStreamed
  {
    get { return  false; }
  }

  public
  PixelFormat                                         FirstFormat
  {
    get { return  m_arrayPixels[0].Format; }
  }

  public
  int                                                 FirstHeight
  {
    get { return  m_arrayPixels[0].Height; }
  }

  public
  int                                                 FirstLayer
  {
    get { return  m_arrayPixels[0].LevelCount; }
  }

  public
  PixelFormat                                         Format
  {
    get { return  m_arrayPixels[0].Format; }
  }

  public
  int                                                 Count
  {
    get { return  m_arrayPixels.Length; }
  }

  public
  bool                                                Premultiplied
  {
    get { return  m_arrayPixels[0].Flag; }
    // Setting the flag updates every layer, while reading it reports only layer 0's flag.
    set { foreach  (SampleLevel texture in m_arrayPixels)  texture.Flag = value; }
  }

  public
  int                                                 FirstWidth
  {
    get { return  m_arrayPixels[0].Width; }
  }

  public
  SampleLevel                                         GetBuffer       (int z=0)
  {
    return  m_arrayPixels[z];
  }

  public
  IGridCell                                           Create          (RenderContext a)
  {
    IGridSlice                                        slice = a.Device.BufferFactory.AllocateArray(m_arrayPixels[0].Width, m_arrayPixels[0].Height, m_arrayPixels[0].Format, m_arrayPixels[0].LevelCount, m_arrayPixels[0].Flag, m_arrayPixels.Length);


    for  (int z=0;  z<m_arrayPixels.Length;  ++z)
    {
      // Layer z of the batch is written into layer z of the slice from origin 0,0, with
      // int.MaxValue passed as both extent arguments.
      slice.Slice(m_arrayPixels[z], z, 0, 0, int.MaxValue, int.MaxValue);
    }


    m_references.Add(slice);

    return  slice;
  }

  public
  bool                                                Equals          (IComparableKey other)
  {
    return  object.ReferenceEquals(this, other);
  }

  public
  IScopeNode                                          GetChild        (int channels)
  {
    return  TextureSource.WithInversion(this, channels);
  }

  public
  ResolvedTexture                                     CreateLoader    ()
  {
    // Returns null; a batch provides no loader, unlike TextureSource.CreateLoader.
    return  null;
  }

  public
  SignedIntRaster                                     Resolve         (ColorMapping a)
  {
    return  TextureSource.Render(this, a);
  }

  public
  ColorBuffer                                         Enter           ()
  {
    ColorBuffer                                       result = ColorBuffer.Create(m_arrayPixels[0].Width, m_arrayPixels[0].Height);

    m_arrayPixels[0].WriteRegion(result, 0, 0);

    return  result;
  }

  public
  SampleLevel                                         CreateTextureBuffer ()
  {
    // Only layer 0 is cloned; the other layers are not included.
    return  m_arrayPixels[0].Clone();
  }

  public
  IScopeNode                                          SwizzleChannels (int red, int green, int blue, int alpha)
  {
    return  TextureSource.Swizzle(this, red, green, blue, alpha);
  }

  public
  void                                                Bind            (CubeBounds a)
  {
    // Clipping to the batch's width, height and layer count keeps z within m_arrayPixels in the
    // loop below. When the requested box misses the batch entirely, nothing is uploaded.
    CubeBounds                                        bounds = a.Intersect(CubeBounds.Create(0, 0, 0, FirstWidth, FirstHeight, Count));

    if  (bounds.IsEmpty)  return;


    // Loops exactly the starting count of slices. Each one is popped from the front and, if still
    // started, re-uploaded and pushed to the back. One pass therefore visits each slice once and
    // discards those that are not started.
    int                                               n = m_references.Count;

    while  (n-- > 0)
    {
      IGridSlice                                      slice = m_references.PopFront();

      if  (StateExtensions.IsStarted(slice))
      {
        for  (int z=bounds.MinZ;  z<=bounds.MaxZ;  ++z)
        {
          slice.Slice(m_arrayPixels[z], z, 0, 0, int.MaxValue, int.MaxValue);
        }

        m_references.PushBack(slice);
      }
    }
  }

  protected
  override
  void                                                ReleaseResources ()
  {
    if  (m_arrayPixels != null)
    {
      // The layers are disposed here. Setting the field to null stops a second call from disposing
      // them again.
      DisposableHelper<SampleLevel>.DisposeArray(m_arrayPixels);
      m_arrayPixels = null;
    }


    m_references          = null;
    base.ReleaseResources();
  }

  internal
  TextureBatch                                        ([Borrowed] SampleLevel[] a) : base(false)
  {
    m_arrayPixels         = a;
    m_references          = new Deque<IGridSlice>(12);
  }
}
