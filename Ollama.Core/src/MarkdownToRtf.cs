using System;
using System.Linq;
using System.Text;

namespace Ollama.Core
{
    /// <summary>
    /// Converts Markdown text to RTF (Rich Text Format).
    /// Handles: **bold**, *italic*, `inline code`, ```code blocks```, ### headings,
    /// - bullet lists, blank lines.
    /// </summary>
    public class MarkdownToRtf
    {
        /// <summary>
        /// Returns a complete RTF document. Lines are classified in a fixed order: fence,
        /// code-block body, blank, heading, bullet, plain paragraph. The first match wins.
        /// </summary>
        public static string Convert(string markdown)
        {
            // Null or empty input still yields a minimal valid RTF group rather than an empty
            // string.
            if (string.IsNullOrEmpty(markdown)) return "{\\rtf1}";

            var sb = new StringBuilder();
            sb.AppendLine("{\\rtf1\\ansi\\deff0");
            sb.AppendLine("{\\fonttbl{\\f0\\fswiss\\fcharset0 Segoe UI;}{\\f1\\fmodern\\fcharset0 Consolas;}}");
            // Color indexes start at 1 because the leading empty entry is the auto color: cf1 is
            // black, cf2 is blue for headings, cf3 is red for inline code, cf4 is grey for code
            // blocks and highlight5 is their light grey background.
            sb.AppendLine("{\\colortbl;\\red0\\green0\\blue0;\\red0\\green100\\blue180;\\red180\\green0\\blue0;\\red80\\green80\\blue80;\\red240\\green240\\blue240;}");
            sb.AppendLine("\\f0\\fs20\\cf1");

            // Splitting on '\n' alone leaves a trailing '\r' on CRLF input. The TrimEnd below
            // removes it.
            var lines = markdown.Split('\n');
            bool inCodeBlock = false;

            foreach (var line in lines)
            {
                string trimmed = line.TrimEnd();

                // Code block fence
                if (trimmed.StartsWith("```"))
                {
                    // An unclosed fence leaves code formatting on until the closing brace, so the
                    // rest of the reply renders as code.
                    inCodeBlock = !inCodeBlock;
                    if (inCodeBlock)
                        sb.AppendLine("\\f1\\fs18\\cf4\\highlight5 ");
                    else
                        sb.AppendLine("\\highlight0\\f0\\fs20\\cf1 \\par");
                    continue;
                }

                if (inCodeBlock)
                {
                    // Lines inside a fence are escaped but never passed through ProcessInline, so
                    // asterisks and backticks stay literal. \line keeps each line in the same
                    // paragraph.
                    sb.AppendLine(EscapeRtf(trimmed) + "\\line");
                    continue;
                }

                // Blank line
                if (string.IsNullOrWhiteSpace(trimmed))
                {
                    sb.AppendLine("\\par");
                    continue;
                }

                // Headers
                if (trimmed.StartsWith("### "))
                {
                    // The checks run from "### " down to "# " because "### x" also starts with
                    // "#". The trailing space means "#x" stays a plain paragraph.
                    string content = trimmed.Substring(4);
                    // Heading text is escaped but not passed through ProcessInline, so markers
                    // inside a heading appear literally.
                    sb.AppendLine($"\\b\\fs22\\cf2 {EscapeRtf(content)}\\b0\\fs20\\cf1\\par");
                    continue;
                }
                if (trimmed.StartsWith("## "))
                {
                    string content = trimmed.Substring(3);
                    sb.AppendLine($"\\b\\fs26\\cf2 {EscapeRtf(content)}\\b0\\fs20\\cf1\\par");
                    continue;
                }
                if (trimmed.StartsWith("# "))
                {
                    string content = trimmed.Substring(2);
                    sb.AppendLine($"\\b\\fs32\\cf2 {EscapeRtf(content)}\\b0\\fs20\\cf1\\par");
                    continue;
                }

                // Bullet points
                if (trimmed.StartsWith("- ") || trimmed.StartsWith("* "))
                {
                    string content = trimmed.Substring(2);
                    // Both "- " and "* " count as bullets. A line starting "* " is therefore never
                    // read as italic. A paragraph takes the indent it has at its \par, so the indent
                    // is reset after it.
                    sb.AppendLine($"\\li200\\bullet\\tx200 {ProcessInline(content)}\\par\\li0");
                    continue;
                }

                // Normal paragraph (with inline bold/italic/code)
                sb.AppendLine(ProcessInline(trimmed) + "\\par");
            }

            // Closes the outer group opened by the \rtf1 header.
            sb.AppendLine("}");
            return sb.ToString();
        }

        /// <summary>
        /// Process inline Markdown: **bold**, *italic*, `code`
        /// </summary>
        private static string ProcessInline(string text)
        {
            // Scans left to right. An opener with no closing marker falls through and is emitted
            // as a literal character.
            var sb = new StringBuilder();
            int i = 0;

            while (i < text.Length)
            {
                // Inline code: `code`
                if (text[i] == '`')
                {
                    // Inline code is tested first, so any asterisks inside backticks are not
                    // treated as emphasis.
                    int end = text.IndexOf('`', i + 1);
                    // IndexOf returns -1 when nothing is found, which fails end > i. An empty pair
                    // "``" gives end = i + 1 and emits an empty code run.
                    if (end > i)
                    {
                        string code = text.Substring(i + 1, end - i - 1);
                        sb.Append($"\\f1\\cf3 {EscapeRtf(code)}\\f0\\cf1 ");
                        i = end + 1;
                        continue;
                    }
                }

                // Bold: **text** — must be BEFORE italic check so ** isn't consumed as two *
                if (i + 1 < text.Length && text[i] == '*' && text[i + 1] == '*')
                {
                    // For "**a**", i = 0 gives end = 3, content "a" and next i = 5. Emphasis
                    // markers do not nest, because the content is escaped rather than reprocessed.
                    int end = text.IndexOf("**", i + 2);
                    if (end > i)
                    {
                        string content = text.Substring(i + 2, end - i - 2);
                        sb.Append($"\\b {EscapeRtf(content)}\\b0 ");
                        i = end + 2;
                        continue;
                    }
                }

                // Italic: *text*
                if (text[i] == '*')
                {
                    // A lone '*' with no closing '*' later on the line is written out literally.
                    int end = text.IndexOf('*', i + 1);
                    if (end > i)
                    {
                        string content = text.Substring(i + 1, end - i - 1);
                        sb.Append($"\\i {EscapeRtf(content)}\\i0 ");
                        i = end + 1;
                        continue;
                    }
                }

                // Normal character
                sb.Append(EscapeRtf(text[i].ToString()));
                i++;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Escape special RTF characters
        /// </summary>
        private static string EscapeRtf(string text)
        {
            // The backslash must be escaped first. Otherwise the backslashes added for braces and
            // accents would be doubled. The listed Latin-1 letters become \'hh escapes, other
            // non-ASCII characters \uN? escapes.
            return string.Concat(text
                .Replace("\\", "\\\\")
                .Replace("{", "\\{")
                .Replace("}", "\\}")
                .Replace("á", "\\'e1")
                .Replace("é", "\\'e9")
                .Replace("í", "\\'ed")
                .Replace("ó", "\\'f3")
                .Replace("ú", "\\'fa")
                .Replace("ñ", "\\'f1")
                .Replace("Á", "\\'c1")
                .Replace("É", "\\'c9")
                .Replace("Í", "\\'cd")
                .Replace("Ó", "\\'d3")
                .Replace("Ú", "\\'da")
                .Replace("Ñ", "\\'d1")
                .Replace("ü", "\\'fc")
                .Replace("Ü", "\\'dc")
                .Replace("¿", "\\'bf")
                .Replace("¡", "\\'a1")
                .Select(c => c > 127 ? $"\\u{(short)c}?" : c.ToString()));
        }
    }
}
