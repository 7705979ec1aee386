/*
 * Renders a FinancialReport as one RTF string in Consolas. It writes a blue summary paragraph when
 * the summary has text, then each insight as a bold title coloured by severity and a message in
 * the default colour. Each part is followed by a blank line, and all report text passes through
 * EscapeRtf first.
 */
using System;
using System.Linq;
using System.Text;
using Finance.Core;

namespace Finance.Advisor
{
    public static class AdvisorRtfBuilder
    {
        public static string BuildAdvisorRtf(FinancialReport report)
        {
            var sb = new StringBuilder();

            sb.Append(@"{\rtf1\ansi\deff0");
            sb.Append(@"{\fonttbl{\f0\fnil Consolas;}}");
            // The table opens with an empty entry, so index 0 is the default colour and \cf1 to
            // \cf4 select the four entries below in order.
            sb.Append(@"{\colortbl;");
            sb.Append(@"\red0\green0\blue255;"); // Summary
            sb.Append(@"\red0\green128\blue0;"); // Info
            sb.Append(@"\red255\green165\blue0;"); // Warning
            sb.Append(@"\red255\green0\blue0;"); // Alert
            sb.Append(@"}");
            sb.Append(@"\f0\fs20 ");

            if (!string.IsNullOrWhiteSpace(report.Summary))
            {
                sb.Append(@"\cf1 ");
                sb.Append(EscapeRtf(report.Summary));
                sb.Append(@"\par\par ");
            }

            foreach (var insight in report.Insights)
            {
                // A severity outside these cases appends nothing. Its title then prints unbolded
                // in whatever colour is still active: blue right after the summary, default after
                // an earlier message.
                switch (insight.Severity)
                {
                    case InsightSeverity.Info:
                        sb.Append(@"\cf2\b ");
                        break;
                    case InsightSeverity.Warning:
                        sb.Append(@"\cf3\b ");
                        break;
                    case InsightSeverity.Alert:
                        sb.Append(@"\cf4\b ");
                        break;
                }

                sb.Append(EscapeRtf(insight.Title));
                sb.Append(@"\b0\par ");

                sb.Append(@"\cf0 ");
                sb.Append(EscapeRtf(insight.Message));
                sb.Append(@"\par\par ");
            }

            sb.Append("}");
            return sb.ToString();
        }

        private static string EscapeRtf(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            // Backslashes are doubled first so the escapes added afterwards are not doubled again,
            // and \r\n is replaced before \n so a Windows line break becomes one \par, not two.
            text = text
                .Replace("\\", "\\\\")
                .Replace("{", "\\{")
                .Replace("}", "\\}")
                .Replace("\r\n", "\\par ")
                .Replace("\n", "\\par ");
            // RTF text is 7-bit: other characters (accents, bullets) go as \uN? escapes.
            return string.Concat(text.Select(c => c > 127 ? $"\\u{(short)c}?" : c.ToString()));
        }

    }
}
