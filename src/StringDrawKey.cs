/*
 * Resource key for a font variant without a given set of characters. Create fetches the font named
 * by fontKey from the context's resources, failing if it is absent, and calls Without with the
 * characters.
 */
using System;

internal sealed class StringDrawKey : IComparableKey, IEquatable<IComparableKey>
{
    private readonly IMutableList<char> characters;
    private readonly int hash;
    private readonly IComparableKey fontKey;

    public IGridCell Create(RenderContext context)
    {
        return ((FontHandle)ResourceCacheExtensions.GetOrThrow((IResourceSet)context.Resources, this.fontKey)).Without(this.characters);
    }

    public bool Equals(IComparableKey other)
    {
        if (object.ReferenceEquals(other, this))
        {
            return true;
        }
        if (!(other is StringDrawKey key))
        {
            return false;
        }
        // Requires equal font keys and equal character sequences in the same order.
        return this.fontKey.Equals(key.fontKey) && ArrayUtil2<char>.SequenceEquals(this.characters, key.characters);
    }

    public override int GetHashCode()
    {
        return this.hash;
    }

    internal StringDrawKey(IComparableKey fontKey, IMutableList<char> characters)
    {
        this.characters = characters;
        this.fontKey = fontKey;
        // The hash mixes in the font key, then the length and each character in order. A null list
        // therefore contributes only the font key.
        int code = HashCodeCombiner.CombineObject(fontKey, 0);
        if (characters != null)
        {
            code = HashCodeCombiner.MixInt(characters.Length, code);
            foreach (char character in characters)
            {
                code = HashCodeCombiner.MixInt(character, code);
            }
        }
        this.hash = code;
    }
}
