/// <summary>
/// Token kinds; Invalid = -1 lies below Empty = 0.
/// </summary>
[EnumDescriptor]
internal enum TokenKind
{
	Invalid = -1, Empty = 0, Word = 1, Number = 2, Symbol = 3, Space = 4, Comment = 5, String = 6, Operator = 7, Keyword = 8, Punctuation = 9
}
