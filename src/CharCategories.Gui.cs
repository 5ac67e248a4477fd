using System;
using System.Globalization;

internal static partial class CharCategories
{
    /// <summary>The class flags of <paramref name="c"/> (controls carry both Control and Other).</summary>
    public static CharClassFlags GetFlags(char c)
    {
        switch (char.GetUnicodeCategory(c))
        {
            case UnicodeCategory.UppercaseLetter:
            case UnicodeCategory.LowercaseLetter:
            case UnicodeCategory.TitlecaseLetter:
            case UnicodeCategory.ModifierLetter:
            case UnicodeCategory.OtherLetter:
                return CharClassFlags.Letter;
            case UnicodeCategory.NonSpacingMark:
            case UnicodeCategory.SpacingCombiningMark:
            case UnicodeCategory.EnclosingMark:
                return CharClassFlags.Mark;
            case UnicodeCategory.DecimalDigitNumber:
            case UnicodeCategory.LetterNumber:
            case UnicodeCategory.OtherNumber:
                return CharClassFlags.Number;
            case UnicodeCategory.ConnectorPunctuation:
            case UnicodeCategory.DashPunctuation:
            case UnicodeCategory.OpenPunctuation:
            case UnicodeCategory.ClosePunctuation:
            case UnicodeCategory.InitialQuotePunctuation:
            case UnicodeCategory.FinalQuotePunctuation:
            case UnicodeCategory.OtherPunctuation:
                return CharClassFlags.Punctuation;
            case UnicodeCategory.MathSymbol:
            case UnicodeCategory.CurrencySymbol:
            case UnicodeCategory.ModifierSymbol:
            case UnicodeCategory.OtherSymbol:
                return CharClassFlags.Symbol;
            case UnicodeCategory.SpaceSeparator:
            case UnicodeCategory.LineSeparator:
            case UnicodeCategory.ParagraphSeparator:
                return CharClassFlags.Separator;
            case UnicodeCategory.Control:
                return CharClassFlags.Control | CharClassFlags.Other;
            default:
                return CharClassFlags.Other;
        }
    }

    /// <summary>True when <paramref name="c"/> is in any of the classes of <paramref name="flags"/>.</summary>
    public static bool Is(char c, CharClassFlags flags) => (GetFlags(c) & flags) != 0;
}
