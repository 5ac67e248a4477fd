using System.Collections.Generic;
using System.Text;

/// <summary>
/// The dictionary rule: splits type and member names into words and notes each word that the
/// dictionary and abbreviation lists do not hold. The words are reported by <see cref="ReportUnknownWords"/>
/// once all rules have run, each one once, on the first name that used it; <see cref="Release"/>
/// then releases what the run held.
/// </summary>
internal sealed class BuildLock : Checker<CoreTypeRegistry>
{
    private readonly CaseInsensitiveSet dictionary;
    private readonly SortedDictionary<string, ContextBase> unknownWords = new SortedDictionary<string, ContextBase>();
    private DiagnosticCollector reporter;

    public BuildLock(CaseInsensitiveSet dictionary)
    {
        this.dictionary = dictionary;
    }

    public void Analyze(CoreTypeRegistry context, DiagnosticCollector result)
    {
        this.reporter = result;
        ObjectTreeUtil.Traverse<DeclarationBase>(context, false, node =>
        {
            if (!node.IsPartial)
                Collect(node, node.Name.Target);
        });
        ObjectTreeUtil.Traverse<Symbol>(context, false, node =>
        {
            if (!node.IsContained)
                Collect(node, node.Name.Target);
        });
    }

    /// <summary>
    /// Reports the unknown words collected since the last release, in order.
    /// </summary>
    internal void ReportUnknownWords()
    {
        if (this.reporter == null)
            return;
        foreach (KeyValuePair<string, ContextBase> entry in this.unknownWords)
            this.reporter.Report(entry.Value, false, DiagnosticSeverity.Suggestion, "Word '{0}' is not in the dictionary.", entry.Key);
    }

    /// <summary>
    /// Forgets the collected words and the collector of the run.
    /// </summary>
    internal void Release()
    {
        this.unknownWords.Clear();
        this.reporter = null;
    }

    private void Collect(ContextBase node, string name)
    {
        if (name == null)
            return;
        foreach (string word in SplitWords(name))
        {
            if (word.Length > 1 && !this.dictionary.ContainsIgnoreCase(word) && !this.unknownWords.ContainsKey(word))
                this.unknownWords.Add(word, node);
        }
    }

    /// <summary>
    /// Splits an identifier at underscores, digits and case changes: "HTTPServer2Name" gives
    /// "HTTP", "Server" and "Name".
    /// </summary>
    internal static List<string> SplitWords(string name)
    {
        var words = new List<string>();
        var word = new StringBuilder();
        for (int i = 0; i < name.Length; i++)
        {
            char c = name[i];
            if (!char.IsLetter(c))
            {
                Flush(words, word);
                continue;
            }
            if (char.IsUpper(c) && word.Length > 0)
            {
                bool previousUpper = char.IsUpper(word[word.Length - 1]);
                bool nextLower = i + 1 < name.Length && char.IsLower(name[i + 1]);
                if (!previousUpper || nextLower)
                    Flush(words, word);
            }
            word.Append(c);
        }
        Flush(words, word);
        return words;
    }

    private static void Flush(List<string> words, StringBuilder word)
    {
        if (word.Length > 0)
            words.Add(word.ToString());
        word.Clear();
    }
}
