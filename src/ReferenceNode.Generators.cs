internal abstract partial class ReferenceNode
{
    public abstract partial class ObjectReference<T0>
    {
        /// <summary>
        /// The linked object or null; unlike <see cref="aidf"/>, an empty link does not throw.
        /// </summary>
        public T0 aidg => RawValue;
    }
}
