/*
 * Copies a template into a StringBuilder, passing each bracketed field such as "[user-name]",
 * brackets included, to replace and appending its result. HTML comments, together with any fields
 * inside them, are dropped. An unclosed field or comment throws ArgumentException.
 */
using System;
using System.Text;

namespace MobileBullet
{
    public static class TemplateReplacer
    {
        private const char FieldStart = '[';
        private const char FieldEnd = ']';
        private const string CommentStart = "<!--";
        private const string CommentEnd = "-->";

        private static bool IsCommentStart(string template, int i, int iend)
        {
            return
                iend - i >= CommentStart.Length &&
                template[i] == CommentStart[0] && template[i + 1] == CommentStart[1] &&
                template[i + 2] == CommentStart[2] && template[i + 3] == CommentStart[3];
        }

        private static bool IsCommentEnd(string template, int i, int iend)
        {
            return
                iend - i >= CommentEnd.Length &&
                template[i] == CommentEnd[0] && template[i + 1] == CommentEnd[1] &&
                template[i + 2] == CommentEnd[2];
        }

        /// <summary>
        /// The given builder is appended to, not cleared, and returned, so one buffer can collect
        /// several templates.
        /// </summary>
        public static StringBuilder Process(string template, Func<string, string> replace, StringBuilder stringBuilder = null) {

            Func<char, bool> isFieldNameChar = c => char.IsLetterOrDigit(c) || c == '-';
            StringBuilder buf = stringBuilder ?? new StringBuilder();

            int i, iend;
            for (i = 0, iend = template.Length; i != iend; ) {
                if (template[i] == FieldStart) {
                    int is1;
                    for (is1 = i + 1;
                         is1 != iend && template[is1] != FieldEnd && isFieldNameChar(template[is1]);
                         ++is1);

                    if (is1 == iend)
                        throw new ArgumentException("Template string contains an unclosed template field starting at index " + i);

                    // A '[' not followed by field characters and ']' is copied literally: "[]" and
                    // "[a b]" stay as written, while "a[x]b" with replace returning "Z" gives
                    // "aZb".
                    if (is1 - i > 1 && template[is1] == FieldEnd) 
                    {
                        string field = template.Substring(i, is1 + 1 - i);
                        buf.Append(replace(field));
                        i = is1 + 1;
                        continue;
                    }
                }
                else if (IsCommentStart(template, i, iend)) {
                    int ie;
                    // The search starts after "<!--", so "<!-->" is not closed by its own
                    // characters and throws.
                    for (ie = i + CommentStart.Length; ie != iend && !IsCommentEnd(template, ie, iend); ++ie) ;

                    if (ie == iend)
                        throw new ArgumentException("Comment block un matched starting at index " + i);

                    i = ie + CommentEnd.Length;
                    continue;
                }

                buf.Append(template[i++]);
            }

            return buf;
        }
    }
}
