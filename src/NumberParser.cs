/// <summary>
/// Parses numbers from text, either as a cursor-based scanner over one string or through static
/// helpers that create a scanner, parse, and check what is left. Reset must run before any reading,
/// which Create does. Apart from Reset and MoveBack, the cursor only moves forward. Failures are
/// raised as ParseException naming the expected rule, such as "integer-10" or "float", at the
/// position where the scan began.
/// </summary>
internal sealed class NumberParser {
    private static readonly SingletonBase<Grammar> _numberGrammar = new FactorySingleton<Grammar>(new FactoryMethod<Grammar>(CreateGrammar));
    public static Grammar NumberGrammar {
        get { return _numberGrammar.GetInstance(); }
    }
    [Configure]
    private static Grammar CreateGrammar() {
        // The rule names here, without the leading '!', are the same strings the scanner passes to
        // Fail as expected names.
        return Grammar.CreateRef("digit      := '0'..'9' ;\ninfinity   := @'Inf' ;\nnotanumber := @'NaN' ;\nsign       := '-' | '+' ;\ndecimal    := digit+ ('.' digit*)? | '.' digit+ ;\nexponent   := @'E' sign? digit+ ;\n!integer-10:= sign? digit+ ;\n!integer-16:= (digit | 'a'..'f' | 'A'..'F')+ ;\n!float     := sign? (decimal exponent? | infinity) | notanumber ;")
            .Build();
    }
    private int _pos;
    private string _text;
    /// <summary>
    /// Normalized copy of _text, made on the first non-exact Match and dropped by Reset.
    /// </summary>
    private string _norm;
    private int _len;

    public bool AtEnd {
        get { return _pos == _len; }
    }

    [Factory]
    public static NumberParser Create(string text) {
        var parser = new NumberParser();
        parser.Reset(text);
        return parser;
    }
    [HotPath]
    public static long ParseInteger(string text, NumberStyle type = NumberStyle.None) {
        var parser = Create(text);
        long value = parser.ParseIntegerValue(type);
        // The whole string must be consumed: "12x" reads 12, then fails at position 2, naming
        // integer-16 instead when the Hex base bit is set.
        if (!parser.AtEnd) {
            throw parser.Fail("Parse.Integer", parser._pos, (type & NumberStyle.BaseMask) == 0 ? "integer-10" : "integer-16");
        }
        return value;
    }
    [HotPath]
    public static double ParseDouble(string text) {
        double val = DoubleFormatter.ParseDouble(text, 0, -1);
        // A NaN from DoubleFormatter counts as a failed parse. Only the normalized words "+inf",
        // "-inf" and "nan" are then accepted; anything else throws with "float" expected at
        // position 0.
        if (MathUtil.IsNaN(val)) {
            var norm = StringUtil.Normalize(text);
            if (norm == "+inf") return MathUtil.PositiveInfinity;
            if (norm == "-inf") return MathUtil.NegativeInfinity;
            if (norm == "nan") return MathUtil.NaN;
            throw ParseDiagnostic.Expected(0, "float").Fail("Parse.Number", TokenReader.Create(text));
        }
        return val;
    }
    [HotPath]
    public static double ParseDoubleOrDefault(string text, double defaultValue = 0d) {
        // Null or empty input, and input that still fails ParseDouble after cleanup, both give
        // defaultValue.
        if (StringUtil.IsNullOrEmpty(text)) return defaultValue;
        var sb = new CharArrayBuilder(32);
        // The later of '.' and ',' is taken as the decimal mark. "1.234,5" gives lastDot<lastComma, so dots are
        // dropped and the comma becomes '.', giving 1234.5. "1,234.5" drops commas and gives
        // 1234.5.
        var lastDot = text.LastIndexOf("."); var lastComma = text.LastIndexOf(",");
        var dec = (lastDot < lastComma); var com = (lastDot > lastComma);
        foreach (var c in text) {
            // Whitespace anywhere is dropped, so "1 234,5" becomes "1234.5".
            if (CharCategories.IsWhitespace(c)) continue;
            if (dec && c == '.') continue;
            if (c == ',') { if (!com) { sb.Append('.', 1); } continue; }
            sb.Append(c, 1);
        }
        try {
            return ParseDouble(sb.ToString());
        } catch (ParseException) {
            return defaultValue;
        }
    }

    /// <summary>
    /// There is no bounds check; SkipWhitespace uses this to step back over the one non-whitespace
    /// char it read.
    /// </summary>
    public void MoveBack() {
        _pos--;
    }
    /// <summary>
    /// This also clears the cached normalized text. text must not be null, because its Length is
    /// read.
    /// </summary>
    public NumberParser Reset(string text) {
        _text = text;
        _norm = null;
        _pos = 0;
        _len = text.Length;
        return this;
    }
    public void Advance(int delta = 1) {
        _pos += delta;
        if (_pos > _len) _pos = _len;
    }
    public long ParseIntegerValue(NumberStyle type = NumberStyle.None) {
        // Only the base bits of type are used. Any value other than None or Hex is reported and,
        // if that report returns, gives 0.
        type &= NumberStyle.BaseMask;
        switch (type) {
            case NumberStyle.None: return ParseInteger10();
            case NumberStyle.Hex: return ParseInteger16();
            default:
                TinmanException.ReportUnknownItem("Parse.Integer", "FormatFlags", (int)type);
                return 0L;
        }
    }
    public int Peek(int n = 0) {
        return (_pos + n < _len) ? _text[_pos + n] : -1;
    }
    public int Read() {
        return _pos != _len ? _text[_pos++] : -1;
    }
    public double ParseNumber() {
        // p keeps the start for ParseRange and for error positions; on failure _pos is not
        // restored.
        var p = _pos;
        if (Match("+inf", false)) return MathUtil.PositiveInfinity;
        if (Match("-inf", false)) return MathUtil.NegativeInfinity;
        if (Match("nan", false)) return MathUtil.NaN;
        var ch = Peek();
        if (ch == '+' || ch == '-') {
            Advance();
        }
        var ok = false;
        // Traces: "12" ends here with ok set and no '.' or 'e', so 12 is parsed. "-.5e3" skips the
        // sign, finds no digits, goes on because ch is '.', then reads 5 and the exponent 3.
        while ((ch = Peek()) >= '0' && ch <= '9') {
            Advance();
            ok = true;
        }
        if (ch == 'E') ch = 'e';
        if (ch != '.' && ch != 'e') {
            if (!ok) throw Fail("Parse.Number", p, "float");
            return ParseRange(p, _pos);
        }
        // An exponent needs digits before it, so "e5" fails here, while ".5" goes on to the
        // fraction.
        if (!ok && ch != '.') throw Fail("Parse.Number", p, "float");
        if (ch == '.') {
            Advance();
            while ((ch = Peek()) >= '0' && ch <= '9') {
                Advance();
                ok = true;
            }
            if (ch == 'E') ch = 'e';
            // At least one digit must appear before or after the point: "5." is accepted and "."
            // fails.
            if (!ok) throw Fail("Parse.Number", p, "float");
            if (ch != 'e') return ParseRange(p, _pos);
        }
        // Skips the 'e' or 'E'; the exponent needs at least one digit after an optional sign.
        Advance();
        ch = Peek();
        if (ch == '+' || ch == '-') {
            Advance();
        }
        ok = false;
        while ((ch = Peek()) >= '0' && ch <= '9') {
            Advance();
            ok = true;
        }
        if (!ok) throw Fail("Parse.Number", p, "float");
        return ParseRange(p, _pos);
    }
    public void SkipWhitespace() {
        while (true) {
            var c = Read();
            if (c == -1) return;
            if (c == '\t' || c == '\n' || c == '\r' || c == ' ') continue;
            break;
        }
        // Steps back over the char that ended the loop; at the end of the text the method returns
        // before this.
        MoveBack();
    }
    public bool Match(string text, bool exact = true) {
        // Fails without moving when the pattern would run past the end; l then becomes the last
        // index of the pattern.
        int l; var r = _pos + (l = text.Length) <= _len;
        if (!r) return false;
        l--;
        if (exact) {
            if (_text[_pos] != text[0]) return false;
            if (_text[_pos + l] != text[l]) return false;
            for (int i = 1; i < l; i++) {
                if (_text[_pos + i] != text[i]) return false;
            }
        } else {
            var s = StringUtil.Normalize(text);
            // Positions of _text are used as indexes into _norm and into the normalized pattern.
            if (_norm == null) _norm = StringUtil.Normalize(_text);
            if (_norm[_pos] != s[0]) return false;
            if (_norm[_pos + l] != s[l]) return false;
            for (int i = 1; i < l; i++) {
                if (_norm[_pos + i] != s[i]) return false;
            }
        }
        _pos += l + 1;
        return true;
    }
    public override string ToString() {
        return _text.Substring(_pos, _len - _pos);
    }

    private ParseException Fail(string prefix, int position, string expected) {
        return ParseDiagnostic.Expected(position, expected).Fail(prefix, TokenReader.Create(_text));
    }
    private long ParseInteger10() {
        var p = _pos; long r = 0; long s = 1;
        // For example, with "-42", s becomes -1 and r becomes 4, then 42, and -42 is returned at
        // the first non-digit.
        switch (Peek()) { case '+': Advance(); break; case '-': s = -1; Advance(); break; }
        var ok = false;
        while (true) {
            var c = Peek();
            if (c < '0' || c > '9') {
                if (!ok) { throw Fail("Parse.Integer10", p, "integer-10"); }
                return r * s;
            }
            Advance(); ok = true;
            r = r * 10 + (c - '0');
        }
    }
    private long ParseInteger16() {
        var p = _pos; long r = 0; var ok = false;
        while (true) {
            var d = Peek();
            int v;
            if (d >= '0' && d <= '9') {
                // Hex takes no sign; for example, "1F" gives 1, then 1*16+15 = 31.
                v = d - '0';
            } else if (d >= 'A' && d <= 'F') {
                v = 10 + d - 'A';
            } else if (d >= 'a' && d <= 'f') {
                v = 10 + d - 'a';
            } else {
                if (!ok) { throw Fail("Parse.Integer16", p, "integer-16"); }
                return r;
            }
            Advance(); ok = true;
            r = r * 16 + v;
        }
    }
    private double ParseRange(int start, int end) {
        // Only the start..end slice is parsed, so the caller's scan alone sets the bounds.
        var v = DoubleFormatter.ParseDouble(_text, start, end);
        if (MathUtil.IsNaN(v)) throw Fail("Parse.NumberInternal", start, "float");
        return v;
    }

    public NumberParser() {
    }
}
