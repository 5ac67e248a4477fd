/// <summary>A binary serializer that also has a text (array) form; see <see cref="Codec{T}"/>.</summary>
internal interface ISerializer<T> : IDeserializer<T>
{
}
