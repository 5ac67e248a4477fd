using System;

/// <summary>
/// Fetches resources over HTTP. A ranged GET reads bytes [from, to) of the resource into buffer at
/// offset; a HEAD request reports status and length only.
/// </summary>
internal interface IWebClient : IDisposable
{
    WebResponse HttpHead(string uri);

    WebResponse HttpGet(string uri, ByteBuffer buffer, int offset, long from, long to);

    /// <summary>
    /// Decodes the image at uri into samples at offset with the given row stride.
    /// </summary>
    WebResponse GetImage(string uri, int width, int height, long[] samples, int offset, int rowStride, bool allowCache);

    /// <summary>
    /// Another reference to this client; each reference is disposed on its own.
    /// </summary>
    IWebClient Acquire();

    WebResponse Head(string uri) => HttpHead(uri);

    WebResponse GetRange(string uri, ByteBuffer buffer, int offset, long from, long to) => HttpGet(uri, buffer, offset, from, to);
}
