/*
 * Base for rasterizer sources: subclasses supply Size and Resolve, and Version stays 0 unless
 * overridden. Equality is by reference, with a hash mixed from the instance itself.
 */
using System;

internal abstract class SourceBase2 : NotifyingBase, IVersionStamp, ConfigBase, IEquatable<IVersionStamp>, IIdentifiable<IVersionStamp>
{
    public abstract Rect2f Size
    {
        get;
    }

    public virtual long Version
    {
        get
        {
            return 0L;
        }
    }

    public abstract IVersionStamp Resolve();

    public virtual bool Equals(IVersionStamp other)
    {
        return other == this;
    }

    public override int GetHashCode()
    {
        return HashCodeCombiner.MixObject(this, 0);
    }

    protected SourceBase2()
    {
    }
}
