/*
 * Wraps a block of memory, either a pinned managed byte array or memory supplied by the caller,
 * behind three pointers: data marks the start, limit marks the end of the current window, and
 * cursor marks the next byte to read or write. Relative Read and Put calls advance cursor, while
 * the ...At methods address from data and leave cursor alone. A typical cycle writes with Put
 * calls, uses Flip to make the written bytes readable, then reads; Rewind and SetWindow reset the
 * window. The order-aware ReadInt and WriteInt family copies raw memory when the requested order
 * matches the native order, which is probed once by writing a short, and otherwise assembles the
 * value one byte at a time. Buffers are reference-counted through DisposableBase and can be pooled
 * by ByteBufferPool, whose policy rewinds each buffer it hands out.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

[ApiId("3E5CB43F-982E-4E9C-AE04-BA940AAE3311")]
internal sealed class ByteBuffer : DisposableBase, IAcquirable<ByteBuffer>, Disposable, IDisposableResource, IDisposable {
    /// <summary>
    /// Set by NativeEndianDetermine before it probes, so the probe runs only once until
    /// ResetNativeByteOrder clears the flag, even if that probe fails.
    /// </summary>
    [Allocated]
    private static bool nativeByteOrderKnown;
    [Allocated]
    private static ByteOrder nativeByteOrder;
    /// <summary>
    /// Bytes addressable from data. Rewind, SetWindow and the Address setter rebuild limit from
    /// this value; for a native buffer nothing here checks it against the memory at Address.
    /// </summary>
    [Skip]
    private int capacity;
    /// <summary>
    /// True for AllocateNative buffers, which allocate no array and get their memory only through
    /// Address.
    /// </summary>
    [Skip]
    private bool raw;
    /// <summary>
    /// Managed storage for non-raw buffers, pinned through handle so the raw pointers stay valid
    /// while the GC moves objects; ReleaseResources frees the handle only when this is non-null.
    /// </summary>
    internal byte[] backingArray;
    private GCHandle handle;
    private unsafe sbyte* data;
    private unsafe sbyte* limit;
    /// <summary>
    /// Relative reads and writes start here and advance it; Position and Remaining are measured
    /// from it, and callers must make sure at least the value's size remains.
    /// </summary>
    internal unsafe sbyte* cursor;
    public static IBinder<ByteOrder> ByteOrderRegistry {
        get {
            return byteOrderRegistry.GetInstance();
        }
    }
    public int Capacity {
        get {
            return capacity;
        }
    }
    public unsafe bool HasRemaining {
        get {
            return cursor < limit;
        }
    }
    /// <summary>
    /// Setting the limit below the cursor pulls the cursor back: with Position 10, setting Limit =
    /// 6 leaves Position 6 and Remaining 0.
    /// </summary>
    public unsafe int Limit {
        get {
            return (int) (limit - data);
        }
        set {
            limit = data + value;
            if (cursor > limit) {
                cursor = limit;
            }
        }
    }
    public unsafe int Position {
        get {
            return (int) (cursor - data);
        }
        set {
            cursor = data + value;
        }
    }
    public unsafe IntPtr Address {
        get {
            return (IntPtr) data;
        }
        // Points the buffer at other memory of at least capacity bytes; cursor moves to the start
        // and limit to data + capacity, so any earlier window is discarded.
        set {
            data = cursor = (sbyte*) value.ToPointer();
            limit = data + capacity;
        }
    }
    public unsafe IntPtr CursorAddress {
        get {
            return (IntPtr) cursor;
        }
    }
    public unsafe int Remaining {
        get {
            return (int) (limit - cursor);
        }
    }
    /// <summary>
    /// Behaves like TryAllocate, but reports the failure through TinmanException.Report before
    /// returning null.
    /// </summary>
    [Configure]
    [Factory]
    public static ByteBuffer Allocate(int capacity) {
        var buffer = TryAllocate(capacity);
        if (buffer == null) {
            TinmanException.Report("ByteBuffer.Allocate", null);
            return null;
        }
        return buffer;
    }
    /// <summary>
    /// Detects the native byte order on first use, so the order-aware readers and writers compare
    /// against a probed value. The constructor wraps any allocation or pinning failure in a
    /// TinmanException, which turns into null here; a capacity of 0 yields a buffer with no memory.
    /// </summary>
    [Configure]
    [Factory]
    public static ByteBuffer TryAllocate(int capacity) {
        if (!nativeByteOrderKnown) {
            NativeEndianDetermine();
        }
        try {
            return new ByteBuffer(capacity, false);
        }
        catch (TinmanException) {
            return null;
        }
    }
    /// <summary>
    /// The pool holds maximumBytes / bufferSize buffers, and at least one: 1000 bytes of 256-byte
    /// buffers gives 3, while 100 bytes gives 0, which is raised to 1.
    /// </summary>
    [Configure]
    [Factory]
    public static ByteBufferPool CreatePool(string name, int bufferSize, int maximumBytes) {
        return new ByteBufferPool(name, bufferSize, MathUtil.Max(1, maximumBytes / bufferSize));
    }
    /// <summary>
    /// Copies the source rather than sharing it. A length of -1 takes everything from offset on (10
    /// elements with offset 3 gives 7); the bytes are written from position 0, and Flip then leaves
    /// position 0 and limit length, ready to read.
    /// </summary>
    [Configure]
    [Factory]
    public static ByteBuffer Wrap(sbyte[] source, int offset = 0, int length = -1) {
        if (length < 0){
            length = (source.Length - offset);
        }
        var buffer = Allocate(length);
        buffer.PutBytes(source, offset, length);
        buffer.Flip();
        return buffer;
    }
    /// <summary>
    /// Creates a raw buffer with no memory of its own; unless address is non-zero, data stays null
    /// and the buffer cannot be used until Address is set.
    /// </summary>
    [Configure]
    [Factory]
    public static ByteBuffer AllocateNative(int capacity, IntPtr address = default(IntPtr)) {
        if (!nativeByteOrderKnown) {
            NativeEndianDetermine();
        }
        ByteBuffer buffer;
        try {
            buffer = new ByteBuffer(capacity, true);
        }
        catch (TinmanException exception) {
            TinmanException.ReportImpossible("ByteBuffer.Raw", exception);
            return null;
        }
        if (address != IntPtr.Zero){
            buffer.Address = address;
        }
        return buffer;
    }
    /// <summary>
    /// Returns this same buffer with its acquire count raised, or null once disposal has begun;
    /// each non-null result needs its own Dispose.
    /// </summary>
    public ByteBuffer AsByteBuffer() {
        return (ByteBuffer) TryAcquire();
    }
    /// <summary>
    /// Unlike Flip, this also resets limit to the full capacity, discarding any window set by Flip,
    /// Limit or SetWindow.
    /// </summary>
    public unsafe ByteBuffer Rewind() {
        cursor = data;
        limit = data + capacity;
        return this;
    }
    /// <summary>
    /// Copies the unread bytes, from position up to limit, into a new buffer of exactly that size
    /// and disposes this one, so callers must switch to the returned buffer. Example: capacity 100,
    /// position 30 and limit 80 give a 50-byte buffer at position 0 with limit 50. A buffer that
    /// already spans 0 to capacity is returned unchanged.
    /// </summary>
    [Configure]
    [Releases]
    public ByteBuffer Compact() {
        var position = Position;
        if (position == 0 && Limit == Capacity){
            return this;
        }
        ByteBuffer compacted;
        var bytes = Remaining;
        compacted = Allocate(bytes);
        CopyRange(position, compacted, 0, bytes);
        Dispose();
        return compacted;
    }
    /// <summary>
    /// Absolute copy of count bytes from this buffer at index into other at otherIndex; neither
    /// cursor moves.
    /// </summary>
    public unsafe void CopyRange(int index, ByteBuffer other, int otherIndex, int count) {
        if (count == 0){
            return;
        }
        NativeMethods2.MemCopy((IntPtr) (other.data + otherIndex), (IntPtr) (data + index), count);
    }
    /// <summary>
    /// Makes written content readable: after 12 bytes are written from position 0, limit becomes 12
    /// and position becomes 0.
    /// </summary>
    public unsafe ByteBuffer Flip() {
        limit = cursor;
        cursor = data;
        return this;
    }
    public unsafe sbyte ReadByte() {
        return *cursor ++;
    }
    /// <summary>
    /// Absolute access from data that ignores cursor and limit, so index must lie inside the
    /// capacity.
    /// </summary>
    [HotPath]
    public unsafe sbyte GetByteAt(int index) {
        return data[index];
    }
    /// <summary>
    /// Copies length bytes (by default this buffer's Remaining) from this buffer's cursor to
    /// destination's cursor, then advances both cursors.
    /// </summary>
    public unsafe void PutBuffer(ByteBuffer destination, int length = -1) {
        if (length < 0){
            length = Remaining;
        }
        if (length == 0){
            return;
        }
        NativeMethods2.MemCopy((IntPtr) destination.cursor, (IntPtr) cursor, length);
        cursor += length;
        destination.cursor += length;
    }
    /// <summary>
    /// The fixed statement pins the array only for the copy. Returning early when count is 0 also
    /// avoids taking &amp;destination[offset] when offset equals the array length, which would
    /// throw.
    /// </summary>
    public unsafe void GetBytes(sbyte[] destination, int offset, int count) {
        if (count == 0){
            return;
        }
        fixed (sbyte* destinationPtr = &destination[offset]) {
            NativeMethods2.MemCopy((IntPtr) destinationPtr, (IntPtr) cursor, count);
        }
        cursor += count;
    }
    /// <summary>
    /// Reads four bytes in native order through an unaligned pointer.
    /// </summary>
    public unsafe int ReadInt32() {
        var value = *((int*) cursor);
        cursor += 4;
        return value;
    }
    /// <summary>
    /// Each byte is masked with 255 because sbyte widens with sign extension, so byte 0xFF would
    /// otherwise become -1 and set every higher bit. Little-endian bytes 01 02 03 04 give
    /// 0x04030201; the same bytes read big-endian give 0x01020304.
    /// </summary>
    public int ReadInt(ByteOrder order) {
        int value;
        // This comparison is only valid after TryAllocate or AllocateNative has set nativeByteOrder. Until then it
        // still holds its default value.
        if (order == nativeByteOrder){
            value = ReadInt32();
        } else if (order == ByteOrder.LittleEndian){
            value = ReadByte() & 255;
            value = value | ((ReadByte() & 255) << 8);
            value = value | ((ReadByte() & 255) << 16);
            value = value | ((ReadByte() & 255) << 24);
        } else {
            value = (ReadByte() & 255) << 24;
            value = value | ((ReadByte() & 255) << 16);
            value = value | ((ReadByte() & 255) << 8);
            value = value | (ReadByte() & 255);
        }
        return value;
    }
    [HotPath]
    public unsafe int GetInt32At(int index) {
        return *((int*) (data + index));
    }
    public unsafe long ReadInt64() {
        var value = *((long*) cursor);
        cursor += 8;
        return value;
    }
    /// <summary>
    /// Each byte is widened to long before the shift, because C# takes an int shift count modulo
    /// 32; an int shifted by &lt;&lt; 32 would leave the byte where it is instead of moving it into
    /// the upper half.
    /// </summary>
    public long ReadLong(ByteOrder order) {
        long value;
        if (order == nativeByteOrder){
            value = ReadInt64();
        } else if (order == ByteOrder.LittleEndian){
            value = ReadByte() & 255;
            value = value | (((long) (ReadByte() & 255)) << 8);
            value = value | (((long) (ReadByte() & 255)) << 16);
            value = value | (((long) (ReadByte() & 255)) << 24);
            value = value | (((long) (ReadByte() & 255)) << 32);
            value = value | (((long) (ReadByte() & 255)) << 40);
            value = value | (((long) (ReadByte() & 255)) << 48);
            value = value | (((long) (ReadByte() & 255)) << 56);
        } else {
            value = ((long) (ReadByte() & 255)) << 56;
            value = value | (((long) (ReadByte() & 255)) << 48);
            value = value | (((long) (ReadByte() & 255)) << 40);
            value = value | (((long) (ReadByte() & 255)) << 32);
            value = value | (((long) (ReadByte() & 255)) << 24);
            value = value | (((long) (ReadByte() & 255)) << 16);
            value = value | (((long) (ReadByte() & 255)) << 8);
            value = value | (ReadByte() & 255);
        }
        return value;
    }
    [HotPath]
    public unsafe long GetInt64At(int index) {
        return *((long*) (data + index));
    }
    public unsafe short ReadInt16() {
        var value = *((short*) cursor);
        cursor += 2;
        return value;
    }
    /// <summary>
    /// The bytes are combined in an int, and the final cast keeps only the low 16 bits, so
    /// big-endian FF FE gives 0xFFFE, which is -2.
    /// </summary>
    public short ReadShort(ByteOrder order) {
        int value;
        if (order == nativeByteOrder){
            value = ReadInt16();
        } else if (order == ByteOrder.LittleEndian){
            value = ReadByte() & 255;
            value = value | ((ReadByte() & 255) << 8);
        } else {
            value = (ReadByte() & 255) << 8;
            value = value | (ReadByte() & 255);
        }
        return ((short) value);
    }
    [HotPath]
    public unsafe short GetInt16At(int index) {
        return *((short*) (data + index));
    }
    /// <summary>
    /// Places the cursor at position and the limit count bytes later. A count of -1 runs to
    /// capacity; for example, capacity 64 and position 16 give a 48-byte window.
    /// </summary>
    public unsafe ByteBuffer SetWindow(int position, int count = -1) {
        if (count < 0) {
            count = Capacity - position;
        }
        cursor = data + position;
        limit = cursor + count;
        return this;
    }
    public unsafe void PutByte(sbyte value) {
        *cursor = value;
        cursor ++;
    }
    public unsafe void SetByteAt(int index, sbyte value) {
        data[index] = value;
    }
    /// <summary>
    /// The reverse of PutBuffer: copies from source's cursor into this buffer's cursor, by default
    /// all of source's Remaining, and advances both cursors.
    /// </summary>
    public unsafe void PutFromBuffer(ByteBuffer source, int length = -1) {
        if (length < 0){
            length = source.Remaining;
        }
        if (length == 0){
            return;
        }
        NativeMethods2.MemCopy((IntPtr) cursor, (IntPtr) source.cursor, length);
        cursor += length;
        source.cursor += length;
    }
    public unsafe void PutBytes(sbyte[] source, int offset, int count) {
        if (count == 0){
            return;
        }
        fixed (sbyte* sourcePtr = &source[offset]) {
            NativeMethods2.MemCopy((IntPtr) cursor, (IntPtr) sourcePtr, count);
        }
        cursor += count;
    }
    public unsafe void PutFloat(float value) {
        *((float*) cursor) = value;
        cursor += 4;
    }
    public unsafe void PutInt32(int value) {
        *((int*) cursor) = value;
        cursor += 4;
    }
    /// <summary>
    /// The right shifts are arithmetic, but &amp; 255 keeps only the addressed byte, so negative
    /// values still split correctly: -2 written little-endian gives FE FF FF FF.
    /// </summary>
    public void WriteInt(int value, ByteOrder order) {
        if (order == nativeByteOrder){
            PutInt32(value);
            return;
        }
        if (order == ByteOrder.LittleEndian){
            PutByte((sbyte) (value & 255));
            PutByte((sbyte) ((value >> 8) & 255));
            PutByte((sbyte) ((value >> 16) & 255));
            PutByte((sbyte) ((value >> 24) & 255));
            return;
        }
        PutByte((sbyte) ((value >> 24) & 255));
        PutByte((sbyte) ((value >> 16) & 255));
        PutByte((sbyte) ((value >> 8) & 255));
        PutByte((sbyte) (value & 255));
    }
    public unsafe void SetInt32At(int index, int value) {
        *((int*) (data + index)) = value;
    }
    public unsafe void PutLong(long value) {
        *((long*) cursor) = value;
        cursor += 8;
    }
    /// <summary>
    /// Splits the value the same way WriteInt does, over eight bytes; the cast to sbyte keeps the
    /// low eight bits of each masked value.
    /// </summary>
    public void WriteLong(long value, ByteOrder order) {
        if (order == nativeByteOrder) {
            PutLong(value);
            return;
        }
        if (order == ByteOrder.LittleEndian) {
            PutByte((sbyte) (value & 255));
            PutByte((sbyte) ((value >> 8) & 255));
            PutByte((sbyte) ((value >> 16) & 255));
            PutByte((sbyte) ((value >> 24) & 255));
            PutByte((sbyte) ((value >> 32) & 255));
            PutByte((sbyte) ((value >> 40) & 255));
            PutByte((sbyte) ((value >> 48) & 255));
            PutByte((sbyte) ((value >> 56) & 255));
            return;
        }
        PutByte((sbyte) ((value >> 56) & 255));
        PutByte((sbyte) ((value >> 48) & 255));
        PutByte((sbyte) ((value >> 40) & 255));
        PutByte((sbyte) ((value >> 32) & 255));
        PutByte((sbyte) ((value >> 24) & 255));
        PutByte((sbyte) ((value >> 16) & 255));
        PutByte((sbyte) ((value >> 8) & 255));
        PutByte((sbyte) (value & 255));
    }
    public unsafe void SetInt64At(int index, long value) {
        *((long*) (data + index)) = value;
    }
    public unsafe void PutShort(short value) {
        *((short*) cursor) = value;
        cursor += 2;
    }
    public void WriteShort(short value, ByteOrder order) {
        if (order == nativeByteOrder) {
            PutShort(value);
            return;
        }
        if (order == ByteOrder.LittleEndian) {
            PutByte((sbyte) (value & 255));
            PutByte((sbyte) ((value >> 8) & 255));
            return;
        }
        PutByte((sbyte) ((value >> 8) & 255));
        PutByte((sbyte) (value & 255));
    }
    public unsafe void SetInt16At(int index, short value) {
        *((short*) (data + index)) = value;
    }
    /// <summary>
    /// Copies only position up to limit and moves the cursor to limit, so a second call returns an
    /// empty array.
    /// </summary>
    public sbyte[] ToArray() {
        var destination = new sbyte[Remaining];
        GetBytes(destination, 0, destination.Length);
        return destination;
    }
    /// <summary>
    /// The finally runs Dispose even when copying throws; if the buffer is acquired, this only pays
    /// back one reference.
    /// </summary>
    [Releases]
    public sbyte[] ToArrayAndDispose() {
        try {
            return ToArray();
        } finally {
            Dispose();
        }
    }
    /// <summary>
    /// By default clears from the cursor to the limit, and the cursor does not move. If count comes
    /// out zero or negative after the defaults, for example with position beyond limit, nothing is
    /// cleared.
    /// </summary>
    public ByteBuffer ZeroRange(int position = -1, int count = -1) {
        if (position < 0){
            position = Position;
        }
        if (count < 0){
            count = Limit - position;
        }
        if (count <= 0) {
            return this;
        }
        NativeMethods2.MemSet(Address + position, 0, count);
        return this;
    }
    /// <summary>
    /// Unpins and drops the managed array, then nulls every pointer; memory supplied through
    /// Address is not freed here. The base call marks the buffer Disposed, which
    /// DisposableBase.Dispose checks afterwards.
    /// </summary>
    protected override unsafe void ReleaseResources() {
        if (backingArray != null) {
            handle.Free();
            backingArray = null;
        }
        data = null;
        cursor = null;
        limit = null;
        raw = false;
        capacity = 0;
        base.ReleaseResources();
    }
    /// <summary>
    /// Passing false to the base makes the buffer Active at once. The inner catch wraps allocation
    /// or pinning failures in a TinmanException; the outer catch disposes the partly built object
    /// before rethrowing. A capacity of 0 allocates nothing and leaves data null.
    /// </summary>
    private unsafe ByteBuffer([Skip] int capacity, bool raw) : base(false) {
        try {
            this.capacity = capacity;
            this.raw = raw;
            if (!raw) {
                try {
                    if (capacity > 0) {
                        backingArray = new byte[capacity];
                        handle = GCHandle.Alloc(backingArray, GCHandleType.Pinned);
                        data = (sbyte*) Marshal.UnsafeAddrOfPinnedArrayElement<byte>(backingArray, 0).ToPointer();
                        cursor = data;
                        limit = data + capacity;
                    }
                }
                catch (Exception exception) {
                    throw TinmanException.FromNative("ByteBuffer.ByteBuffer", exception);
                }
            }
        } catch (Exception) {
            Dispose();
            throw;
        }
    }
    /// <summary>
    /// Registers the two byte orders by name, with BigEndian as the default.
    /// </summary>
    private static IBinder<ByteOrder> PrepareLazy() {
        var byteOrder = EnumFactory<ByteOrder>.Create("Tinman.ByteOrder", DiagnosticsModule.Instance, null, null, false);
        byteOrder.RegisterDefault("BigEndian", ByteOrder.BigEndian, null);
        byteOrder.Register("LittleEndian", ByteOrder.LittleEndian, null);
        return byteOrder.Prepare(false, false);
    }
    /// <summary>
    /// Writes the short 1 through a native-order pointer into a 2-byte buffer. A little-endian
    /// machine stores 01 00, so byte 0 reads as 1. Because the flag is set first, a failed probe
    /// leaves nativeByteOrder at its default.
    /// </summary>
    private static void NativeEndianDetermine() {
        nativeByteOrderKnown = true;
        ByteBuffer buffer;
        try {
            buffer = new ByteBuffer(2, false);
        }
        catch (TinmanException exception) {
            TinmanException.ReportImpossible("ByteBuffer.DetermineNativeByteOrder", exception);
            return;
        }
        try {
            buffer.PutShort(1);
            nativeByteOrder = (buffer.GetByteAt(0) == 1) ? ByteOrder.LittleEndian : ByteOrder.BigEndian;
        }
        finally {
            buffer.Dispose();
        }
    }
    /// <summary>
    /// Makes the next TryAllocate or AllocateNative probe again; until then nativeByteOrder holds
    /// BigEndian.
    /// </summary>
    internal static void ResetNativeByteOrder() {
        nativeByteOrderKnown = false;
        nativeByteOrder = ByteOrder.BigEndian;
    }
    /// <summary>
    /// Works like Wrap, for an unsigned byte array.
    /// </summary>
    [Configure]
    [Factory]
    public static ByteBuffer WrapBytes(byte[] source, int offset = 0, int length = -1) {
        if (length < 0){
            length = (source.Length - offset);
        }
        var buffer = Allocate(length);
        buffer.PutByteArray(source, offset, length);
        buffer.Flip();
        return buffer;
    }
    /// <summary>
    /// Reads the stream to its end through a MemoryStream, copies the result into a new flipped
    /// buffer, and disposes the stream in every case, including when the copy throws.
    /// </summary>
    [Configure]
    public static ByteBuffer FromStream([Borrowed] Stream stream) {
        try {
            using (var memoryStream = new MemoryStream()){
                stream.CopyTo(memoryStream);
                return WrapBytes(memoryStream.ToArray(), 0, -1);
            }
        } finally {
            stream.Dispose();
        }
    }
    [Configure]
    public static ByteBuffer TryFromStream([Borrowed] Stream stream) {
        if (stream == null){
            return null;
        }
        return FromStream(stream);
    }
    /// <summary>
    /// Returns this so writes can be chained; as in PutBytes, a count of 0 returns before indexing
    /// source.
    /// </summary>
    public unsafe ByteBuffer PutByteArray(byte[] source, int offset, int count) {
        if (count == 0){
            return this;
        }
        fixed (byte* sourcePtr = &source[offset]) {
            NativeMethods2.MemCopy((IntPtr) cursor, (IntPtr) sourcePtr, count);
        }
        cursor += count;
        return this;
    }
    private static readonly SingletonBase<IBinder<ByteOrder>> byteOrderRegistry = new FactorySingleton<IBinder<ByteOrder>>(new FactoryMethod<IBinder<ByteOrder>>(PrepareLazy));
}
/// <summary>
/// A pool of buffers that all have the same size; PoolSize reports the size of each buffer, not the
/// number of buffers held.
/// </summary>
internal sealed class ByteBufferPool : ObjectPool<ByteBuffer>, IAllocator {
    private readonly int bufferSize;
    public int PoolSize {
        get {
            return bufferSize;
        }
    }
    internal ByteBufferPool(string name, int bufferSize, int maximumCount) : base(name, new ByteBufferPoolPolicy(bufferSize), maximumCount, 0, null) {
        this.bufferSize = bufferSize;
    }
}
/// <summary>
/// Creates pool buffers through Allocate, so a failed allocation yields null after a report. Every
/// buffer taken is rewound, so a reused one starts at position 0 with the full capacity as its
/// limit.
/// </summary>
internal sealed class ByteBufferPoolPolicy : ObjectFactory<ByteBuffer> {
    private readonly int bufferSize;
    public override ByteBuffer Create() {
        return ByteBuffer.Allocate(bufferSize);
    }
    public override void OnTaken(ByteBuffer buffer) {
        buffer.Rewind();
    }
    internal ByteBufferPoolPolicy(int bufferSize) {
        this.bufferSize = bufferSize;
    }
}
