/*
 * Strips width:&#32;Npx;&#32; and float:&#32;word;&#32; inline-style fragments from HTML text,
 * leaving other markup unchanged.
 */
using System.Text.RegularExpressions;

namespace ZenraRix
{
    public static class SharedMethods
    {
        public static string SanitiseHtml_RemoveInlineStyle(this string html)
        {
            return Regex.Replace(html, @"width:&#32;\d+px;&#32;|float:&#32;\w+;&#32;", "");
        }
    }
}
