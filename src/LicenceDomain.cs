/// <summary>
/// Holds the unlock state of one licensed product and decodes protected resources once it is
/// unlocked. A domain starts unlocked when the store's check, called with null, returns a positive
/// value. Otherwise it keeps a pending key list, and HasValidKey tries those keys and then an
/// environment variable, clearing the list on the first key the store accepts. The Unlock methods
/// fetch an encoded string per id from the licenceStore field. The Decode methods then require an
/// unlock, Base85-decode the string, let the store fill a buffer of the size it announces, and pass
/// the result through BufferedStreamFactory.naa.
/// </summary>
internal sealed class LicenceDomain
{
public LicenceDomain(string productName, string intro, LicenceStore store)
{
// pendingKeys is created only when the store's check with null returns 0 or less. Otherwise it
// stays null, which already counts as unlocked.
this.productName = productName; this.normalizedName = StringUtil.kod(intro, null, true); this.licenceStore = store;
if (store.__nb104fe81cc6fdb0f1606ef27(null) <= 0)
this.pendingKeys = new KeyBuffer<string>(StringUtil.knz, StringUtil.koa, 12);
this.useEnvironment = true;
}

public static LicenceDomain Instance { get { return instance.GetInstance(); } }
/// <see langword="true"/> if the domain is unlocked.
[Synchronized]
public bool IsUnlocked
{
// A null pendingKeys is the sole unlock marker, and TryKey is what clears it.
get { ThreadLock.lat(); try { return pendingKeys == null; } finally { ThreadLock.lau(); } }
}
/// <see langword="true"/> if the domain was using an environment value.
public bool IsUnlockedFromEnvironment
{ get { return HasValidKey() && unlockedFromEnvironment; } }
public string ProductName { get { return productName; } }

        private static readonly SingletonBase<LicenceDomain> instance =
            new FactorySingleton<LicenceDomain>(new FactoryMethod<LicenceDomain>(CreateInstance));

/// <summary>
/// Sanitizes a licence key.
/// </summary>
/// <returns>The sanitized key or <see langword="null"/> if invalid.</returns>
/// <see cref="Base85DecodeStream.Base85Digit(char)"/>
public static string NormalizeKey(string key)
{
if (key == null)
return key;
bool unmodified = true;
foreach (char c in key)
if (Base85DecodeStream.Base85Digit(c) < 0)
{ unmodified = false; break; }
// A key of exactly 100 characters that are all Base85 digits is returned unchanged.
if (unmodified && key.Length == 100)
return key;
CharArrayBuilder output = new CharArrayBuilder(32);
foreach (char c in key)
{
char character = c;
// '&' and '"' are substituted before the digit test, and every remaining non-digit is dropped. So
// a 100-digit key broken by spaces or line breaks passes, while 99 digits give null.
if (character == '&') character = '#';
if (character == '"') character = '(';
if (Base85DecodeStream.Base85Digit(character) < 0)
continue;
output.Append(character, 1);
}
string result = output.ToString();
return result.Length == 100 ? result : null;
}

/// <summary>
/// Tries to unlock the domain with user licence keys.
/// </summary>
/// <returns>Unlocked status of the domain.</returns>
[Synchronized]
public bool HasValidKey()
{
ThreadLock.lat(); try {
// Checking IsUnlocked first also keeps the loop below from enumerating a null pendingKeys.
if (IsUnlocked)
return true;
// Returns on the first accepted key. By then TryKey has set pendingKeys to null, so the
// enumeration does not continue.
foreach (string key in ((ISequence<string>)pendingKeys).__n42825cb2f8ce69d3fd913986())
if (TryKey(key))
{
if (Logger.mpb(Log))
Logger.mpb(Log, "Using licence key from application.");
unlockedFromApplication = true;
return true;
}
if (useEnvironment)
{
// The variable name is StringUtil.kof(ProductName) followed by "_LICENCEKEY". Its value passes
// through NormalizeKey, so unusable values become null and are skipped.
string key = NormalizeKey(PlatformInfo.GetEnvironmentValue(TextBuilder.Concat(
                        StringUtil.kof(ProductName), "_LICENCEKEY")));
if (key != null && TryKey(key))
{
if (Logger.mpb(Log))
Logger.mpb(Log, "Using licence key from environment.");
unlockedFromEnvironment = true;
return true;
}
}
return false;
} finally { ThreadLock.lau(); } }

/// <summary>
/// Unlocks the domain.
/// </summary>
/// <exception cref="LicenceException"><see cref="HasValidKey()"/> == <see langword="false"/></exception>
[Synchronized]
public void RequireUnlocked() { if (HasValidKey()) return; throw CreateException("LicenceDomain.Unlock"); }

/// <summary>
/// Unlocks the domain and loads a <see cref="int"/>[] resource.
/// </summary>
/// <returns>Data or <see langword="null"/> if invalid.</returns>
/// <exception cref="LicenceException"><see cref="HasValidKey()"/> == <see langword="false"/></exception>
[Synchronized]
public int[] UnlockInt32s(int id)
{
ThreadLock.lat(); try {
// A missing entry for the id throws the licence exception, while an ArchiveIoException from
// decoding yields null instead.
string key = licenceStore.__n3842b5e9ccf3a37a47b03d94(id);
if (key == null) throw CreateException("LicenceDomain.UnlockInt32s");
try
{
return DecodeInt32s(key);
}
catch (ArchiveIoException exception)
{
TinmanException.ReportImpossible("LicenceDomain.UnlockInt32s", exception);
return null;
}
} finally { ThreadLock.lau(); } }

/// <summary>
/// Unlocks the domain and loads a <see cref="sbyte"/>[] resource.
/// </summary>
/// <returns>Data or <see langword="null"/> if invalid.</returns>
/// <exception cref="LicenceException"><see cref="HasValidKey()"/> == <see langword="false"/></exception>
[Synchronized]
public sbyte[] UnlockInt8s(int id)
{
ThreadLock.lat(); try {
string key = licenceStore.__n3842b5e9ccf3a37a47b03d94(id);
if (key == null) throw CreateException("LicenceDomain.UnlockInt8s");
try
{
return DecodeInt8s(key);
}
catch (ArchiveIoException exception)
{
TinmanException.ReportImpossible("LicenceDomain.UnlockInt8s", exception);
return null;
}
} finally { ThreadLock.lau(); } }

/// <summary>
/// Unlocks the domain and loads a <see cref="string"/> resource.
/// </summary>
/// <returns>Data or <see langword="null"/> if invalid.</returns>
/// <exception cref="LicenceException"><see cref="HasValidKey()"/> == <see langword="false"/></exception>
[Synchronized]
public string UnlockString(int id)
{
ThreadLock.lat(); try {
string key = licenceStore.__n3842b5e9ccf3a37a47b03d94(id);
if (key == null) throw CreateException("LicenceDomain.UnlockString");
try
{
return DecodeString(key);
}
catch (ArchiveIoException exception)
{
TinmanException.ReportImpossible("LicenceDomain.UnlockString", exception);
return null;
}
} finally { ThreadLock.lau(); } }

        private static LicenceDomain CreateInstance()
        {
            LicenceStore store = Clock.kkq();
            store.__n13717ef2873c471090065994(new wb(DiagnosticsModule.MixSeed));
            return new LicenceDomain("solvedex_3d", "-------------------------------------------------------\r\nSolvedex 3D - http://www.product.example - info@product.example\r\n-------------------------------------------------------", store);
        }

private bool TryKey(string key)
{
try {
  sbyte[] data = Base85Codec.nab(MemoryTextStream.FromString(key)).ToBuffer().ToArrayAndDispose();
  // A positive store result for the decoded bytes unlocks the domain by clearing pendingKeys; a
  // Base85 error counts as a rejected key.
  if (licenceStore.__nb104fe81cc6fdb0f1606ef27(data) > 0) { pendingKeys = null; return true; } }
catch (ArchiveIoException) {}
// The log shows at most the first 12 characters of the rejected key.
if (Logger.mpd(Log))
  Logger.mpd(Log, TextBuilder.CreateParser("Invalid license key: '# ...'").njh(
          key.Substring(0, MathUtil.Min(key.Length, 12)), null));
return false;
}
private LicenceException CreateException(string source)
{
return new LicenceException(source, TextBuilder.CreateParser("No licence key to unlock domain '#'.")
.njh(ProductName, null));
}

internal int[] DecodeInt32s(string key)
{
ThreadLock.lat(); try {
RequireUnlocked();
sbyte[] input = Base85Codec.nab(MemoryTextStream.FromString(key)).ToBuffer().ToArrayAndDispose();
// Uses two store calls. With a null buffer, the store returns the negated output size, so -64
// means 64 bytes. The second call must fill exactly that many bytes, or the licence exception is
// thrown.
int size = -licenceStore.__n004722074c6950c53a096461(input, null);
if (size <= 0) throw CreateException("LicenceDomain.UnlockInt32s");
            sbyte[] buffer1 = new sbyte[size];
            if (licenceStore.__n004722074c6950c53a096461(input, buffer1) != size)
                throw CreateException("LicenceDomain.UnlockInt32s");
            sbyte[] buffer2 = BufferedStreamFactory.naa(MemoryDataStream.FromBytes(buffer1), true, null, null, 0).ToBuffer().ToArrayAndDispose();
            // Bytes are packed little-endian in groups of four, so 01 02 03 04 gives 0x04030201.
            // The array length rounds up, but the loop fills only complete groups; with 10 bytes,
            // the third int stays 0.
            int[] output = new int[(buffer2.Length + 3) >> 2];
            for (int i = 3; i < buffer2.Length; i += 4)
                output[i >> 2] = ((buffer2[i] & 0xFF) << 24) | ((buffer2[i - 1] & 0xFF) << 16) |
                        ((buffer2[i - 2] & 0xFF) << 8) | (buffer2[i - 3] & 0xFF);
            return output;
} finally { ThreadLock.lau(); } }

internal sbyte[] DecodeInt8s(string key)
{
ThreadLock.lat(); try {
RequireUnlocked();
sbyte[] input = Base85Codec.nab(MemoryTextStream.FromString(key)).ToBuffer().ToArrayAndDispose();
int size = -licenceStore.__n004722074c6950c53a096461(input, null);
if (size <= 0) throw CreateException("LicenceDomain.UnlockInt8s");
sbyte[] buffer1 = new sbyte[size];
if (licenceStore.__n004722074c6950c53a096461(input, buffer1) != size)
    throw CreateException("LicenceDomain.UnlockInt8s");
return BufferedStreamFactory.naa(MemoryDataStream.FromBytes(buffer1), true, null, null, 0).ToBuffer().ToArrayAndDispose();
} finally { ThreadLock.lau(); } }

internal string DecodeString(string key)
{
// Same steps as DecodeInt8s, with the result read as UTF-8 text.
RequireUnlocked();
sbyte[] input = Base85Codec.nab(MemoryTextStream.FromString(key)).ToBuffer().ToArrayAndDispose();
int size = -licenceStore.__n004722074c6950c53a096461(input, null);
if (size <= 0) throw CreateException("LicenceDomain.UnlockString");
sbyte[] buffer1 = new sbyte[size];
if (licenceStore.__n004722074c6950c53a096461(input, buffer1) != size)
    throw CreateException("LicenceDomain.UnlockString");
return BufferedStreamFactory.naa(MemoryDataStream.FromBytes(buffer1), true, null, null, 0)
        .CreateTextReader(TextEncoding.Utf8).ReadToEnd();
}

internal readonly string normalizedName; internal readonly LicenceStore licenceStore;
private bool useEnvironment;
private bool unlockedFromApplication;
private bool unlockedFromEnvironment;
/// <summary>
/// Non-null while locked; TryKey sets it to null on unlock, and nothing here refills it.
/// </summary>
private IMutableList<string> pendingKeys;
private readonly string productName;

        public static readonly LogChannel Log =
                LogFactory.apub("Solvedex.Core.Licensing.LicenceDomain");
}
