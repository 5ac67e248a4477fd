using System;

/// <summary>
/// The outcome of one HTTP request: the status (0 when none was received, with the failure in
/// <see cref="ErrorCode"/> and <see cref="InternalException"/>), the length of the content and,
/// for failed requests, the text of the reply.
/// </summary>
internal sealed class WebResponse
{
    public readonly int StatusCode;
    public readonly long ContentLength;
    public readonly FileErrorCode ErrorCode;
    public readonly Exception InternalException;
    private readonly string uri;
    private readonly string message;

    public WebResponse(string uri, int statusCode, long contentLength, string message = null)
    {
        this.uri = uri;
        StatusCode = statusCode;
        ContentLength = contentLength;
        this.message = message;
    }

    /// <summary>A request that got no HTTP status.</summary>
    public WebResponse(string uri, FileErrorCode errorCode, Exception exception)
    {
        this.uri = uri;
        ErrorCode = errorCode;
        InternalException = exception;
        ContentLength = -1L;
        message = exception?.Message;
    }

    public int HttpResponseNumber => StatusCode;

    /// <summary>A 2xx status.</summary>
    public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;

    /// <summary>A 2xx status and the whole content received.</summary>
    public bool CompletelySuccessful => IsSuccess && InternalException == null;

    public override string ToString()
    {
        string status = StatusCode != 0 ? "HTTP " + StatusCode : ErrorCode.ToString();
        return message == null ? status + " " + uri : status + " " + uri + ": " + message;
    }
}
