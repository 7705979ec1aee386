namespace Finance.Advisor
{
    /// <summary>
    /// One advisor comment: a title, its message and how urgent it is.
    /// </summary>
    public class FinancialInsight
    {
        public string Title { get; set; } = "";
        public string Message { get; set; } = "";
        public InsightSeverity Severity { get; set; }
    }
}
