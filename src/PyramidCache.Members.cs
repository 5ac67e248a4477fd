using System;

internal sealed partial class PyramidCache
{
    /// <summary>
    /// The in-memory pyramid that keeps the tiles cached for the id, made on first use with the
    /// layout and pixel format of the source. Slot id of the list holds it.
    /// </summary>
    internal PyramidSourceData GetStore(int id, IRenderTarget source)
    {
        lock (this)
        {
            while (pyramids.Length <= id)
            {
                pyramids.Add(null);
            }
            PyramidSourceData store = pyramids.GetAt(id);
            if (store == null)
            {
                store = PixelPyramidBase.Create(source).BuildPyramid(source.Surface);
                pyramids.SetAt(id, store);
            }
            return store;
        }
    }

    /// <summary>The store of the id, or null when nothing is cached for it.</summary>
    internal PyramidSourceData FindStore(int id)
    {
        lock (this)
        {
            return id >= 0 && id < pyramids.Length ? pyramids.GetAt(id) : null;
        }
    }

    /// <summary>
    /// Drops what is cached for the id when tiles of its source changed. A visit covers a tile and
    /// all its descendants, so the whole store is dropped and refilled on demand.
    /// </summary>
    public void Invalidate(int id, TileVisit change)
    {
        PyramidSourceData store;
        lock (this)
        {
            if (id < 0 || id >= pyramids.Length || (store = pyramids.GetAt(id)) == null)
            {
                return;
            }
            pyramids.SetAt(id, null);
        }
        store.Dispose();
    }

    /// <summary>Drops what is cached for every id; the stores are refilled on demand.</summary>
    public void Invalidate()
    {
        PyramidSourceData[] stores;
        lock (this)
        {
            stores = new PyramidSourceData[pyramids.Length];
            for (int id = 0; id < stores.Length; id++)
            {
                stores[id] = pyramids.GetAt(id);
                pyramids.SetAt(id, null);
            }
        }
        foreach (PyramidSourceData store in stores)
        {
            if (store != null)
            {
                store.Dispose();
            }
        }
    }
}
