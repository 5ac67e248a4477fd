/*
 * Describes a graphics context by size, multisampling, label and an enabled flag, and caches the
 * context it creates. GetGraphicsContext reuses the cached context while TryAcquire still returns
 * it; otherwise it asks the subclass to create a new one and caches that. Changing Multisample or
 * IsEnabled drops the cache, so the next call builds a fresh context, but the size and Label
 * setters do not.
 */
using System;

internal abstract class GraphicsResource : IStyleKey, IFactory, IEquatable<IStyleKey>
{
    int _width;
    int _height;
    int _depth;
    Multisample _multisample;
    readonly string _key;
    FilePath _label;
    /// <summary>
    /// Cached context; null means the next GetGraphicsContext creates one.
    /// </summary>
    IElementNode _graphicsCntReference;
    bool _enabled;

    public abstract ConfigValue ToConfig();

    public abstract bool IsAvailable { get; }

    [Configure]
    protected abstract IElementNode CreateGraphicsContext();

    public static IBinder<IStyleKey> Registry => GraphicsSchema.Instance.GetInstance();

    public int Width { get => _width; set => _width = value; }
    public int Depth { get => _depth; set => _depth = value; }
    public int Height { get => _height; set => _height = value; }

    public Multisample Multisample
    {
        get => _multisample;
        set
        {
            // Setting an equal value returns early so the cached context survives.
            if (value.Equals(_multisample))
                return;

            _multisample = value;

            InvalidateContext();
        }
    }

    public string Key => _key;
    public FilePath Label { get => _label; set => _label = value; }

    public bool IsEnabled
    {
        get => _enabled;
        set
        {
            if (value == _enabled)
                return;

            _enabled = value;

            InvalidateContext();
        }
    }

    /// <summary>
    /// Key is not compared, so two resources with different keys but equal settings count as equal.
    /// </summary>
    public virtual bool Equals(IStyleKey other)
    {
        if (ReferenceEquals(other, this))
            return true;

        if (!(other is GraphicsResource rhs))
            return false;

        return _width == rhs._width &&
                _height == rhs._height &&
                _depth == rhs._depth &&
                _multisample.Equals(rhs._multisample) &&
                Equals(_label, rhs._label) &&
                _enabled == rhs._enabled;
    }

    public IElementNode GetGraphicsContext()
    {
        if (IsAvailable == false)
            throw GraphicsException.Create(
                    "GraphicsContextFactory.GetGraphicsContext",
                    "Graphics context is not available.");

        IElementNode context;

        if (_graphicsCntReference != null)
        {
            // A null from TryAcquire means the cached context can no longer be used, so the
            // reference is dropped and a new context is created below.
            context = (IElementNode)_graphicsCntReference.TryAcquire();
            if (context != null)
                return context;

            _graphicsCntReference = null;
        }

        context = CreateGraphicsContext();
        _graphicsCntReference = context;
        return context;
    }

    protected void InvalidateContext() => _graphicsCntReference = null;
}
