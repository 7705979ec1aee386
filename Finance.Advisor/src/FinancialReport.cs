/*
 * Collects insights and a summary; HasAlerts scans the list on every read for any Alert-severity
 * insight.
 */
using System.Collections.Generic;
using System.Linq;

namespace Finance.Advisor
{
    public class FinancialReport
    {
        public List<FinancialInsight> Insights { get; } = new();
        public string Summary { get; set; } = "";
        public bool HasAlerts => Insights.Any(i => i.Severity == InsightSeverity.Alert);
    }


}
