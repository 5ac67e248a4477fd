/// <summary>
/// Serves tiles over HTTP from URLs that a subclass builds, where a null URL means the tile does
/// not exist. FillTile downloads the image straight into the caller's buffer. HasTile probes either
/// with a HEAD request or, when HEAD requests are turned off, with a one-byte range GET. Each
/// response becomes Ok, Empty or Error through overridable hooks, and errors are logged unless they
/// come from cancellation. The web client is created if none is given, and it is disposed with the
/// pyramid either way.
/// </summary>
internal abstract class HttpTilePyramid : PixelPyramidBase {
    public static readonly LogChannel Logger = LogFactory.GetChannel("Tinman.Terrain.Pyramids.HttpPyramid");
    private readonly bool allowCache;
    private readonly Fit pixelFormat;
    private Raster georeference;
    [Borrowed]
    private IWebClient webClient;
    [Borrowed]
    private ByteBuffer probeBuffer;
    protected abstract string BuildUrl(int level, int x, int y);
    public sealed override Fit PixelFormat {
        get {
            return pixelFormat;
        }
    }
    public sealed override Raster Georeference {
        get {
            return georeference;
        }
    }
    /// <summary>
    /// Extent is 2^(levels-1) tiles wide: levels 3 with tileSize 256 gives 4 * 256 = 1024. The
    /// shape is always Off.
    /// </summary>
    protected HttpTilePyramid(int tileSize, int levels, Fit format, Raster georef, [Borrowed] IWebClient client = null, bool allowCache = true, bool useHeadRequests = true) : base(SwitchState.Off, tileSize, (1 << levels - 1) * tileSize, 0) {
        pixelFormat = format;
        georeference = georef;
        if (client == null) {
            webClient = TerrainCacheConfig.CreateDefault();
        } else {
            webClient = client;
        }
        this.allowCache = allowCache;
        if (!useHeadRequests) {
            // This buffer exists only when HEAD requests are disabled, and HasTile uses its
            // presence to choose range probing.
            probeBuffer = ByteBuffer.Allocate(1);
        }
    }
    protected override void ReleaseResources() {
        if (webClient != null) {
            webClient.Dispose();
            webClient = null;
        }
        if (probeBuffer != null) {
            probeBuffer.Dispose();
            probeBuffer = null;
        }
        georeference = null;
        base.ReleaseResources();
    }
    protected override Result FillTile(Orientation face, int level, int x, int y, ColorBuffer buffer, int offsetX, int offsetY) {
        string url;
        if ((url = BuildUrl(level, x, y)) == null) {
            return Result.Empty;
        }
        // Pixels are written directly into the buffer's sample array, starting at the offset and
        // stepping by the row stride.
        WebResponse response = webClient.GetImage(url, tileSize, tileSize, ((SampleBuffer<long>)buffer).Samples, buffer.Offset(offsetX, offsetY), buffer.RowStride, allowCache);
        Result result;
        if (response.IsSuccess) {
            result = IsValidResponse(response, false) ? Result.Ok : Result.Empty;
        } else if (IsMissingResponse(response)) {
            result = Result.Empty;
        } else {
            result = Result.Error;
        }
        LogRequest(url, true, response, result);
        return result;
    }
    protected override bool HasTile(Orientation face, int level, int x, int y) {
        string url;
        if ((url = BuildUrl(level, x, y)) == null) {
            return false;
        }
        WebResponse response;
        if (probeBuffer != null) {
            // The one-byte buffer is rewound so that each probe reuses it from the start.
            response = webClient.GetRange(url, probeBuffer.Rewind(), 0, 0L, 1L);
        } else {
            response = webClient.Head(url);
        }
        Result result;
        if (response.IsSuccess) {
            result = IsValidResponse(response, true) ? Result.Ok : Result.Empty;
        } else if (IsMissingResponse(response)) {
            result = Result.Empty;
        } else {
            result = Result.Error;
        }
        LogRequest(url, false, response, result);
        // Both Empty and Error count as no tile.
        return result == Result.Ok;
    }
    protected virtual bool IsValidResponse(WebResponse response, bool probe) {
        return true;
    }
    protected virtual bool IsMissingResponse(WebResponse response) {
        // Besides HTTP 404, a response with status 0 and a NotFound file error also counts as
        // missing.
        return response.StatusCode == 404 || response.StatusCode == 0 && response.ErrorCode == FileErrorCode.NotFound;
    }
    protected virtual void LogRequest(string url, bool isGet, WebResponse response, Result result) {
        if (result == Result.Error) {
            // Errors with no status and a Cancelled code are not logged.
            if (response.StatusCode != 0 || response.ErrorCode != FileErrorCode.Cancelled) {
                if (global::Logger.IsEnabled(Logger)) {
                    // The log line holds the method and URL, then the response text on the next
                    // line.
                    global::Logger.Write(Logger, TextBuilder.CreateFormatter("# #\r\n#").Put(isGet ? "GET" : "HEAD", (TextEscaper)null).PutNext(url, (TextEscaper)null).PutLast(response.ToString(), (TextEscaper)null));
                }
            }
        }
    }
}
