/*
 * Renders a FinancialReport as one RTF string. The string has a header with a single monospace
 * font and a five-entry color table, then the optional summary in blue, then each insight as a
 * bold severity-colored title above a black message. All report text passes through EscapeRtf
 * before it is appended, so report content cannot open or close RTF groups.
 */
using System.Text;
using Finance.Advisor;

namespace NetWorthLedger
{
    public static class AdvisorRtfBuilder
    {
        public static string BuildAdvisorRtf(FinancialReport report)
        {
            StringBuilder rtf = new StringBuilder();

            rtf.Append("{\\rtf1\\ansi\\deff0");
            rtf.Append("{\\fonttbl{\\f0\\fnil Consolas;}}");

            // Define some colors
            rtf.Append("{\\colortbl;");
            // The semicolon right after the table opener makes entry 0 the default color, so these
            // entries are referenced as \cf1 through \cf5 in the order listed.
            rtf.Append("\\red0\\green0\\blue255;");     // 1 Blue
            rtf.Append("\\red0\\green128\\blue0;");     // 2 Green (OK)
            rtf.Append("\\red255\\green165\\blue0;");   // 3 Orange (WARN)
            rtf.Append("\\red255\\green0\\blue0;");     // 4 Red (CRITICAL)
            rtf.Append("\\red0\\green0\\blue0;");       // 5 Black
            rtf.Append("}");

            // \fs counts half-points, so 18 gives 9-point text; \f0 selects the only font in the
            // table.
            rtf.Append("\\f0\\fs18 ");

            // Summary
            if (!string.IsNullOrWhiteSpace(report.Summary))
            {
                rtf.Append("\\cf1 ");
                rtf.Append(EscapeRtf(report.Summary));
                rtf.Append("\\par\\par ");
            }

            // Insights
            foreach (var insight in report.Insights)
            {
                // Color based on severity
                switch (insight.Severity)
                {
                    case InsightSeverity.Info:
                        rtf.Append("\\cf2\\b "); // green bold
                        break;
                    case InsightSeverity.Warning:
                        rtf.Append("\\cf3\\b "); // orange bold
                        break;
                    case InsightSeverity.Alert:
                        rtf.Append("\\cf4\\b "); // red bold
                        break;
                }

                rtf.Append(EscapeRtf(insight.Title));
                // \b0 ends the bold run that the severity case started, so the message that
                // follows is not bold.
                rtf.Append("\\b0\\par ");

                rtf.Append("\\cf5 ");
                rtf.Append(EscapeRtf(insight.Message));
                rtf.Append("\\par\\par ");
            }

            rtf.Append("}");

            return rtf.ToString();
        }

        /// <summary>
        /// Backslashes must be doubled before the brace replacements run; the other order would
        /// double the backslash each brace gains, turning { into \\{ instead of \{. Line breaks
        /// become \par so they survive as paragraphs.
        /// </summary>
        private static string EscapeRtf(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";

            // Simple escaping: backslash, braces, and newlines
            return text
                .Replace("\\", "\\\\")
                .Replace("{", "\\{")
                .Replace("}", "\\}")
                .Replace("\r\n", "\\par ")
                .Replace("\n", "\\par ");
        }
    }
}
