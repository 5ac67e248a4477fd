/*
 * Holds a file-system path as text plus offsets into it. The normalizing constructor rewrites
 * every slash and backslash to the platform separator and collapses doubled ones. Analyze then
 * finds the root (text through a colon), whether the path is absolute, and the first, last and
 * whole body spans that the other members read. Operations return this or a new instance rather
 * than editing Text, and most return Unresolved, text "?", when handed it, so a failed step
 * carries through. Normalized resolves dot segments against a working directory. Encode and Decode
 * carry only the text.
 */
using System;
using System.Linq;

[ApiId("443513EC-2520-4211-A93B-635245998681")]
[Singleton]
internal sealed partial class FilePath : SerializableBase, IEquatable<FilePath>, IComparable<FilePath>
{
    public static readonly ReadContext TypeDescriptor = new ComponentFormatOf<FilePath>("Path", "917D8722-BC9A-4A72-B469-C715EF4D2B25");

    /// <summary>
    /// Used when building new text; the normalizing constructor rewrites both slash kinds to this
    /// character.
    /// </summary>
    internal static char SeparatorChar => System.IO.Path.DirectorySeparatorChar;
    /// <summary>
    /// Built without normalization so their text stays exactly as written; IsUnresolved tests for
    /// Unresolved by text equality.
    /// </summary>
    public static readonly FilePath CurrentDirectory = new FilePath(".", false),
                               ParentDirectory = new FilePath("..", false),
                               SeparatorPath = new FilePath(SeparatorChar + "", false),
                               Unresolved = new FilePath("?", false);

    /// <summary>
    /// CreateGrammar supplies this grammar; PathRule looks up its "path" rule on every access.
    /// </summary>
    internal static readonly SingletonBase<Grammar> PathGrammar = new FactorySingleton<Grammar>(new FactoryMethod<Grammar>(CreateGrammar));

    public static GrammarSymbol PathRule => PathGrammar.GetInstance().FindRule("path");
    /// <summary>
    /// A profile folder that is empty or unsupported on the platform becomes an ArchiveIoException;
    /// the result comes back in Normalized form.
    /// </summary>
    public static FilePath UserHome
    {
        get
        {
            FilePath home;
            try { home = TryParse(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile)); }
            catch (System.PlatformNotSupportedException) { home = null; }
            if (home == null)
                throw ArchiveIoException.ForFileError("Path.Home", "Failed to get user home directory.");
            return home.Normalized;
        }
    }
    /// <summary>
    /// Any failure reading the temp path is rethrown as ArchiveIoException with its message; unlike
    /// UserHome, the parsed result is not normalized.
    /// </summary>
    public static FilePath TempDirectory
    {
        get
        {
            string tempPath;
            try { tempPath = System.IO.Path.GetTempPath(); }
            catch (System.Exception error) { throw ArchiveIoException.ForFileError("Path.Temp", error.Message); }
            FilePath temp = TryParse(tempPath);
            if (temp == null)
                throw ArchiveIoException.ForFileError("Path.Temp", "Cannot obtain temporary directory.");
            return temp;
        }
    }

    /// <summary>
    /// A root is text followed by a colon, a separator is one or more slashes or backslashes, and a
    /// path is an optional root, an optional separator run tagged ABS, then names joined by
    /// separators with an optional trailing one. Each PATH match goes to CreateFromSyntax.
    /// </summary>
    [Configure]
    private static Grammar CreateGrammar() => Grammar.CreateRef("\r\nname      := { NAME : ]/\\r\\\\\\n[+ } ;\r\nroot      := { ROOT : ]/\\r\\\\\\n:[+ } ':' ;\r\nseparator := [/\\\\]+ ;\r\npath      := { PATH : root? { ABS : separator }? (name (separator name)* separator?)? } ;\r\n").Bind("path").Bind("PATH", new GrammarAction(CreateFromSyntax)).Bind((GrammarCallback<GrammarSymbol>)null);

    private static object CreateFromSyntax(SourceText source, NameSyntax syntax, ScopedSettings settings) => new FilePath(source.GetText(syntax.Range), true);

    /// <summary>
    /// Cache for IsCanonical: 0 not yet computed, +1 canonical, -1 not. Decode, and Normalized for
    /// Unresolved, set it to 1 directly.
    /// </summary>
    private int canonicalState;
    /// <summary>
    /// Set by Analyze: the body runs from BodyStart, after the root and leading separators, to
    /// BodyEnd, the end of the last segment before any trailing separators.
    /// </summary>
    internal int FirstSegmentEnd, BodyStart, BodyEnd;
    /// <summary>
    /// Equals BodyEnd when the body is empty; callers use this to detect a root-only path.
    /// </summary>
    private int lastSegmentStart;
    private bool isAbsolute;
    /// <summary>
    /// Includes the colon; 0 when there is no root.
    /// </summary>
    private int rootLength;
    internal bool TrailingSeparator;
    [Skip]
    internal string Text;
    /// <summary>
    /// Computed once from Text in the constructor or in Decode, and never refreshed.
    /// </summary>
    private int hashCode;

    /// <summary>
    /// Relative paths are first rebased onto the working directory of the resolving file system. If
    /// that lookup throws, they go onto a bare separator carrying this path's root, so the walk
    /// below starts from an absolute path.
    /// </summary>
    public FilePath Normalized
    {
        get
        {
            if (IsCanonical)
                return this;
            if (IsUnresolved)
            {
                canonicalState = 1;
                return this;
            }

            char b = SeparatorChar;
            FilePath path = this;
            if (!isAbsolute)
            {
                FilePath basePath;
                try { basePath = ResolveSource().WorkingDirectory; }
                catch (ArchiveIoException) { basePath = TryParse(SeparatorChar + "").WithRoot(path.RootPart); }
                path = path.RebaseOnto(basePath);
            }
            var r = new CharArrayBuilder(256);
            if (path.RootPart is object)
            {
                r.Append(path.RootPart);
            }
            // Looks at the second character after the root. A doubled leading separator gets one
            // extra separator here, so the pair survives, since each kept segment adds only one.
            if (path.isAbsolute && IsSeparator(StringUtil.CharAt(path.Text, path.rootLength + 1, '\0')))
                r.Append(b, 1);

            // Walks segments from last to first. GetParent returns null once only the root is
            // left, which ends the loop before that empty segment. "." is dropped, each ".."
            // cancels the next real segment above it, and surplus ".." past the root vanish. For
            // /a/../b: b is pushed, .. sets n to 1, a is cancelled, and the result is /b.
            IDeque<string> st = new Deque<string>(12);
            int n = 0;
            while (true)
            {
                string i = path.LastSegment;
                path = path.GetParent();
                if (path == null)
                    break;
                if (i == ".")
                    continue;
                else if (i == "..")
                    ++n;
                else if (n > 0)
                    --n;
                else
                    st.Push(i);
            }
            // Segments were pushed last-first, so popping yields them in path order, each preceded
            // by one separator.
            while (st.Length > 0)
            {
                r.Append(b, 1);
                r.Append(st.Pop());
            }
            return new FilePath(r.ToString(), false);
        }
    }
    /// <summary>
    /// Empty when the body is empty, since Analyze then leaves FirstSegmentEnd unset.
    /// </summary>
    public string FirstSegment => BodyStart < FirstSegmentEnd ? Text.Substring(BodyStart, FirstSegmentEnd - BodyStart) : "";
    public bool HasRoot => rootLength > 0;
    public bool IsAbsolute => isAbsolute;
    /// <summary>
    /// Canonical means absolute, no trailing separator, no ending of separator plus . or .., and no
    /// separator-dot-separator or separator-dot-dot-separator inside. A plain trailing dot, as in
    /// /a/b., is allowed.
    /// </summary>
    public bool IsCanonical
    {
        get
        {
            if (canonicalState == 0)
            {
                var a = TryParse(SeparatorChar + "."); var x = TryParse(SeparatorChar + ".."); var c= TryParse(SeparatorChar + ".." + SeparatorChar); var d = TryParse(SeparatorChar + "." + SeparatorChar);
                canonicalState = ((isAbsolute &&
                    !TrailingSeparator &&
                    (!Text.EndsWith(".") ||
                        (!Text.EndsWith(a.Text) && !Text.EndsWith(x.Text))) &&
                         !Text.Contains(d.Text) && !Text.Contains(c.Text)) ? +1 : -1);
            }
            return canonicalState > 0;
        }
    }
    public bool IsRelative => !isAbsolute;
    public bool EndsWithSeparator => TrailingSeparator;
    public bool IsUnresolved => Equals(Unresolved);
    /// <summary>
    /// Counts both * and ?, so Unresolved itself reports wildcards.
    /// </summary>
    public bool HasWildcards => Text.Contains("*") || Text.Contains("?");
    public string LastSegment => lastSegmentStart < BodyEnd ? Text.Substring(lastSegmentStart, BodyEnd - lastSegmentStart) : "";
    public int Length => Text.Length;
    /// <summary>
    /// Includes the colon, e.g. C: for C:/x; null, not empty, when there is no root.
    /// </summary>
    public string RootPart => rootLength == 0 ? null : Text.Substring(0, rootLength);
    public int RootLength => rootLength;

    [HotPath, Factory]
    public static FilePath FromSource(ErrorContext context) => context == null ? Unresolved : context.Location;

    [HotPath, Factory]
    public static FilePath Parse(string text)
    {
        FilePath path = TryParse(text);
        if (path == null)
            throw ArchiveIoException.ForFileError("Path.From", TextBuilder.CreateParser("Malformed path name: #").With(text, null));
        return path;
    }

    [HotPath, Factory]
    public static FilePath TryParse(string text) => StringUtil.IsNullOrEmpty(text) ? null : new FilePath(text);

    [Factory]
    public static FilePath FromObject(object value)
    {
        if (value is ErrorContext) return ((ErrorContext)value).Location;
        if (value is FilePath) return (FilePath)value;
        return TryParse(value.ToString()) ?? Unresolved;
    }

    [HotPath]
    public static FilePath Coalesce(FilePath first, FilePath second = null) => first == null && second == null ? Unresolved : second == null ? first : first == null || first.IsUnresolved ? second : first;

    [HotPath]
    public static FilePath Combine(FilePath first, FilePath second) =>
          first == null ? second :
          second == null ? first :
          first.IsUnresolved || second.IsUnresolved ? Unresolved :
          first.Append(second);

    [HotPath]
    public static bool IsSimpleName(string name) => !StringUtil.IsNullOrEmpty(name) && !name.Contains("/") && !name.Contains("\\") && !name.Contains(":");

    [HotPath]
    public static bool MatchesPattern(string pattern, string name, bool ignoreCase = true)
    {
        if (pattern == null || name == null)
            return false;
        int na;
        int nb;
        bool star = false;
        int cf = -1;
        int cn = -1;
        for (na = pattern.Length - 1, nb = name.Length - 1; na >= 0 || cf >= 0 && nb >= 0;)
        {
            switch (na < 0 ? '\0' : pattern[na])
            {
                case '*':
                    star = true;
                    do na--; while (na >= 0 && pattern[na] == '*');
                    break;
                case '?':
                    na--;
                    if (nb < 0 || IsSeparator(name[nb--]))
                        return false;
                    break;
                default:
                    if (nb < 0) return false;
                    if (na >= 0 && StringUtil.Compare(pattern[na], name[nb], ignoreCase) == 0)
                    {
                        if (star)
                        {
                            // Remembers where the first literal after a star matched, so a later
                            // mismatch, or name left over when the pattern runs out, can restart
                            // there with the star taking one more char. Matching a separator gives
                            // up that chance.
                            cf = na;
                            cn = nb;
                            star = false;
                        }
                        if (cf >= 0 && IsSeparator(name[nb]))
                            cf = -1;
                        na--;
                        nb--;
                    }
                    else if (star && !IsSeparator(name[nb]))
                    {
                        // The pending star absorbs this unmatched non-separator character.
                        nb--;
                    }
                    else
                    {
                        // For a*b against aab, the a first matches at index 1, leaving index 0
                        // over. The restart lets the star take index 1, and a then matches index
                        // 0.
                        if (cf >= 0)
                        {
                            na = cf;
                            nb = cn;
                            star = true;
                            cf = -1;
                        }
                        else
                            return false;
                        nb--;
                    }
                    break;
            }
        }
        // A star left at the pattern's start soaks up the rest of the last segment; success needs
        // the whole name consumed.
        if (star)
            while (nb >= 0 && !IsSeparator(name[nb]))
                nb--;
        return nb < 0;
    }

    [HotPath]
    public FilePath ChangeFileName(string name)
    {
        if (IsUnresolved) return Unresolved;
        if (TrailingSeparator || lastSegmentStart == BodyEnd)
            return new FilePath(TextBuilder.Concat(Text, name));
        return new FilePath(TextBuilder.ConcatWithCharBetween(Text, SeparatorChar, name));
    }

    [HotPath]
    public FilePath Append(FilePath other)
    {
        if (IsUnresolved || other.IsUnresolved)
            return Unresolved;
        if (other.BodyStart == other.BodyEnd)
            return this;
        if (other.BodyStart == other.BodyEnd - 1 && other.Text[other.BodyStart] == '.')
            return this;
        // Text is taken from other's body start, so its root and leading separators are dropped,
        // and leading ./ pairs are skipped: /a with ././b gives /a/b.
        int i = other.BodyStart;
        while (other.BodyEnd - i > 1 && other.Text[i] == '.' && IsSeparator(other.Text[i + 1]))
            i += 2;
        string rel = other.Text.Substring(i);
        // A bare root or a trailing separator already supplies the joint, so no separator is
        // inserted.
        if (isAbsolute && BodyStart == BodyEnd)
            return new FilePath(TextBuilder.Concat(Text, rel), false);
        if (TrailingSeparator)
            return new FilePath(TextBuilder.Concat(Text, rel), false);
        return new FilePath(TextBuilder.ConcatWithCharBetween(Text, SeparatorChar, rel), false);
    }

    [HotPath]
    public FilePath AppendText(string text)
    {
        if (IsUnresolved) return Unresolved;
        if (TrailingSeparator)
            return new FilePath(TextBuilder.Concat(Text.Substring(0, BodyEnd), text), false);
        return new FilePath(TextBuilder.Concat(Text, text), false);
    }

    [HotPath]
    public FilePath AppendWithSeparator(char separator, string text)
    {
        if (IsUnresolved) return Unresolved;
        if (TrailingSeparator)
            return new FilePath(TextBuilder.ConcatWithCharBetween(Text.Substring(0, BodyEnd), separator, text), true);
        return new FilePath(TextBuilder.ConcatWithCharBetween(Text, separator, text), true);
    }

    [HotPath]
    public bool EndsWith(string suffix, bool ignoreCase = true)
    {
        if (IsUnresolved)
            return false;
        if (BodyEnd - suffix.Length < lastSegmentStart)
            return false;
        for (int i = 0; i < suffix.Length; ++i)
        {
            if (StringUtil.Compare(suffix[i], Text[BodyEnd - suffix.Length + i], ignoreCase) != 0)
                return false;
        }
        return true;
    }

    [HotPath]
    public FilePath GetParent()
    {
        if (IsUnresolved) return Unresolved;
        if (lastSegmentStart < BodyEnd)
        {
            int end = lastSegmentStart > BodyStart ? TrimSeparatorsBefore(lastSegmentStart) : lastSegmentStart;
            if (end == 0)
                return null;
            return new FilePath(Text.Substring(0, end), false);
        }
        return null;
    }

    [HotPath]
    public FilePath GetRelative(FilePath basePath, FilePath fallback = null, bool ignoreCase = true)
    {
        if (IsUnresolved) return Unresolved;
        if (!StartsWith(basePath, ignoreCase))
            if (basePath is object) return fallback;
            else return this;
        int nxt = basePath.BodyEnd + (basePath.lastSegmentStart < basePath.BodyEnd ? 1 : 0);
        if (nxt >= Text.Length)
            return CurrentDirectory;
        return new FilePath(Text.Substring(nxt), false);
    }

    [HotPath]
    public FilePath GetDirectoryName(char marker = '.')
    {
        if (IsUnresolved) return Unresolved;
        for (int i = BodyEnd - 1; i >= lastSegmentStart; --i)
            if (Text[i] == marker)
                if (i == 0) return Unresolved;
                else return new FilePath(Text.Substring(0, i), false);
        return this;
    }

    public FilePath ChangeExtension(string name)
    {
        if (IsUnresolved) return Unresolved;
        string e = LastSegment;
        if (name == e) return this;
        if (e.Length == Text.Length) return TryParse(name);
        var parent = GetParent();
        if (parent == null)
            return ChangeFileName(name);
        return parent.ChangeFileName(name);
    }

    public FilePath RebaseOnto(FilePath basePath) =>
          IsAbsolute || IsUnresolved || basePath is null || basePath.IsUnresolved ? this :
          basePath.Append(this);

    public override void Encode(int version, BinaryStream2 stream)
    {
        stream.WriteString(Text);
    }

    [HotPath]
    public FilePath AddLeadingSeparator()
    {
        if (IsUnresolved) return Unresolved;
        if (isAbsolute) return this;
        char separator = SeparatorChar;
        if (rootLength > 0)
            return new FilePath(TextBuilder.ConcatWithCharBetween(Text.Substring(0, BodyStart), separator, Text.Substring(BodyStart)), false);
        return new FilePath(TextBuilder.PrependChar(separator, Text), false);
    }

    [HotPath]
    public FilePath RemoveLeadingSeparator()
    {
        if (IsUnresolved) return Unresolved;
        if (!isAbsolute) return this;
        if (rootLength > 0)
            return new FilePath(TextBuilder.Concat(Text.Substring(0, TrimSeparatorsBefore(BodyStart)), Text.Substring(BodyStart)), false);
        if (BodyStart == BodyEnd)
            return Unresolved;
        return new FilePath(Text.Substring(BodyStart), false);
    }

    [HotPath]
    public FilePath RemoveRoot()
    {
        if (IsUnresolved) return Unresolved;
        if (BodyStart == BodyEnd && !isAbsolute)
            return Unresolved;
        if (rootLength > 0)
            return new FilePath(Text.Substring(rootLength));
        return this;
    }

    [HotPath]
    public FilePath WithRoot(string root)
    {
        if (IsUnresolved) return Unresolved;
        bool unc = false;
        if (root is object)
            if (root.StartsWith("//") || root.StartsWith(@"\\"))
            {
                unc = rootLength < Text.Length;
                if (!isAbsolute && unc)
                    return AddLeadingSeparator().WithRoot(root);
            }
            else if (!root.EndsWith(":"))
                return WithRoot(TextBuilder.Concat(root, ":"));
        if (root == null && BodyStart == BodyEnd && !isAbsolute)
            return Unresolved;
        if (root != null && root.Length == rootLength)
        {
            bool same = true;
            for (int i = 0; i < rootLength; ++i)
                if (Text[i] != root[i]) { same = false; break; }
            if (same)
                return this;
        }
        if (rootLength > 0)
            if (!unc || isAbsolute) return new FilePath(TextBuilder.Concat(root, Text.Substring(rootLength)));
            else return new FilePath(TextBuilder.ConcatWithCharBetween(root, SeparatorChar, Text.Substring(rootLength)));
        if (root == null) return this;
        return new FilePath(TextBuilder.Concat(root, Text));
    }

    public override string ToString() => Text;

    [HotPath]
    public FilePath WithTrailingSeparator(bool enabled)
    {
        if (IsUnresolved) return Unresolved;
        if (TrailingSeparator == enabled || BodyStart == BodyEnd) return this;
        if (enabled)
            return new FilePath(TextBuilder.CreateEncoder("#@").WithRaw(Text, null).With(SeparatorChar, 1), false);
        return new FilePath(Text.Substring(0, BodyEnd), false);
    }

    [HotPath]
    public string ToFileUri()
    {
        if (HttpFileSystem.Instance.CanHandle(this))
            return StringUtil.Replace(ToString(), "\\", "/", 0);
        var filtered = AddLeadingSeparator().ToString().Replace('\\', '/');
        filtered = StringUtil.Replace(filtered, " ", "%20", 0);
        return "file://" + filtered;
    }

    [Constructor]
    public FilePath() : base(TypeDescriptor) { }

    /// <summary>
    /// With normalize, each slash and backslash becomes SeparatorChar. ne records two adjacent
    /// separators at index 2 or later, so a pair at the very start does not set it.
    /// </summary>
    internal FilePath(string text, bool normalize = true) : base(TypeDescriptor)
    {
        string r = text;
        if (normalize)
        {
            char o = SeparatorChar;
            int _p = -1;
            bool ne = false;
            for (int p = 0; p < text.Length; ++p)
            {
                char c = r[p];
                if (IsSeparator(c))
                {
                    if (p > 1 && _p + 1 == p)
                        ne = true;
                    _p = p;
                    if (c != o)
                        r = r.Replace(c, o);
                }
            }
            if (ne)
            {
                // Collapsing starts at q, which is 1 with no colon and otherwise the colon's
                // index, plus two when that index is above 1. A doubled separator at the very
                // start is kept, and passes repeat until nothing changes.
                int q = r.IndexOf(":");
                if (q < 0) q = 1;
                else if (q > 1) q += 2;
                string p1 = "" + o + o;
                string p2 = "" + o;
                for (string z; q < r.Length; r = z)
                {
                    z = StringUtil.Replace(r, p1, p2, q);
                    if (z == r) break;
                }
            }
        }
        Text = r;
        Analyze();
        // Root characters are case-normalized after Analyze, and only when one of them differs.
        if (normalize)
        {
            for (int i = 0; i < rootLength; ++i)
                if (StringUtil.NormalizeCase(Text[i]) != Text[i])
                {
                    Text = StringUtil.NormalizeCase(Text.Substring(0, rootLength)) + Text.Substring(rootLength);
                    break;
                }
        }
        hashCode = HashCodeCombiner.CombineString(Text, 0, true);
    }

    private static int IndexOfSeparator(string text, int start)
    {
        for (int i = start; i < text.Length; i++)
            if (IsSeparator(text[i]))
                return i;
        return -1;
    }

    /// <summary>
    /// Both slash kinds count, whatever the platform separator.
    /// </summary>
    internal static bool IsSeparator(char c) => c == '/' || c == '\\';

    /// <summary>
    /// A colon at index 1 or later with no separator before it makes everything through the colon
    /// the root: C:/a has root C:, while a/b:c has none. Separators right after the root make the
    /// path absolute.
    /// </summary>
    private void Analyze()
    {
        rootLength = 0;
        isAbsolute = false;
        TrailingSeparator = false;
        int n;
        if ((n = Text.IndexOf(":")) > 0)
        {
            int vh = IndexOfSeparator(Text, 0);
            int p1 = vh;
            if (vh < 0 || p1 > n)
                rootLength = (n = n + 1);
            else
                n = 0;
        }
        else
            n = 0;
        if (n == Text.Length)
        {
            BodyStart = lastSegmentStart = BodyEnd = n;
            return;
        }
        if (IsSeparator(Text[n]))
        {
            isAbsolute = true;
            while (n < Text.Length && IsSeparator(Text[n]))
                ++n;
            if (n == Text.Length)
            {
                BodyStart = lastSegmentStart = BodyEnd = n;
                return;
            }
        }
        BodyStart = n;
        FirstSegmentEnd = -1;
        // Each pass takes one segment, then the separators after it, and TrailingSeparator ends
        // true only if separators follow the last one. For C:/a/b/ this gives BodyStart 3,
        // FirstSegmentEnd 4, lastSegmentStart 5 and BodyEnd 6.
        do
        {
            int prevn = n;
            do ++n;
            while (n < Text.Length && !IsSeparator(Text[n]));
            if (FirstSegmentEnd < 0)
                FirstSegmentEnd = n;
            if (prevn < n)
            {
                lastSegmentStart = prevn;
                BodyEnd = n;
                TrailingSeparator = false;
            }
            prevn = n;
            while (n < Text.Length && IsSeparator(Text[n]))
                n++;
            if (prevn < n)
                TrailingSeparator = true;
        } while (n < Text.Length);
    }

    private int TrimSeparatorsBefore(int index)
    {
        while (index > 0 && IsSeparator(Text[index - 1]))
            index--;
        return index;
    }

    /// <summary>
    /// Orders by case-normalized text first, then breaks ties with the exact text, in line with
    /// Equals.
    /// </summary>
    public int CompareTo(FilePath other)
    {
        int x;
        if ((x = StringUtil.Compare(StringUtil.NormalizeCase(Text), StringUtil.NormalizeCase(other.Text))) != 0)
            return x;
        return StringUtil.Compare(Text, other.Text);
    }

    /// <summary>
    /// Marks the value canonical without checking, and does not redo the constructor's separator or
    /// root-case normalization.
    /// </summary>
    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        canonicalState = 1;
        Text = stream.ReadString();
        hashCode = HashCodeCombiner.CombineString(Text, 0, true);
        Analyze();
        return this;
    }

    public override bool Equals(object other) => Equals(other as FilePath);
    /// <summary>
    /// Compares text exactly and case-sensitively, so C:/a and C:/A differ.
    /// </summary>
    public bool Equals(FilePath other) =>
           ReferenceEquals(other, this) ? true :
           other is null ? false :
           Text == other.Text;

    [HotPath]
    public IFileSystem ResolveSource()
    {
        var xs = FileSystemBase.FindFileSystem(this);
        if (xs is null) return LocalFileSystem.Instance;
        return xs;
    }

    public override int GetHashCode() => hashCode;

    [HotPath]
    public string GetExtension(char marker = '.')
    {
        if (IsUnresolved) return "";
        for (int i = BodyEnd - 1; i >= lastSegmentStart; --i)
            if (Text[i] == marker)
                return Text.Substring(i + 1, BodyEnd - i - 1);
        return "";
    }

    [HotPath]
    public bool StartsWith(FilePath prefix, bool ignoreCase = true)
    {
        if (IsUnresolved || prefix is null || prefix.IsUnresolved)
            return false;
        if (IsAbsolute != prefix.IsAbsolute)
            return false;
        if (StringUtil.Compare(Text, 0, rootLength, prefix.Text, 0, prefix.rootLength, false) != 0)
            return false;
        if (prefix.BodyEnd > BodyEnd)
            return false;
        if (prefix.BodyEnd - prefix.lastSegmentStart > 0 && prefix.BodyEnd < Text.Length && !IsSeparator(Text[prefix.BodyEnd]))
            return false;
        int n = (prefix.BodyEnd - prefix.BodyStart);
        if (StringUtil.Compare(Text, BodyStart, n, prefix.Text, prefix.BodyStart, n, ignoreCase) != 0)
            return false;
        return true;
    }
}
