/*
 * Abstract base for keys that describe a resource by a file path. Subclasses implement Create, and
 * streamed ones also override IsStreamed and CreateLoader for background preparation. Equality
 * compares the source path, and the sealed GetHashCode returns a stored hash.
 */
using System;


/// <summary>
///   Implements a base class for object load and creation abstraction.
/// </summary>
internal abstract class ResourceDescriptor : IStyleRef, IComparableKey, IEquatable<IComparableKey>
{
	public abstract IGridCell Create( RenderContext context );


	public virtual bool IsStreamed
	{
		get { return false; }
	}


	public virtual bool Equals( IComparableKey other )
	{
		ResourceDescriptor descriptor;
		if( ( descriptor = other as ResourceDescriptor ) == null )
			return false;

		return source.Equals( descriptor.source );
	} // Equals()


	public sealed override int GetHashCode()
	{
		return hashCode;
	} // GetHashCode()


	public virtual ResolvedTexture CreateLoader()
	{
		return null;
	}


	protected readonly FilePath source;

	private readonly int hashCode;
}
