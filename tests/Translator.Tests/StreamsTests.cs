using System;
using System.IO;
using System.IO.Compression;
using System.Numerics;
using Xunit;

public class StreamsTests
{
    private static BigInteger FromBytes(byte[] bigEndian) => new BigInteger(bigEndian, isUnsigned: true, isBigEndian: true);

    /// <summary>Raises a 79-byte block to 65537 modulo the context's modulus, giving 78 bytes.</summary>
    private static byte[] Transform(int[] limbs, byte[] block)
    {
        sbyte[] output = new sbyte[78];
        new MontgomeryContext(limbs).Transform((sbyte[])(Array)block, output);
        return (byte[])(Array)output;
    }

    private static int[] Limbs(BigInteger modulus, int count)
    {
        byte[] bytes = modulus.ToByteArray(isUnsigned: true, isBigEndian: true);
        byte[] padded = new byte[count * 4];
        Array.Copy(bytes, 0, padded, padded.Length - bytes.Length, bytes.Length);
        int[] limbs = new int[count];
        for (int i = 0; i < count; i++)
            limbs[i] = (padded[4 * i] << 24) | (padded[4 * i + 1] << 16) | (padded[4 * i + 2] << 8) | padded[4 * i + 3];
        return limbs;
    }

    [Fact]
    public void MontgomeryTransformIsModPow65537()
    {
        var random = new Random(7);
        byte[] m = new byte[76];
        random.NextBytes(m);
        m[0] |= 0x80;
        m[75] |= 1;
        BigInteger modulus = FromBytes(m);
        byte[] block = new byte[79];
        random.NextBytes(block);
        block[0] = block[1] = block[2] = block[3] = 0;
        block[4] &= 0x3F;

        byte[] expected = BigInteger.ModPow(FromBytes(block), 65537, modulus).ToByteArray(isUnsigned: true, isBigEndian: true);
        byte[] actual = Transform(Limbs(modulus, 19), block);

        Assert.Equal(FromBytes(expected), FromBytes(actual));
    }

    [Fact]
    public void MontgomeryTransformReducesBaseAboveModulus()
    {
        BigInteger modulus = BigInteger.Pow(2, 600) - 1515;
        byte[] block = new byte[79];
        for (int i = 0; i < block.Length; i++)
            block[i] = (byte)(0xA5 ^ i);

        BigInteger expected = BigInteger.ModPow(FromBytes(block), 65537, modulus);
        Assert.Equal(expected, FromBytes(Transform(Limbs(modulus, 19), block)));
    }

    [Fact]
    public void MontgomeryTransformOfZeroIsZero()
    {
        BigInteger modulus = BigInteger.Pow(2, 521) - 1;
        Assert.Equal(new byte[78], Transform(Limbs(modulus, 19), new byte[79]));
    }
    private static sbyte[] S(params byte[] bytes) => (sbyte[])(Array)bytes;

    private static byte[] U(sbyte[] bytes) => (byte[])(Array)bytes;

    [Fact]
    public void ByteBufferWritesEitherByteOrder()
    {
        ByteBuffer buffer = ByteBuffer.Allocate(16);
        buffer.WriteInt(0x01020304, ByteOrder.BigEndian);
        buffer.WriteLong(-2L, ByteOrder.LittleEndian);
        buffer.WriteShort(0x0A0B, ByteOrder.LittleEndian);
        buffer.Flip();
        Assert.Equal(14, buffer.Remaining);
        Assert.Equal(1, buffer.GetByteAt(0));
        Assert.Equal(-2, buffer.GetByteAt(4));
        Assert.Equal(0x0B, buffer.GetByteAt(12));
        Assert.Equal(0x01020304, buffer.ReadInt(ByteOrder.BigEndian));
        Assert.Equal(-2L, buffer.ReadLong(ByteOrder.LittleEndian));
        Assert.Equal(0x0A0B, buffer.ReadShort(ByteOrder.LittleEndian));
    }

    // A native buffer made before any other buffer still swaps for the non-native order.
    [Fact]
    public void NativeByteBufferWritesBigEndianAfterOrderReset()
    {
        byte[] memory = new byte[4];
        System.Runtime.InteropServices.GCHandle pin = System.Runtime.InteropServices.GCHandle.Alloc(memory, System.Runtime.InteropServices.GCHandleType.Pinned);
        try
        {
            ByteBuffer.ResetNativeByteOrder();
            ByteBuffer buffer = ByteBuffer.AllocateNative(4, pin.AddrOfPinnedObject());
            buffer.WriteInt(0x01020304, ByteOrder.BigEndian);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, memory);
        }
        finally
        {
            pin.Free();
        }
    }

    [Fact]
    public void Base85RoundTripsBytes()
    {
        sbyte[] data = S(0, 1, 2, 250, 255, 77, 9);
        string text = IOUtils.ToBase85(data, 0, data.Length);
        Assert.DoesNotContain(text, c => c < 33 || c > 126);
        Assert.Equal(data, IOUtils.FromBase85(text));
    }

    [Fact]
    public void RangeCoderNeedsUnlockedLicence()
    {
        // The coder's model tables come from the licensed domain; without a key it refuses to run.
        Assert.ThrowsAny<TinmanException>(() => RangeCoder.Compress(ByteBuffer.WrapBytes(new byte[] { 1, 2, 3 }), ByteBuffer.Allocate(64)));
    }

    [Fact]
    public void PredictiveFilterInvertsForward()
    {
        byte[] rows = { 1, 1, 1, 5, 9, 200, 3, 0, 255 };
        ByteBuffer buffer = ByteBuffer.WrapBytes((byte[])rows.Clone());
        PredictiveFilter.FilterForward(buffer, 0, 3, 3);
        Assert.Equal(new sbyte[] { 1, 2, 3 }, new[] { buffer.GetByteAt(0), buffer.GetByteAt(1), buffer.GetByteAt(2) });
        PredictiveFilter.FilterInverse(buffer, 0, 3, 3);
        Assert.Equal(rows, U(buffer.ToArray()));
    }

    [Fact]
    public void Md5DigestMatchesKnownHash()
    {
        IByteStream md5 = BlockProcessorBase.Create().Copy();
        md5.UpdateBytes(S(1, 2, 3), 0, -1);
        md5.UpdateWith(ByteBuffer.WrapBytes(new byte[] { 4, 5 }));
        Assert.Equal("7cfdd07889b3295d6a550914ab35e068", Convert.ToHexString(U(md5.ToByteArray(null, 0))).ToLowerInvariant());
    }

    [Fact]
    public void GzipStreamOpensThroughHeader()
    {
        var raw = new MemoryStream();
        using (var gzip = new GZipStream(raw, CompressionLevel.Optimal, true))
            gzip.Write(System.Text.Encoding.ASCII.GetBytes("hello gzip"));
        MemoryDataStream stream = MemoryDataStream.FromBytes(S(raw.ToArray()));
        stream.Skip(2);
        BinaryStream content = IOUtils.OpenGzip(stream, null);
        Assert.Equal("hello gzip", System.Text.Encoding.ASCII.GetString(U(content.ToBuffer().ToArray())));
        byte[] bad = raw.ToArray();
        bad[2] = 7;
        MemoryDataStream other = MemoryDataStream.FromBytes(S(bad));
        other.Skip(2);
        Assert.ThrowsAny<ArchiveIoException>(() => IOUtils.ReadGzipHeader(other));
    }

    [Fact]
    public void ZipEntriesAreListedAndOpened()
    {
        var raw = new MemoryStream();
        using (var zip = new ZipArchive(raw, ZipArchiveMode.Create, true))
        {
            using (var writer = new StreamWriter(zip.CreateEntry("docs\\a.txt", CompressionLevel.NoCompression).Open()))
                writer.Write("first");
            using (var writer = new StreamWriter(zip.CreateEntry("b.txt", CompressionLevel.Optimal).Open()))
                writer.Write("second entry");
        }
        MemoryDataStream names = MemoryDataStream.FromBytes(S(raw.ToArray()));
        names.Skip(2);
        Assert.Equal(new[] { "docs/a.txt", "b.txt" }, IOUtils.ReadZipEntryNames(names));
        MemoryDataStream archive = MemoryDataStream.FromBytes(S(raw.ToArray()));
        archive.Skip(2);
        BinaryStream entry = IOUtils.OpenZipEntry(archive, "b.txt");
        Assert.Equal("second entry", System.Text.Encoding.ASCII.GetString(U(entry.ToBuffer().ToArray())));
    }
    private static FilePath P(string text) => FilePath.Parse(text);

    [Fact]
    public void FilePathsCombineRelateAndMatch()
    {
        Assert.Equal("/a/b/c/d.txt", FilePath.Combine(P("/a/b/"), P("c/d.txt")).ToString());
        Assert.Equal("/a/b", P("/a/b/c.txt").GetParent().ToString());
        Assert.Equal("c/d.txt", P("/a/b/c/d.txt").GetRelative(P("/a/b/")).ToString());
        Assert.Equal("x/z.png", P("x/y.txt").ChangeExtension("z.png").ToString());
        Assert.True(FilePath.MatchesPattern("*.t?t", "A.TXT"));
        Assert.False(FilePath.MatchesPattern("*.t?t", "A.TXT", false));
        Assert.StartsWith("file:", P("/tmp/a.txt").ToFileUri());
    }

    // A star takes one more char and matching restarts when a literal mismatches or the pattern
    // runs out with name left over.
    [Fact]
    public void WildcardsBacktrackOverRepeatedLiterals()
    {
        Assert.True(FilePath.MatchesPattern("b*", "bbb"));
        Assert.True(FilePath.MatchesPattern("img_*.png", "img_img_2.png"));
        Assert.False(FilePath.MatchesPattern("img_*.png", "img_a/b.png"));
    }

    // Case is left to FilePath.Matches (ignored by default), not to the file system's own filter.
    [Fact]
    public void LocalListingIgnoresCase()
    {
        var dir = Directory.CreateTempSubdirectory();
        File.WriteAllText(Path.Combine(dir.FullName, "a.txt"), "");
        File.WriteAllText(Path.Combine(dir.FullName, "B.TXT"), "");
        Directory.CreateDirectory(Path.Combine(dir.FullName, "Sub"));
        Assert.Equal(2, LocalFileSystem.Instance.ListFiles(P(dir.FullName), "*.txt").Length);
        Assert.Equal(new[] { P(Path.Combine(dir.FullName, "Sub")) }, LocalFileSystem.Instance.ListDirectories(P(dir.FullName), "sub", true));
        dir.Delete(true);
    }

    [Fact]
    public void MemoryFileSystemServesAddedFilesReadOnly()
    {
        var fs = new MemoryFileSystem("/mem");
        fs.AddFile(P("/mem/dir/a.txt"), ByteBuffer.WrapBytes(new byte[] { 97, 98, 99 }));
        Assert.True(fs.FileExists(P("/mem/dir/a.txt")));
        Assert.True(fs.DirectoryExists(P("/mem/dir")));
        Assert.Equal(new[] { P("/mem/dir/a.txt") }, fs.ListFiles(P("/mem/dir")));
        FileHandle file = fs.OpenFile(P("/mem/dir/a.txt"), FileFlags.Read);
        ByteBuffer buffer = ByteBuffer.Allocate(8);
        Assert.Equal(2, file.Read(1, buffer));
        Assert.Equal(98, buffer.GetByteAt(0));
        Assert.Throws<ArchiveIoException>(() => fs.OpenFile(P("/mem/dir/b.txt"), FileFlags.Create));
    }

    [Fact]
    public void VirtualFileSystemMapsOntoRealFolder()
    {
        var dir = Directory.CreateTempSubdirectory();
        File.WriteAllText(Path.Combine(dir.FullName, "x.txt"), "xx");
        var vfs = new VirtualFileSystem("v:", new[] { new VirtualPathMapping(P(dir.FullName + "/"), P("/data/"), VirtualPathUsage.Write) });
        Assert.True(vfs.FileExists(P("v:/data/x.txt")));
        Assert.True(vfs.DirectoryExists(P("v:/data")));
        Assert.False(vfs.FileExists(P("/data/x.txt")));
        // A mapping onto an existing folder is valid; one onto a missing folder is reported.
        var errors = new ErrorCollector();
        new VirtualPathMapping(P(dir.FullName + "/"), P("/data/"), VirtualPathUsage.Read).ReportProblems(errors);
        Assert.Equal(0, errors.Count);
        new VirtualPathMapping(P(dir.FullName + "/none/"), P("/data/"), VirtualPathUsage.Read).ReportProblems(errors);
        Assert.Equal(1, errors.Count);
        FileHandle file = vfs.OpenFile(P("v:/data/new.bin"), FileFlags.Create);
        file.Write(0, ByteBuffer.WrapBytes(new byte[] { 1, 2, 3 }));
        file.Dispose();
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(dir.FullName, "new.bin")));
        Assert.Equal(new[] { P("v:/data/new.bin"), P("v:/data/x.txt") }, vfs.ListFiles(P("v:/data/")));
        Assert.True(vfs.DeleteFile(P("v:/data/x.txt")));
        Assert.False(File.Exists(Path.Combine(dir.FullName, "x.txt")));
        dir.Delete(true);
    }

    // A file or folder held only by a later writable mapping is deleted there.
    [Fact]
    public void VirtualDeleteReachesLaterMapping()
    {
        var a = Directory.CreateTempSubdirectory();
        var b = Directory.CreateTempSubdirectory();
        File.WriteAllText(Path.Combine(b.FullName, "w.txt"), "w");
        Directory.CreateDirectory(Path.Combine(b.FullName, "sub"));
        var vfs = new VirtualFileSystem("w2:", new[] { new VirtualPathMapping(P(a.FullName + "/"), P("/d/"), VirtualPathUsage.Write),
            new VirtualPathMapping(P(b.FullName + "/"), P("/d/"), VirtualPathUsage.Write) });
        Assert.True(vfs.DeleteFile(P("w2:/d/w.txt")));
        Assert.True(vfs.DeleteDirectory(P("w2:/d/sub/")));
        Assert.False(vfs.FileExists(P("w2:/d/w.txt")));
        Assert.False(vfs.DirectoryExists(P("w2:/d/sub/")));
        vfs.Dispose();
        a.Delete(true);
        b.Delete(true);
    }

    // A mapping at /a/b/ makes a listing of / contain /a, on the volume's paths.
    [Fact]
    public void VirtualListingShowsMountPoints()
    {
        var dir = Directory.CreateTempSubdirectory();
        var vfs = new VirtualFileSystem("q:", new[] { new VirtualPathMapping(P(dir.FullName + "/"), P("/a/b/"), VirtualPathUsage.Read),
            new VirtualPathMapping(P(dir.FullName + "/"), P("/data/"), VirtualPathUsage.Read) });
        Assert.Equal(new[] { P("q:/a"), P("q:/data") }, vfs.ListDirectories(P("q:/")));
        Assert.Equal(new[] { P("q:/a/b") }, vfs.ListDirectories(P("q:/a")));
        Assert.Empty(vfs.ListDirectories(P("q:/data")));
        dir.Delete(true);
    }

    [Fact]
    public void LocalFilesReadWriteAtPositionsAndPathHelpers()
    {
        var dir = Directory.CreateTempSubdirectory();
        FilePath root = P(dir.FullName + "/");
        FilePath file = root.Child("sub").Child("f.txt");
        PathExtensions.CreateParentDirectory(file);
        PathExtensions.WriteAllText(file, "hello world");
        Assert.Equal("hello world", PathExtensions.ReadAllText(file));
        FileHandle handle = LocalFileSystem.Instance.OpenFile(file, FileFlags.Write);
        handle.Write(6, ByteBuffer.WrapBytes(new byte[] { 87 }));
        handle.SetLength(8);
        handle.Dispose();
        Assert.Equal("hello Wo", File.ReadAllText(file.ToString()));
        PathExtensions.CopyFileTo(file, root.Child("copy.txt"));
        Assert.Equal(8, PathExtensions.GetLength(root.Child("copy.txt")));
        Assert.Equal(3, PathExtensions.FindAll(root).Length);
        Assert.True(PathExtensions.DeleteRecursive(root.Child("sub")));
        Assert.False(Directory.Exists(Path.Combine(dir.FullName, "sub")));
        dir.Delete(true);
    }
    [Fact]
    public void ArchiveErrorsAreClassifiedByCode()
    {
        Assert.Equal(FileErrorCode.NotFound, ArchiveIoException.FromErrorCode("T", P("/x"), unchecked((int)0x80070002)).ErrorKind);
        Assert.Equal(FileErrorCode.SharingViolation, ArchiveIoException.FromErrorCode("T", P("/x"), 32).ErrorKind);
        Assert.Equal(FileErrorCode.DiskFull, ArchiveIoException.FromErrorCode("T", P("/x"), 112).ErrorKind);
        ArchiveIoException unknown = ArchiveIoException.FromErrorCode("T", P("/x"), 999);
        Assert.Equal(FileErrorCode.Unknown, unknown.ErrorKind);
        Assert.Contains("3E7", unknown.Message, StringComparison.OrdinalIgnoreCase);
        Assert.Equal(FileErrorCode.NotFound, ArchiveIoException.FromException("T", P("/x"), new FileNotFoundException("gone")).ErrorKind);
        var stream = new MemoryDataStream(8);
        stream.SwitchToRead();
        Assert.Equal(FileErrorCode.NoWriteAccess, Assert.Throws<ArchiveIoException>(() => ArchiveIoException.ThrowIfCannotWrite(stream)).ErrorKind);
    }

    [Fact]
    public void DataStreamReadsTypedValuesInItsByteOrder()
    {
        var stream = new MemoryDataStream(64);
        stream.Endianness = ByteOrder.BigEndian;
        stream.WriteInt16(0x0102);
        stream.WriteInt32(-5);
        stream.WriteInt64(1L << 40);
        stream.WriteDouble(2.5);
        stream.WriteInt32Array(new[] { 7, 8 }, 0, 2);
        stream.SwitchToRead();
        Assert.Equal(30, stream.Length);
        stream.PushPosition();
        Assert.Equal(1, stream.ReadUInt8());
        stream.PopPosition();
        Assert.Equal(0x0102, stream.ReadInt16());
        Assert.Equal(-5, stream.ReadInt32());
        Assert.Equal(1L << 40, stream.ReadInt64());
        Assert.Equal(2.5, stream.ReadDouble());
        int[] pair = new int[2];
        stream.ReadInt32Array(pair, 0, 2);
        Assert.Equal(new[] { 7, 8 }, pair);
        Assert.Equal(FileErrorCode.EndOfStream, Assert.Throws<ArchiveIoException>(() => stream.ReadSByte()).ErrorKind);
    }

    [Fact]
    public void ByteOrderMarkSelectsTextEncoding()
    {
        var stream = new MemoryDataStream(64);
        Base85Encoding writer = stream.WriteByteOrderMark(TextEncoding.Utf8);
        writer.Write("h\u00e9llo");
        writer.Flush();
        stream.SwitchToRead();
        Assert.Equal(-17, stream.Buffer.GetByteAt(0));
        Base85Encoding reader = stream.DetectEncoding();
        Assert.Same(TextEncoding.Utf8, reader.Encoding);
        Assert.Equal("h\u00e9llo", reader.ReadToEnd());
        MemoryDataStream plain = MemoryDataStream.FromBytes(S(0xEF, 0x41));
        Assert.Equal("\u00efA", plain.DetectEncoding(SingleByteEncoding.Windows1252).ReadToEnd());
    }

    // Too short for a byte-order mark, the stream falls back to the given encoding.
    [Fact]
    public void ByteOrderMarkDetectionFallsBackOnShortStreams()
    {
        Assert.Equal("", MemoryDataStream.FromBytes(S()).DetectEncoding(SingleByteEncoding.Windows1252).ReadToEnd());
        Assert.Equal("\u00ef", MemoryDataStream.FromBytes(S(0xEF)).DetectEncoding(SingleByteEncoding.Windows1252).ReadToEnd());
        Assert.Equal("\u00fe", MemoryDataStream.FromBytes(S(0xFE)).DetectEncoding(SingleByteEncoding.Windows1252).ReadToEnd());
    }
    [Fact]
    public void DatasetFileCacheReopensByStampAndRejectsBadHeader()
    {
        var dir = Directory.CreateTempSubdirectory();
        FilePath path = P(Path.Combine(dir.FullName, "cache.hgc"));
        DatasetFileCache.OpenOrCreate(path, 5L).Dispose();
        long length = new FileInfo(path.ToString()).Length;
        DatasetFileCache cache = DatasetFileCache.Open(path, true);
        Assert.Equal(5L, cache.Stamp);
        Assert.True(cache.ReadOnly);
        cache.Dispose();
        cache = DatasetFileCache.OpenOrCreate(path, 6L);
        Assert.Equal(6L, cache.Stamp);
        cache.Dispose();
        Assert.Equal(length, new FileInfo(path.ToString()).Length);
        File.WriteAllBytes(path.ToString(), new byte[80]);
        Assert.Throws<ArchiveIoException>(() => DatasetFileCache.Open(path));
        dir.Delete(true);
    }
    [Fact]
    public void VectorAndCoordinateSerializersRoundTrip()
    {
        var stream = new MemoryDataStream(128);
        var writer = new BinaryStream2(stream);
        IDeserializer<Vector32> floats = new FloatVector3Serializer();
        IDeserializer<Size2> ints = new IntVector2Serializer();
        floats.Write(writer, new Vector32(1.5f, -2f, 3f));
        ints.Write(writer, new Size2(-7, 9));
        LatLon.Serializer.Write(writer, new LatLon(47.5, 9.25));
        Vector3.Format.Write(writer, new Vector3(1, 2, 3));
        stream.SwitchToRead();
        Assert.Equal(60, stream.Length);
        var reader = new BinaryStream2(stream);
        Vector32 v = floats.Read(reader);
        Assert.Equal((1.5f, -2f, 3f), (v.X, v.Y, v.Z));
        Assert.Equal(new Size2(-7, 9), ints.Read(reader));
        LatLon place = LatLon.Serializer.Read(reader);
        Assert.Equal((47.5, 9.25), (place.Latitude, place.Longitude));
        Vector3 d = Vector3.Format.Read(reader);
        Assert.Equal((1.0, 2.0, 3.0), (d.X, d.Y, d.Z));
    }

    [Fact]
    public void Latin1WritesLookAlikesForWiderCharacters()
    {
        ByteBuffer buffer = ByteBuffer.Allocate(4);
        SingleByteEncoding latin1 = SingleByteEncoding.Windows1252;
        latin1.WriteChar('\u00e9', buffer);
        latin1.WriteChar('\u0141', buffer);
        latin1.WriteChar('\u4e2d', buffer);
        buffer.Flip();
        Assert.Equal(0xE9, latin1.ReadChar(buffer));
        Assert.Equal('L', latin1.ReadChar(buffer));
        Assert.Equal('?', latin1.ReadChar(buffer));
        Assert.Equal(-1, latin1.ReadChar(buffer));
    }
    [Fact]
    public void DataSourceOpensBytesAndZipEntries()
    {
        var raw = new MemoryStream();
        using (var zip = new ZipArchive(raw, ZipArchiveMode.Create, true))
        using (var writer = new StreamWriter(zip.CreateEntry("b.txt").Open()))
            writer.Write("zipped");
        IFlagged bytes = DataSource.FromBytes(S(104, 105));
        Assert.Equal("hi", System.Text.Encoding.ASCII.GetString(U(bytes.OpenStream().ToBuffer().ToArray())));
        IFlagged entry = DataSource.FromBytes(S(raw.ToArray())).InZipEntry("b.txt");
        Assert.Equal("zipped", System.Text.Encoding.ASCII.GetString(U(entry.OpenStream().ToBuffer().ToArray())));
        Assert.Throws<ArchiveIoException>(() => DataSource.FromBytes(S(raw.ToArray())).InZipEntry("c.txt").OpenStream());
    }

    [Fact]
    public void BlockTreeKeepsOrderThroughSplitsRemovalAndReopen()
    {
        var dir = Directory.CreateTempSubdirectory();
        FilePath path = P(Path.Combine(dir.FullName, "tree.bst"));
        FileHandle file = PathExtensions.CreateFile(path, FileFlags.Create);
        BlockStorage storage = BlockStorage.Create(file.AsFile(), 8L);
        file.Dispose();
        OrderedIndex<long> index = OrderedIndex<long>.CreateNew(storage, StorageDefaults.LongComparer, BlockPointer.FromAbsolute(0L));
        storage.EnterExclusive();
        for (long i = 0; i < 1500; i++)
            index.Add(i * 7919 % 1500 * 2);
        for (long i = 0; i < 1500; i += 3)
            index.Remove(i * 2);
        storage.ExitLock();
        storage.Dispose();
        file = PathExtensions.CreateFile(path, FileFlags.Write);
        storage = BlockStorage.Open(file.AsFile(), 8L);
        file.Dispose();
        index = OrderedIndex<long>.OpenExisting(storage, StorageDefaults.LongComparer, BlockPointer.FromAbsolute(0L));
        storage.EnterLock();
        Assert.Equal(1000, index.CountRange(0L, true, 3000L, false));
        Assert.Equal(2L, index.Key);
        Assert.Equal(-1L, index.Find(6L, -1L));
        Assert.Equal(4L, index.Find(4L, -1L));
        Assert.Equal(8L, index.Ceiling(6L, -1L));
        Assert.Equal(4L, index.Lookup(6L, -1L));
        storage.ExitLock();
        storage.Dispose();
        dir.Delete(true);
    }

    [Fact]
    public void DatasetFileCacheServesStoredReadsUntilCommit()
    {
        var dir = Directory.CreateTempSubdirectory();
        FilePath data = P(Path.Combine(dir.FullName, "data.bin")), path = P(Path.Combine(dir.FullName, "cache.hgc"));
        File.WriteAllBytes(data.ToString(), new byte[] { 0, 1, 2, 3, 4, 5, 6, 7 });
        var dataset = new DatasetId(new Guid128(5, 6));
        byte[] ReadThrough(DatasetFileCache cache)
        {
            var stream = new CachedStream(LocalFileSystem.Instance.OpenFile(data, FileFlags.Read));
            stream.Attach(dataset, cache);
            ByteBuffer buffer = ByteBuffer.Allocate(3);
            stream.Read(2L, buffer, 0, 3);
            stream.Dispose();
            return U(buffer.ToArray());
        }
        DatasetFileCache cache = DatasetFileCache.Create(path, 1L);
        Assert.Equal(new byte[] { 2, 3, 4 }, ReadThrough(cache));
        cache.Dispose();
        File.WriteAllBytes(data.ToString(), new byte[] { 9, 9, 9, 9, 9, 9, 9, 9 });
        cache = DatasetFileCache.Open(path);
        Assert.Equal(new byte[] { 2, 3, 4 }, ReadThrough(cache));
        cache.Commit();
        cache.Dispose();
        cache = DatasetFileCache.Open(path);
        Assert.Equal(new byte[] { 9, 9, 9 }, ReadThrough(cache));
        cache.Dispose();
        dir.Delete(true);
    }

    private sealed class PageLog : IBitWriter
    {
        public readonly System.Collections.Generic.List<string> Calls = new System.Collections.Generic.List<string>();
        public bool FailStores;
        public void DetachPage(int page, bool flush) { }
        public void LoadPage(int page, int slot, long offset, int length) => Calls.Add("load " + offset);
        public bool CanReleasePage(int page, bool force) => true;
        public void StorePage(int page, int slot, long offset, bool release)
        {
            if (FailStores)
                throw new IOException("disk full");
            Calls.Add("store " + offset);
        }
    }

    [Fact]
    public void DataCacheLoadsOnceAndWritesBackDirtyPages()
    {
        Assert.Equal(3, DataCache.GetSourceId(DataCache.MakeKey(3, 5)));
        Assert.Equal(600, DataCache.GetSourceId(DataCache.MakeKey(600, 5)));
        Assert.Equal(5L, DataCache.GetOffset(DataCache.MakeKey(600, 5)));
        var cache = new NodeArray(2);
        var log = new PageLog();
        cache.EnterLock();
        int source = cache.RegisterSource(log);
        int first = cache.AcquirePage(source, 10);
        cache.SetReady(cache.AcquirePage(source, 20));
        Assert.Equal(first, cache.AcquirePage(source, 10));
        cache.AcquirePage(source, 30);
        cache.ExitLock();
        Assert.Equal(new[] { "load 10", "load 20", "store 20", "load 30" }, log.Calls);
    }

    // A failed write-back is still reported when the load into the same slot succeeds.
    [Fact]
    public void DataCacheReportsFailedWriteBackBeforeSuccessfulLoad()
    {
        var cache = new NodeArray(2);
        var log = new PageLog { FailStores = true };
        cache.EnterLock();
        int source = cache.RegisterSource(log);
        int first = cache.AcquirePage(source, 10);
        cache.SetReady(cache.AcquirePage(source, 20));
        Assert.Equal(first, cache.AcquirePage(source, 10));
        Assert.Throws<ArchiveIoException>(() => cache.AcquirePage(source, 30));
        cache.ExitLock();
        Assert.Equal(new[] { "load 10", "load 20", "load 30" }, log.Calls);
    }

    [Fact]
    public void FileHandlesSliceCacheAndFindTheirFileSystem()
    {
        var dir = Directory.CreateTempSubdirectory();
        FilePath path = P(Path.Combine(dir.FullName, "f.bin"));
        File.WriteAllBytes(path.ToString(), new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 });
        Assert.Same(LocalFileSystem.Instance, FileSystemBase.FindFileSystem(path));
        FileHandle file = LocalFileSystem.Instance.OpenFile(path, FileFlags.Write);
        ByteBuffer buffer = ByteBuffer.Allocate(2);
        file.Slice(6L).Read(1L, buffer);
        Assert.Equal(7, buffer.GetByteAt(0));
        Assert.False(file.AsReadOnly().CanWrite);
        FileHandle cached = file.WithCache(new FixedSizeBuffer(4, 2));
        cached.Write(5L, ByteBuffer.WrapBytes(new byte[] { 50, 60 }));
        ByteBuffer back = ByteBuffer.Allocate(4);
        cached.Read(4L, back);
        Assert.Equal(new byte[] { 4, 50, 60, 7 }, U(back.ToArray()));
        cached.Flush();
        cached.Dispose();
        Assert.Equal(50, File.ReadAllBytes(path.ToString())[5]);
        dir.Delete(true);
    }

    [Fact]
    public void ImageFormatIsFoundByMagicBytes()
    {
        byte[] gif = { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 0, 0 };
        Assert.Same(ImageDefaults.Indexed, ImageDefaults.FromHeader(gif, gif.Length));
        Assert.Same(ImageDefaults.Bmp, ImageDefaults.FromHeader(new byte[] { 0x42, 0x4D, 1 }, 3));
        Assert.Same(ImageDefaults.Jpeg, ImageDefaults.FromExtension(P("/a/b.JPEG")));
        Assert.Null(ImageDefaults.FromHeader(new byte[10], 10));
    }

    [Fact]
    public void ReadAheadStreamDeliversSourceBytesInOrder()
    {
        byte[] data = new byte[1000];
        for (int i = 0; i < data.Length; i++)
            data[i] = (byte)(i * 7);
        var stream = new ReadAheadStream(MemoryDataStream.FromBytes(S(data)), 64, 3);
        Assert.Equal(0, stream.ReadByte());
        ByteBuffer buffer = ByteBuffer.Allocate(1000);
        int total = 0, n;
        while ((n = stream.ReadInto(buffer)) > 0)
            total += n;
        Assert.Equal(999, total);
        buffer.Flip();
        Assert.Equal(data[1..], U(buffer.ToArray()));
        stream.Dispose();
    }

    [Fact]
    public void SocketEndpointSendsAndReceivesOverLoopback()
    {
        IListener listener = new SocketEndpoint("127.0.0.1", 0).CreateListener();
        var socket = (System.Net.Sockets.Socket)typeof(SocketServer).GetField("m_socket", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(listener);
        int port = ((System.Net.IPEndPoint)socket.LocalEndPoint).Port;
        var accepted = System.Threading.Tasks.Task.Run(() => listener.Accept());
        IConnection client = new SocketEndpoint("127.0.0.1", port).Connect();
        IConnection server = accepted.Result;
        byte[] data = new byte[70000];
        new Random(3).NextBytes(data);
        var sent = System.Threading.Tasks.Task.Run(() => client.Send(ByteBuffer.WrapBytes(data)));
        ByteBuffer received = ByteBuffer.Allocate(data.Length);
        Assert.True(server.Receive(received));
        Assert.True(sent.Result);
        received.Flip();
        Assert.Equal(data, U(received.ToArray()));
        client.Dispose();
        Assert.False(server.Receive(ByteBuffer.Allocate(1)));
        server.Dispose();
        listener.Dispose();
        Assert.Null(listener.Accept());
    }

    [Fact]
    public void HttpFileSystemReadsRangesOfServedFile()
    {
        byte[] body = System.Text.Encoding.ASCII.GetBytes("0123456789");
        var http = LocalHttp.Serve(context =>
        {
            if (context.Request.Url.AbsolutePath != "/f.txt")
                context.Response.StatusCode = 404;
            else if (context.Request.HttpMethod == "HEAD")
                context.Response.ContentLength64 = body.Length;
            else
                context.Response.OutputStream.Write(body);
        }, out string root);
        FilePath path = P(root + "f.txt");
        Assert.True(HttpFileSystem.Instance.FileExists(path));
        FileHandle file = HttpFileSystem.Instance.OpenFile(path, FileFlags.Read);
        Assert.Equal(10L, file.GetLength());
        ByteBuffer buffer = ByteBuffer.Allocate(3);
        Assert.Equal(3, file.Read(4L, buffer));
        Assert.Equal("456", System.Text.Encoding.ASCII.GetString(U(buffer.ToArray())));
        Assert.Throws<ArchiveIoException>(() => file.Write(0L, buffer));
        Assert.False(HttpFileSystem.Instance.FileExists(P(root + "none.txt")));
        file.Dispose();
        http.Stop();
        http.Close();
    }

    [Fact]
    public void ResourceCacheSharesOneOpenDatasetPerPath()
    {
        var dir = Directory.CreateTempSubdirectory();
        FilePath path = P(Path.Combine(dir.FullName, "a.pyramid"));
        PixelPyramidBase.Create().WithExtent(1024).WithTileSize(256).BuildFromDataset(path).Dispose();
        var loader = new PyramidDatasetLoader();
        IPyramidDataset first = loader.Open(path, true);
        IPyramidDataset second = loader.Open(P(dir.FullName + "/x/../a.pyramid"), true);
        IPyramidDataset found = loader.Find(path);
        Assert.Same(first, second);
        Assert.Same(first, found);
        loader.Remove(first);
        Assert.Null(loader.Find(path));
        Assert.True(loader.WaitFor(path, 0));
        found.Dispose();
        second.Dispose();
        first.Dispose();
        loader.Dispose();
        dir.Delete(true);
    }

    [Fact]
    public void FallbackDecoderReadsCharsetOfTextContentTypes()
    {
        byte[] utf8 = System.Text.Encoding.UTF8.GetBytes("h\u00e9\nx");
        var output = new CharArrayBuilder(16);
        Assert.True(TextEncoding.Fallback.DecodeInto(ByteBuffer.WrapBytes(utf8), "Text/Plain; Charset=UTF-8", output));
        Assert.Equal("h\u00e9" + CharCategories.GetLineSeparator(FormatOptions.Default) + "x", output.ToString());
        output = new CharArrayBuilder(16);
        TextEncoding.Fallback.DecodeInto(ByteBuffer.WrapBytes(utf8), "application/json; charset=UTF-8", output);
        Assert.StartsWith("h\u00c3\u00a9", output.ToString());
    }

    [Fact]
    public void VectorDescriptorsRoundTripThroughConfigValues()
    {
        ConfigValue value = Converter.Descriptor.Serialize(new Vector3(1.5, -2, 3));
        Vector3 back = Converter.Descriptor.FromValue(value);
        Assert.Equal((1.5, -2.0, 3.0), (back.X, back.Y, back.Z));
        DoubleVector4 four = Converter.ArrayDescriptor.FromValue(Converter.ArrayDescriptor.Serialize(new DoubleVector4(1, 2, 3, 4)));
        Assert.Equal((1.0, 2.0, 3.0, 4.0), (four.X, four.Y, four.Z, four.W));
        Point2 two = Converter.Point2.FromValue(Converter.Point2.Serialize(new Point2(5, 6)));
        Assert.Equal((5.0, 6.0), (two.X, two.Y));
        var contours = new ContourRange(Interval.Create(-100, 900), 50);
        Assert.Equal(contours, ContourRange.Descriptor.FromValue(ContourRange.Descriptor.Serialize(contours)));
    }

    [Fact]
    public void PathFinderFindsEntriesAndNamesWhatIsMissing()
    {
        var dir = Directory.CreateTempSubdirectory();
        File.WriteAllText(Path.Combine(dir.FullName, "a.txt"), "a");
        Directory.CreateDirectory(Path.Combine(dir.FullName, "sub"));
        FilePath root = P(dir.FullName + "/");
        Assert.Equal(root.Child("a.txt"), root.Find("a.txt").RequireFile());
        Assert.Equal(root.Child("sub").WithTrailingSeparator(true), root.Find("sub").RequireDirectory().WithTrailingSeparator(true));
        Assert.Null(root.Find("b.txt").FindFile());
        Assert.Contains("'b.txt'", Assert.Throws<ArchiveIoException>(() => root.Find("b.txt").RequireFile()).Message);
        dir.Delete(true);
    }

    private sealed class FlushCount : FlushTarget
    {
        public int Count;
        public void Flush() => System.Threading.Interlocked.Increment(ref Count);
    }

    [Fact]
    public void FlushTaskFlushesOnceOrOncePerPoolThread()
    {
        RuntimeTests.EnsureTaskPool();
        var target = new FlushCount();
        IOUtils.CreateFlushTask(false).Schedule(target, null, null, null).Wait(true);
        Assert.Equal(1, target.Count);
        IOUtils.CreateFlushTask(true).Schedule(target, null, null, null).Wait(true);
        Assert.Equal(1 + Math.Max(1, TaskPool.ThreadCount), target.Count);
    }

    [Fact]
    public void LocalFilesRenameInPlaceAndTempFilesVanishOnClose()
    {
        var dir = Directory.CreateTempSubdirectory();
        FilePath file = P(Path.Combine(dir.FullName, "a.txt"));
        File.WriteAllText(file.ToString(), "a");
        FilePath renamed = LocalFileSystem.Instance.Rename(file, "b.txt");
        Assert.Equal(P(Path.Combine(dir.FullName, "b.txt")), renamed);
        Assert.True(File.Exists(renamed.ToString()));
        Assert.Equal(FileErrorCode.NotFound, Assert.Throws<ArchiveIoException>(() => LocalFileSystem.Instance.Rename(file, "c.txt")).ErrorKind);
        FileHandle temp = LocalFileSystem.CreateTempFile("bin");
        string tempPath = temp.Path.ToString();
        temp.Write(0, ByteBuffer.WrapBytes(new byte[] { 1 }));
        Assert.EndsWith(".bin", tempPath);
        Assert.True(File.Exists(tempPath));
        temp.Dispose();
        Assert.False(File.Exists(tempPath));
        dir.Delete(true);
    }

    [Fact]
    public void DataSourceReadsFilesAndWrappedStreamsUntilDisposed()
    {
        var dir = Directory.CreateTempSubdirectory();
        string file = Path.Combine(dir.FullName, "d.bin");
        File.WriteAllBytes(file, new byte[] { 5, 6 });
        using (BinaryStream fromFile = DataSource.FromPath(P(file)).OpenStream())
            Assert.Equal(new byte[] { 5, 6 }, U(fromFile.ToBuffer().ToArray()));
        MemoryDataStream stream = MemoryDataStream.FromBytes(S(1, 2, 3));
        IFlagged wrapped = DataSource.FromStream(stream);
        using (BinaryStream shared = wrapped.OpenStream())
            Assert.Equal(1, shared.ReadByte());
        Assert.Equal(2, stream.ReadByte());
        stream.Dispose();
        Assert.Throws<ArchiveIoException>(() => wrapped.OpenStream());
        dir.Delete(true);
    }

    // Writing a whole file over a longer one leaves none of its old tail, as File.WriteAllBytes.
    [Fact]
    public void WholeFileWritesTruncateALongerFile()
    {
        var dir = Directory.CreateTempSubdirectory();
        FilePath file = P(Path.Combine(dir.FullName, "f.bin")), copy = P(Path.Combine(dir.FullName, "c.bin"));
        File.WriteAllBytes(file.ToString(), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 });
        PathExtensions.WriteAllBytes(file, ByteBuffer.WrapBytes(new byte[] { 10, 11, 12 }));
        Assert.Equal(new byte[] { 10, 11, 12 }, File.ReadAllBytes(file.ToString()));
        File.WriteAllBytes(copy.ToString(), new byte[] { 1, 1, 1, 1, 1 });
        PathExtensions.CopyFileTo(file, copy);
        Assert.Equal(new byte[] { 10, 11, 12 }, File.ReadAllBytes(copy.ToString()));
        dir.Delete(true);
    }

    // A stored entry ends at its size, not at the end of the archive.
    [Fact]
    public void StoredZipEntryEndsAtItsSize()
    {
        var raw = new MemoryStream();
        using (var zip = new ZipArchive(raw, ZipArchiveMode.Create, true))
        {
            using (var writer = new StreamWriter(zip.CreateEntry("dir/two.csv", CompressionLevel.NoCompression).Open()))
                writer.Write("a,b");
            using (var writer = new StreamWriter(zip.CreateEntry("three.txt").Open()))
                writer.Write("more");
        }
        MemoryDataStream archive = MemoryDataStream.FromBytes(S(raw.ToArray()));
        archive.Skip(2);
        BinaryStream entry = IOUtils.OpenZipEntry(archive, "dir/two.csv");
        Assert.Equal("a,b", System.Text.Encoding.ASCII.GetString(U(entry.ToBuffer().ToArray())));
    }

    // A rename on the virtual volume gives the new virtual path, as ListFiles gives virtual paths.
    [Fact]
    public void VirtualRenameGivesTheVirtualPath()
    {
        var dir = Directory.CreateTempSubdirectory();
        Directory.CreateDirectory(Path.Combine(dir.FullName, "new"));
        File.WriteAllText(Path.Combine(dir.FullName, "new", "f.bin"), "x");
        var vfs = new VirtualFileSystem("w:", new[] { new VirtualPathMapping(P(dir.FullName + "/"), P("/m/"), VirtualPathUsage.Write) });
        Assert.Equal(P("w:/m/new/g.bin"), vfs.Rename(P("w:/m/new/f.bin"), "g.bin"));
        Assert.True(File.Exists(Path.Combine(dir.FullName, "new", "g.bin")));
        dir.Delete(true);
    }

    [Fact]
    public void DataCacheDoesNotLoadAPageAcquiredToBeOverwrittenWhole()
    {
        // CachedFile.Write acquires a page it covers whole with Overwrite: there is nothing to load.
        var cache = new NodeArray(2);
        var log = new PageLog();
        cache.EnterLock();
        int source = cache.RegisterSource(log);
        cache.SetReady(cache.AcquirePage(source, 10, WriteMode2.Overwrite), true);
        cache.AcquirePage(source, 20, WriteMode2.None);
        cache.ExitLock();
        Assert.Equal(new[] { "load 20" }, log.Calls);
    }

    [Fact]
    public void ReadingPastTheEndIsReportedAsEndOfFile()
    {
        // Streams report EndOfStream, FileBase.ReadAll IO_ReadPastEndOfFile; FromKind words EndOfFile.
        var stream = MemoryDataStream.FromBytes(S(1));
        stream.ReadSByte();
        Assert.StartsWith("End of file", Assert.Throws<ArchiveIoException>(() => stream.ReadSByte()).Message);
        var dir = Directory.CreateTempSubdirectory();
        FilePath path = P(Path.Combine(dir.FullName, "f.bin"));
        File.WriteAllBytes(path.ToString(), new byte[] { 1, 2 });
        FileHandle file = LocalFileSystem.Instance.OpenFile(path, FileFlags.Read);
        Assert.StartsWith("End of file", Assert.Throws<ArchiveIoException>(() => file.ReadAll(0L, ByteBuffer.Allocate(4))).Message);
        file.Dispose();
        dir.Delete(true);
    }

    [Fact]
    public void MissingHttpFileIsReportedAsNotFound()
    {
        // HttpFile fails a 404 with IO_NoSuchFile; FromKind words a missing file as 'Not found'.
        var http = LocalHttp.Serve(context => context.Response.StatusCode = 404, out string root);
        try
        {
            FileHandle file = HttpFileSystem.Instance.OpenFile(P(root + "none.bin"), FileFlags.Read);
            ArchiveIoException error = Assert.Throws<ArchiveIoException>(() => file.Read(0L, ByteBuffer.Allocate(4)));
            Assert.Equal(FileErrorCode.NotFound, error.ErrorKind);
            Assert.StartsWith("Not found", error.Message);
        }
        finally
        {
            http.Stop();
        }
    }
}
