/*
 * Converts Markdown text into an RTF document one line at a time. Convert writes a fixed header
 * with two fonts and a color table, then sorts each line into one of these kinds: fence toggle,
 * code-block content, heading, bullet item, blank, or plain text. Bullet items and plain text go
 * through ProcessInline for backtick, bold and italic spans, and all emitted text passes through
 * EscapeRtf. The inCodeBlock flag is the only state carried between lines, so an unclosed fence
 * formats the rest of the input as code.
 */
namespace Advisor.WinForms;

using System.Text;

/// <summary>
/// Convierte Markdown a formato RTF con colores y fuentes
/// </summary>
internal class MarkdownToRtf
{
    public static string Convert(string markdown)
    {
        // Null or empty input gets a bare group with no font or color table.
        if (string.IsNullOrEmpty(markdown))
            return @"{\rtf1}";

        StringBuilder rtf = new();
        
        // Encabezado RTF con definiciones de colores y fuentes
        rtf.AppendLine(@"{\rtf1\ansi\deff0");
        rtf.AppendLine(@"{\fonttbl{\f0\fswiss\fcharset0 Segoe UI;}{\f1\fmodern\fcharset0 Consolas;}}");
        // The leading semicolon makes entry 0 the default color, so cf1 is black, cf2 blue, cf3
        // red, cf4 gray and highlight5 light gray; fs counts half-points, so fs20 is 10 pt.
        rtf.AppendLine(@"{\colortbl;\red0\green0\blue0;\red0\green100\blue180;\red180\green0\blue0;\red100\green100\blue100;\red240\green240\blue240;}");
        rtf.AppendLine(@"\f0\fs20\cf1"); // Fuente por defecto

        // Splitting only on '\n' leaves '\r' on CRLF lines, which TrimEnd then strips; leading
        // spaces stay, so an indented "  - x" is not a bullet.
        string[] lines = markdown.Split('\n');
        bool inCodeBlock = false;

        foreach (string line in lines)
        {
            string trimmed = line.TrimEnd();
            
            // Bloques de código
            if (trimmed.StartsWith("```"))
            {
                // A fence with a language tag such as ```csharp also toggles, and the tag text is
                // dropped.
                inCodeBlock = !inCodeBlock;
                if (inCodeBlock)
                {
                    rtf.AppendLine(@"\f1\fs18\cf4\highlight5 "); // Monospace, gris, fondo gris
                }
                else
                {
                    rtf.AppendLine(@"\highlight0\f0\fs20\cf1\par");
                }
                continue;
            }

            if (inCodeBlock)
            {
                // Code lines end in \line rather than \par, so the block stays one paragraph until
                // the closing fence emits \par; no inline formatting is applied inside it.
                rtf.AppendLine(EscapeRtf(trimmed) + @"\line");
                continue;
            }

            // Encabezados
            if (trimmed.StartsWith("### "))
            {
                string header = trimmed.Substring(4);
                // Heading text is escaped but not passed to ProcessInline, so ** stays literal;
                // fs22, fs26 and fs32 give 11, 13 and 16 pt.
                rtf.AppendLine(@"\b\fs22\cf2 " + EscapeRtf(header) + @"\b0\fs20\cf1\par");
                continue;
            }
            if (trimmed.StartsWith("## "))
            {
                string header = trimmed.Substring(3);
                rtf.AppendLine(@"\b\fs26\cf2 " + EscapeRtf(header) + @"\b0\fs20\cf1\par");
                continue;
            }
            if (trimmed.StartsWith("# "))
            {
                string header = trimmed.Substring(2);
                rtf.AppendLine(@"\b\fs32\cf2 " + EscapeRtf(header) + @"\b0\fs20\cf1\par");
                continue;
            }

            // Listas con viñetas
            if (trimmed.StartsWith("- ") || trimmed.StartsWith("* "))
            {
                string item = trimmed.Substring(2);
                // Indent is in twips (200 = 10 pt). A paragraph takes the indent it has at its \par,
                // so it is reset after \par and does not leak into the next line.
                rtf.AppendLine(@"\li200\bullet\tx200 " + ProcessInline(item) + @"\par\li0");
                continue;
            }

            // Línea vacía
            if (string.IsNullOrWhiteSpace(trimmed))
            {
                rtf.AppendLine(@"\par");
                continue;
            }

            // Texto normal con formato inline
            rtf.AppendLine(ProcessInline(trimmed) + @"\par");
        }

        rtf.AppendLine("}");
        return rtf.ToString();
    }

    /// <summary>
    /// Scans left to right, trying code, then bold, then italic at each index; a marker with no
    /// closing partner is emitted as a literal character. Example: "a **b**" becomes "a \b b\b0 ".
    /// </summary>
    private static string ProcessInline(string text)
    {
        StringBuilder result = new();
        int i = 0;

        while (i < text.Length)
        {
            // Código inline `text`
            if (i < text.Length && text[i] == '`')
            {
                int end = text.IndexOf('`', i + 1);
                // IndexOf returns -1 when no closing backtick exists, which fails end > i.
                if (end > i)
                {
                    string code = text.Substring(i + 1, end - i - 1);
                    // The space after each control word only delimits it, so RTF does not show it
                    // as text.
                    result.Append(@"\f1\cf3\highlight5 " + EscapeRtf(code) + @"\highlight0\f0\cf1 ");
                    i = end + 1;
                    continue;
                }
            }

            // Negrita **text**
            if (i + 1 < text.Length && text[i] == '*' && text[i + 1] == '*')
            {
                // Bold is tested before italic so "**" is not read as an empty italic span.
                int end = text.IndexOf("**", i + 2);
                if (end > i)
                {
                    string bold = text.Substring(i + 2, end - i - 2);
                    result.Append(@"\b " + EscapeRtf(bold) + @"\b0 ");
                    i = end + 2;
                    continue;
                }
            }

            // Cursiva *text*
            if (text[i] == '*')
            {
                int end = text.IndexOf('*', i + 1);
                if (end > i)
                {
                    string italic = text.Substring(i + 1, end - i - 1);
                    result.Append(@"\i " + EscapeRtf(italic) + @"\i0 ");
                    i = end + 1;
                    continue;
                }
            }

            // Texto normal
            result.Append(EscapeRtf(text[i].ToString()));
            i++;
        }

        return result.ToString();
    }

    internal static string EscapeRtf(string text)
    {
        // Backslash must be replaced first, or the backslashes added for braces and accents would
        // be doubled. Other non-ASCII characters (dashes, quotes, emoji) go as \uN? escapes.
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
