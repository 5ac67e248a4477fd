/*
 * Defines the numeric enums the program shares, built on two patterns. The [Flags] enums give
 * options their own powers of two and add named unions whose value is the sum of their bits, so a
 * test such as (value & mask) != 0 checks a whole group at once. The plain enums number ordered
 * levels or choices from zero and then continue with operator or mode names. Many members are
 * aliases that share a value with another member, so code that switches on these enums sees an
 * alias as its partner.
 */
#region Enums
/// <summary>
/// The low 16 bits split into AllBits = 15 (Read 1 + Write 2 + Execute 4 + Admin 8) and HighBits =
/// 65520, the twelve flags 16 to 32768, and AllLowBits = 65535 is both. The statement names from
/// BlockStatement (bit 16) to WhileBody (bit 27) lie above that range, so one value can carry a
/// statement bit and access bits, e.g. IfTrue | Read = 33554433.
/// </summary>
[System.Flags]
internal enum AccessMask : int
{
    None = 0,
    AllBits = 15,
    Read = 1,
    Write = 2,
    ReadWrite = 3,
    Execute = 4,
    Admin = 8,
    HighBits = 65520,
    Flag16 = 16,
    Flag32 = 32,
    Flag64 = 64,
    Flag128 = 128,
    Flag256 = 256,
    /// <summary>
    /// Group1536 is Flag512 | Flag1024, and Group28672 is Flag4096 | Flag8192 | Flag16384.
    /// </summary>
    Group1536 = 1536,
    Flag512 = 512,
    Flag1024 = 1024,
    Flag2048 = 2048,
    Group28672 = 28672,
    Flag4096 = 4096,
    Flag8192 = 8192,
    Flag16384 = 16384,
    Flag32768 = 32768,
    AllLowBits = 65535,
    BlockStatement = 65536,
    CaseStatement = 131072,
    CatchBody = 262144,
    DebugStatement = 524288,
    DoWhileBody = 1048576,
    FinallyBody = 2097152,
    ForBody = 4194304,
    ForEachBody = 8388608,
    IfFalse = 16777216,
    IfTrue = 33554432,
    TryBody = 67108864,
    WhileBody = 134217728,
}

/// <summary>
/// Groups are sums of bits: Bits16And17 = 65536 + 131072, Bits12To15 = 0xF000, Bits16To19 =
/// 0xF0000, and LowTwentyBits = 0xFFFFF covers bits 0 to 19, below CSharp (bit 20) through Hlsl
/// (bit 23). Bits12To15Alt has the same value as Bits12To15.
/// </summary>
[System.Flags]
internal enum StyleFlags : int
{
    None = 0,
    Bit16 = 65536,
    Bit17 = 131072,
    Bits16And17 = 196608,
    Nibble12 = 4096,
    Bit13 = 8192,
    Bits12And13 = 12288,
    Bit14 = 16384,
    Bits12To15 = 61440,
    Bit0 = 1,
    Bits16To19 = 983040,
    Bits12To15Alt = 61440,
    LowNibbles = 4095,
    LowTwentyBits = 1048575,
    CSharp = 1048576,
    Cpp = 2097152,
    Glsl = 4194304,
    Hlsl = 8388608,
    /// <summary>
    /// LanguageMask is the single bit 24 and shares no bit with CSharp, Cpp, Glsl or Hlsl, so value
    /// &amp; LanguageMask does not pick out those four.
    /// </summary>
    LanguageMask = 16777216,
}

[System.Flags]
internal enum OptionFlags : int
{
    None = 0,
    Option1 = 1,
    Option2 = 2,
    Options1And2 = 3,
    Failed = 4,
    NotApplicable = 8,
}

/// <summary>
/// Not a flags enum: Level0 to Level30 are 0 to 30 and operator names start at 31. A C# switch
/// cannot list two aliases, such as GreaterEqual and GreaterOrEqual (both 48), as separate cases,
/// because their labels collide.
/// </summary>
internal enum Level : int
{
    Level0 = 0,
    Level1 = 1,
    Level2 = 2,
    Level3 = 3,
    Level4 = 4,
    Level5 = 5,
    Level6 = 6,
    Level7 = 7,
    Level8 = 8,
    Level9 = 9,
    Level10 = 10,
    Level11 = 11,
    Level12 = 12,
    Level13 = 13,
    Level14 = 14,
    Level15 = 15,
    Level16 = 16,
    Level17 = 17,
    Level18 = 18,
    Level19 = 19,
    Level20 = 20,
    Level21 = 21,
    Level22 = 22,
    Level23 = 23,
    Level24 = 24,
    Level25 = 25,
    Level26 = 26,
    Level27 = 27,
    Level28 = 28,
    Level29 = 29,
    Level30 = 30,
    Add = 31,
    AddAssign = 32,
    AndAssign = 33,
    As = 34,
    Assign = 35,
    BitwiseAnd = 36,
    BitwiseOr = 37,
    BitwiseXor = 38,
    ConditionalAnd = 39,
    ConditionalOr = 40,
    Divide = 41,
    DivideAssign = 42,
    Equal = 43,
    ExclusiveOr = BitwiseXor,
    /// <summary>
    /// Refers forward to XorAssign (78); C# allows a member to take a later member's value, so
    /// XOrAssign is 78 too.
    /// </summary>
    ExclusiveOrAssign = XorAssign,
    Greater = 46,
    GreaterEqual = GreaterOrEqual,
    GreaterOrEqual = 48,
    GreaterThan = Greater,
    GreaterThanOrEqual = GreaterOrEqual,
    Is = 51,
    LeftShift = ShiftLeft,
    LeftShiftAssign = ShiftLeftAssign,
    Less = 54,
    LessEqual = LessOrEqual,
    LessGreater = 56,
    LessOrEqual = 57,
    LessThan = Less,
    LessThanOrEqual = LessOrEqual,
    LogicalAnd = 60,
    LogicalOr = 61,
    LogicalXOr = BitwiseXor,
    Modulo = 63,
    ModuloAssign = 64,
    Multiply = 65,
    MultiplyAssign = 66,
    NotEqual = 67,
    OrAssign = 68,
    RightShift = ShiftRight,
    RightShiftAssign = ShiftRightAssign,
    ShiftLeft = 71,
    ShiftLeftAssign = 72,
    ShiftRight = 73,
    ShiftRightAssign = 74,
    Subtract = 75,
    SubtractAssign = 76,
    XOrAssign = XorAssign,
    XorAssign = 78,
}

/// <summary>
/// Backed by long because its bits reach 2^58. Bits 0 to 29 are rule bits: EveryRule = 2^30 − 1
/// covers them all, MostRules = 131064 covers bits 3 to 16, and AllRules = 2^29 − 2^19 covers only
/// bits 19 to 28. From Argument (2^30) up, a member is one bit naming an expression position.
/// </summary>
[System.Flags]
internal enum RuleFlags : long
{
    None = 0,
    Rule1 = 1,
    Rule2 = 2,
    Rule4 = 4,
    MostRules = 131064,
    /// <summary>
    /// Rule24 = 8 + 16; Rule896, Rule3072, Rule12288, Rule49152 and Rule6291456 are likewise sums
    /// of the single bits listed after them.
    /// </summary>
    Rule24 = 24,
    Rule8 = 8,
    Rule16 = 16,
    Rule32 = 32,
    Rule64 = 64,
    Rule896 = 896,
    Rule128 = 128,
    Rule256 = 256,
    Rule512 = 512,
    Rule3072 = 3072,
    Rule1024 = 1024,
    Rule2048 = 2048,
    Rule12288 = 12288,
    Rule4096 = 4096,
    Rule8192 = 8192,
    Rule49152 = 49152,
    Rule16384 = 16384,
    Rule32768 = 32768,
    Rule65536 = 65536,
    Rule131072 = 131072,
    Rule262144 = 262144,
    AllRules = 536346624,
    Rule524288 = 524288,
    Rule1048576 = 1048576,
    Rule6291456 = 6291456,
    Rule2097152 = 2097152,
    Rule4194304 = 4194304,
    Rule8388608 = 8388608,
    Rule16777216 = 16777216,
    Rule33554432 = 33554432,
    Rule67108864 = 67108864,
    Rule134217728 = 134217728,
    Rule268435456 = 268435456,
    Rule536870912 = 536870912,
    EveryRule = 1073741823,
    Argument = 1073741824,
    ArrayArgument = 2147483648,
    ArrayLength = 4294967296,
    BinaryLeft = 8589934592,
    BinaryRight = 17179869184,
    CaseValue = 34359738368,
    CastOperand = 68719476736,
    Conditional = 137438953472,
    ConditionalCondition = 274877906944,
    ConditionalFalse = 549755813888,
    ConditionalTrue = 1099511627776,
    ConstantValue = 2199023255552,
    DoWhileCondition = 4398046511104,
    ExpressionStatement = 8796093022208,
    ForCondition = 17592186044416,
    ForEachExpression = 35184372088832,
    ForIncrement = 70368744177664,
    /// <summary>
    /// Generic is InvocationTarget: a name takes type arguments where it is called, as in Make&lt;T&gt;().
    /// </summary>
    Generic = InvocationTarget,
    IfCondition = 281474976710656,
    IndexIndex = 562949953421312,
    IndexTarget = 1125899906842624,
    InvocationTarget = 2251799813685248,
    MemberName = 4503599627370496,
    MemberTarget = 9007199254740992,
    ReturnValue = 18014398509481984,
    SwitchExpression = 36028797018963968,
    ThrowValue = 72057594037927936,
    UnaryOperand = 144115188075855872,
    WhileCondition = 288230376151711744,
}

/// <summary>
/// Lowest to Highest order 0 to 7; from 8 the numbering continues as unary operator names with
/// aliases, e.g. Complement and Invert equal BitwiseNot (8).
/// </summary>
internal enum Priority : int
{
    Lowest = 0,
    Low = 1,
    BelowNormal = 2,
    Normal = 3,
    AboveNormal = 4,
    High = 5,
    Higher = 6,
    Highest = 7,
    BitwiseNot = 8,
    Complement = BitwiseNot,
    DecrementPost = PostDecrement,
    DecrementPre = PreDecrement,
    IncrementPost = PostIncrement,
    IncrementPre = PreIncrement,
    Invert = BitwiseNot,
    LogicalNot = 15,
    Minus = Negate,
    Negate = 17,
    Negation = LogicalNot,
    Not = LogicalNot,
    Plus = 20,
    PostDecrement = 21,
    PostIncrement = 22,
    PreDecrement = 23,
    PreIncrement = 24,
    UnaryPlus = Plus,
}

/// <summary>
/// AlignVerticalBits = 28 is AlignTop | AlignBottom | AlignCenter, so it includes the center bit.
/// AlignExtended = 992 covers Stretch to Padded but not Spaced; AllLayoutBits = 2047 adds Spaced,
/// giving bits 0 to 10.
/// </summary>
[System.Flags]
internal enum LayoutFlags : int
{
    None = 0,
    AllAlignBits = 31,
    AlignLeft = 1,
    AlignRight = 2,
    AlignVerticalBits = 28,
    AlignTop = 4,
    AlignBottom = 8,
    AlignCenter = 16,
    AlignExtended = 992,
    Stretch = 32,
    Wrap = 64,
    Clip = 128,
    Overflow = 256,
    Padded = 512,
    Spaced = 1024,
    AllLayoutBits = 2047,
}

/// <summary>
/// AllRenderBits = 4095 covers Visible to Locked (bits 0 to 11); masking with it strips the
/// modifier bits from Abstract (4096) up.
/// </summary>
[System.Flags]
internal enum RenderFlags : int
{
    None = 0,
    Visible = 1,
    Enabled = 2,
    Focused = 4,
    Selected = 8,
    Hovered = 16,
    Pressed = 32,
    Dragging = 64,
    Resizable = 128,
    Movable = 256,
    Scrollable = 512,
    Dirty = 1024,
    Locked = 2048,
    AllRenderBits = 4095,
    Abstract = 4096,
    Const = 8192,
    Internal = 16384,
    New = 32768,
    Override = 65536,
    Partial = 131072,
    Private = 262144,
    Protected = 524288,
    Public = 1048576,
    ReadOnly = 2097152,
    Readonly = ReadOnly,
    Sealed = 8388608,
    Static = 16777216,
    Virtual = 33554432,
    Volatile = 67108864,
}

/// <summary>
/// Mode6 = Mode2 | Mode4, and Mode7 sets all three bits.
/// </summary>
[System.Flags]
internal enum ModeFlags : int
{
    None = 0,
    Mode1 = 1,
    Primary = 1,
    Mode6 = 6,
    Mode2 = 2,
    Mode4 = 4,
    Mode7 = 7,
}

internal enum EmptyKind : int
{
    Empty = 0,
    Subtract = 1,
}

/// <summary>
/// The operator names of the config expressions' parser and of their evaluation share values:
/// Equals is Equal, LessThan is Less, Remainder is Modulo, LogicalAnd is ConditionalAnd, and so on.
/// </summary>
internal enum Stage : int
{
    Stage0 = 0,
    Stage1 = 1,
    Stage2 = 2,
    Stage3 = 3,
    Stage4 = 4,
    Stage5 = 5,
    Stage6 = 6,
    Stage7 = 7,
    Stage8 = 8,
    Stage9 = 9,
    Stage10 = 10,
    Stage11 = 11,
    Stage12 = 12,
    Stage13 = 13,
    Stage14 = 14,
    Stage15 = 15,
    Stage16 = 16,
    Stage17 = 17,
    Stage18 = 18,
    Stage19 = 19,
    Add = 20,
    /// <summary>
    /// And is LogicAnd (36), a different value from LogicalAnd; Or (37) likewise differs from
    /// LogicalOr.
    /// </summary>
    And = LogicAnd,
    ConditionalAnd = 22,
    ConditionalOr = 23,
    Divide = 24,
    Equal = 25,
    Equals = Equal,
    Greater = 26,
    GreaterOrEqual = 27,
    GreaterThan = Greater,
    GreaterThanOrEqual = GreaterOrEqual,
    Inequal = 30,
    LeftShift = ShiftLeft,
    Less = 32,
    LessOrEqual = 33,
    LessThan = Less,
    LessThanOrEqual = LessOrEqual,
    LogicAnd = 36,
    LogicOr = 37,
    LogicXor = 38,
    LogicalAnd = ConditionalAnd,
    LogicalOr = ConditionalOr,
    Modulo = 41,
    Multiply = 42,
    NotEquals = Inequal,
    Or = LogicOr,
    Power = 45,
    Remainder = Modulo,
    RightShift = ShiftRight,
    Root = 48,
    ShiftLeft = 49,
    ShiftRight = 50,
    Subtract = 51,
    XOr = LogicXor,
}

internal enum ToggleState : int
{
    Off = 0,
    On = 1,
    InsertEach = Select,
    Select = 3,
    SelectEach = Where,
    Where = 5,
}

internal enum Direction : int
{
    North = 0,
    East = 1,
    South = 2,
    West = 3,
    Inv = 4,
    Minus = 5,
    Negative = Minus,
    Not = 7,
    Ones = Inv,
    Plus = 9,
    Positive = Plus,
}

/// <summary>
/// None and Default are both 0, so Enum.HasFlag with either returns true for any value.
/// </summary>
[System.Flags]
internal enum Behavior : int
{
    None = 0,
    Mode2 = 2,
    ModeAlias2 = 2,
    Default = 0,
    Interned = 1,
}

internal enum PayloadKind : int
{
    Raw = 0,
    Compressed = 1,
    Decode = 2,
    Decrypt = 3,
    Encode = 4,
    Encrypt = 5,
}

/// <summary>
/// Overwrite, Create, ReadWrite and MustLock all equal 2, so a value given as one of them cannot be
/// told from the others.
/// </summary>
internal enum WriteMode2 : int
{
    None = 0,
    Append = 1,
    Overwrite = 2,
    Read = 3,
    Write = 4,
    Create = Overwrite,
    /// <summary>A page made fresh in memory (a new index node): like Create, nothing is loaded.</summary>
    ReadWrite = Create,
    Load = 7,
    Lookup = 8,
    MayLock = 9,
    /// <summary>The page cache's name for Create: the slot is taken without loading a page.</summary>
    MustLock = Create,
    Probe = 11,
}

internal enum Choice : int
{
    First = 0,
    Second = 1,
    Horizontal = 2,
    Vertical = 3,
    ownProjection = 4,
    sharedProjection = 5,
}

/// <summary>
/// The colour channels run Alpha, Blue, Green, Red as 4 to 7.
/// </summary>
internal enum Channel : int
{
    X = 0,
    Y = 1,
    Z = 2,
    W = 3,
    Alpha = 4,
    Blue = 5,
    Green = 6,
    Red = 7,
}

/// <summary>
/// Float32 and Float64 are separate values (5 and 6), not aliases of Single and Double.
/// </summary>
internal enum Format : int
{
    Double = 0,
    Single = 1,
    Int32 = 2,
    Int64 = 3,
    Color = 4,
    Float32 = 5,
    Float64 = 6,
}

internal enum Kind : int
{
    Constant = 0,
    Linear = 1,
    Cubic = 2,
    CatmullRom = 3,
    Curvature = UniformBSpline,
    Position = Linear,
    Smooth = CatmullRom,
    Tangent = CatmullRom,
    UniformBSpline = 8,
}
#endregion
