using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

/// <summary>
/// Fetches resources over HTTP with one shared <see cref="HttpClient"/>. Failed requests carry the
/// reply's text (decoded by the text processor) in their message; images are decoded with the
/// given image format (Default detects it).
/// </summary>
internal sealed class WebClient : DisposableBase, IWebClient
{
    private static readonly HttpClient client = new HttpClient();

    private readonly string userAgent;
    private readonly ImageDefaults images;
    private readonly TextProcessor text;

    public static readonly LogChannel Log = LogFactory.GetChannel("Tinman.Core.IO.Web");

    public WebClient(string userAgent, ImageDefaults images, TextProcessor text)
        : base(false)
    {
        this.userAgent = userAgent;
        this.images = images ?? ImageDefaults.Default;
        this.text = text ?? TextEncoding.Fallback;
    }

    public WebResponse HttpHead(string uri)
    {
        return Send(uri, HttpMethod.Head, null, (reply, body) => new WebResponse(uri, (int)reply.StatusCode, reply.Content.Headers.ContentLength ?? -1L));
    }

    /// <summary>A server that ignores the range sends the whole resource; the bytes before from are skipped.</summary>
    public WebResponse HttpGet(string uri, ByteBuffer buffer, int offset, long from, long to)
    {
        return Send(uri, HttpMethod.Get, request => request.Headers.Range = new RangeHeaderValue(from, to - 1), (reply, body) =>
        {
            int status = (int)reply.StatusCode;
            if (status == 200 && from > 0)
            {
                Skip(body, from);
            }
            byte[] bytes = ReadAtMost(body, (int)(to - from));
            int position = buffer.Position;
            buffer.Position = offset;
            buffer.PutByteArray(bytes, 0, bytes.Length);
            buffer.Position = position;
            return new WebResponse(uri, status, bytes.Length);
        });
    }

    public WebResponse GetImage(string uri, int width, int height, long[] samples, int offset, int rowStride, bool allowCache)
    {
        return Send(uri, HttpMethod.Get, request =>
        {
            if (!allowCache)
            {
                request.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };
            }
        }, (reply, body) =>
        {
            byte[] bytes = ReadAtMost(body, int.MaxValue);
            IMutableMeasurement reader = images.CreateImage(DataSource.FromBytes((sbyte[])(Array)bytes), Axes.Buffered);
            try
            {
                ColorBuffer image = reader.Resolve();
                int rows = Math.Min(height, image.Height4);
                int columns = Math.Min(width, image.Width4);
                for (int y = 0; y < rows; y++)
                {
                    for (int x = 0; x < columns; x++)
                    {
                        samples[offset + y * rowStride + x] = image.Samples[image.Offset(x, y)];
                    }
                }
            }
            finally
            {
                reader.Dispose();
            }
            return new WebResponse(uri, (int)reply.StatusCode, bytes.Length);
        });
    }

    IWebClient IWebClient.Acquire()
    {
        Acquire();
        return this;
    }

    /// <summary>
    /// Sends the request; a failed status gives a response whose message is the reply's text, and
    /// a request that fails without a status one whose error code tells why.
    /// </summary>
    private WebResponse Send(string uri, HttpMethod method, Action<HttpRequestMessage> prepare, Func<HttpResponseMessage, Stream, WebResponse> read)
    {
        try
        {
            using (HttpRequestMessage request = new HttpRequestMessage(method, uri))
            {
                if (userAgent != null)
                {
                    request.Headers.TryAddWithoutValidation("User-Agent", userAgent);
                }
                prepare?.Invoke(request);
                using (HttpResponseMessage reply = client.Send(request, HttpCompletionOption.ResponseHeadersRead))
                using (Stream body = reply.Content.ReadAsStream())
                {
                    if (!reply.IsSuccessStatusCode)
                    {
                        return new WebResponse(uri, (int)reply.StatusCode, reply.Content.Headers.ContentLength ?? -1L, ReadText(body, reply.Content.Headers.ContentType?.ToString()));
                    }
                    return read(reply, body);
                }
            }
        }
        catch (OperationCanceledException e)
        {
            return new WebResponse(uri, e.InnerException is TimeoutException ? FileErrorCode.Timeout : FileErrorCode.Cancelled, e);
        }
        catch (HttpRequestException e)
        {
            return new WebResponse(uri, FileErrorCode.IoError, e);
        }
        catch (Exception e) when (e is IOException || e is InvalidOperationException || e is UriFormatException)
        {
            return new WebResponse(uri, FileErrorCode.IoError, e);
        }
    }

    private string ReadText(Stream body, string contentType)
    {
        byte[] bytes = ReadAtMost(body, 4096);
        if (bytes.Length == 0)
        {
            return null;
        }
        CharArrayBuilder output = new CharArrayBuilder();
        return text.DecodeInto(ByteBuffer.WrapBytes(bytes), contentType, output) ? output.ToString() : null;
    }

    private static byte[] ReadAtMost(Stream body, int count)
    {
        MemoryStream result = new MemoryStream();
        byte[] chunk = new byte[81920];
        int read;
        while (result.Length < count && (read = body.Read(chunk, 0, (int)Math.Min(chunk.Length, count - result.Length))) > 0)
        {
            result.Write(chunk, 0, read);
        }
        return result.ToArray();
    }

    private static void Skip(Stream body, long count)
    {
        byte[] chunk = new byte[81920];
        int read;
        while (count > 0 && (read = body.Read(chunk, 0, (int)Math.Min(chunk.Length, count))) > 0)
        {
            count -= read;
        }
    }
}
