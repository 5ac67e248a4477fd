/*
 * Reads a file over HTTP through an IWebClient and rejects every write with a no-write-access
 * error. The length comes from a HEAD request and is cached in nlength, where -1 means unknown;
 * Flush resets it to -1. Read issues a ranged GET straight into the caller's buffer.
 */
using System;

sealed class HttpFile : FileBase {

    [Borrowed] IWebClient nfetch_agent;
    long nlength;
    FilePath nname;
    string nuri_string;

    public override bool CanWrite { get { return false; } }
    public override bool IsMemoryBacked { get { return false; } }
    public override FilePath Path { get { return nname; } }

    public HttpFile(string uri_string, [Borrowed] IWebClient fetch_agent = null, FilePath name = null) {
        nuri_string = uri_string;
        if (name == null) { nname = FilePath.Empty; }
        else { nname = name; }
        // With no client given, a new WebClient is created, and it is disposed along with this
        // file.
        if (fetch_agent == null) { nfetch_agent = new WebClient(null, null, null); }
        else { nfetch_agent = fetch_agent; }
        nlength = -1L;
    }

    public override void Flush() { nlength = -1L; }
    public override void SetTimestamp(long ticks) { throw ArchiveIoException.ForNoWriteAccess("HttpFile.SetTimestamp", nname); }
    public override void SetLength(long length) { throw ArchiveIoException.ForNoWriteAccess("HttpFile.SetLength", nname); }
    public override void Write(long position, ByteBuffer buffer, int offset = -1, int count = -1) { throw ArchiveIoException.ForNoWriteAccess("HttpFile.Write", nname); }

    public override long GetLength() {
        if (nlength == -1L) {
            WebResponse response = nfetch_agent.HttpHead(nuri_string);
            if (!response.CompletelySuccessful) { FailHttpFile("HttpFile.GetLength", response); }
            nlength = response.ContentLength;
        }
        return nlength;
    }

    public override long GetTimestamp() { return 0L; }

    public override int Read(long position, ByteBuffer buffer, int offset = -1, int count = -1) {
        offset = ResolveOffset(buffer, offset);
        count = ResolveLength(buffer, count);
        if (count == 0) { return 0; }
        // The range asked for runs from position to position + count.
        WebResponse response = nfetch_agent.HttpGet(nuri_string, buffer, offset, position, position + count);
        // A 416 reply means the range could not be served. When position lies inside the file, the
        // request is repeated with its end cut to the length. Exactly at the end, 0 bytes are
        // returned. Beyond the end, the 416 reply falls through to the failure below.
        if (response.HttpResponseNumber == 416) {
            long length = GetLength();
            if (position < length) {
                response = nfetch_agent.HttpGet(nuri_string, buffer, offset, position, Math.Min(length, position + count));
            }
            else if (position == length) {
                return 0;
            }
        }
        if (!response.CompletelySuccessful) { FailHttpFile("HttpFile.Read", response); }
        // The byte count reported by the response is returned as the number of bytes read.
        return (int)response.ContentLength;
    }

    /// <summary>
    /// Always throws. A response number of 0 means no HTTP reply arrived, so the client's inner
    /// exception is wrapped. A 404 becomes a no-such-file error, and anything else carries the
    /// response text.
    /// </summary>
    void FailHttpFile(string op, WebResponse response)
    {
        if (response.HttpResponseNumber == 0) {
            throw ArchiveIoException.FromException(op, nname, response.InternalException);
        }
        else if (response.HttpResponseNumber == 404) {
            throw ArchiveIoException.FromKind(op, nname, FileErrorCode.IO_NoSuchFile);
        }
        throw ArchiveIoException.ForFileErrorText(op, nname, response.ToString());
    }

    protected override void ReleaseResources() {
        if (nfetch_agent != null) { nfetch_agent.Dispose(); nfetch_agent = null; }
        nuri_string = null;
        nname = null;
        base.ReleaseResources();
    }
}
