/*
 * Holds settable values for one user's age, monthly income, fixed and variable expenses,
 * dependents and savings target; no setter checks its input.
 */
namespace Finance.Advisor
{
    public class UserProfile
    {

        public int Age { get; set; }
        public decimal MonthlyIncome { get; set; }
        public decimal FixedExpenses { get; set; }
        public decimal VariableExpenses { get; set; }
        public int Dependents { get; set; }
        public decimal TargetSavingsRate { get; set; } = 0.15m;
        public bool bAllowUse { get; set; }
    }
}
