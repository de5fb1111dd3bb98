using System.Text.RegularExpressions;

public static class HtmlColorCodeExtensions
{
    /// <summary>
    /// Case-insensitive, so "&lt;COLOR=red&gt;" is removed too; other tags such as "&lt;b&gt;"
    /// stay.
    /// </summary>
    private static readonly Regex COLOR_TAGS = new Regex("<color=[^>]*>|</color>", RegexOptions.IgnoreCase);

    /// <summary>Removes the rich-text colour tags (<c>&lt;color=...&gt;</c>, <c>&lt;/color&gt;</c>) and keeps their text.</summary>
    public static string StripHTMLColorCodes(this string str)
    {
        return COLOR_TAGS.Replace(str, string.Empty);
    }
}
