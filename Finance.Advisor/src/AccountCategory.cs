/*
 * Enumerates eight account kinds, spanning cash, savings, investment, retirement and debt
 * accounts, plus Other.
 */
using Finance.Core;

namespace Finance.Advisor
{
    internal enum AccountCategory
    {
        Checking,
        Savings,
        HighYield,
        Investment,
        Retirement,
        CreditCard,
        Loan,
        Other
    }

}
