using System;

/// <summary>Compiles the URL templates of HTTP tile pyramids (see TextTemplate for the syntax).</summary>
internal static class UrlTemplate
{
    public static TextTemplate Compile(string url) => TextTemplate.Compile(url);
}
