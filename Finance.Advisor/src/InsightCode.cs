/*
 * Enumerates the kinds of insight the advisor can report, grouped by topic: trend, volatility,
 * growth, debt, savings, accounts, interest rates and closing verdicts. Each member has an
 * explicit number, so adding one elsewhere shifts no existing value.
 */
namespace Finance.Advisor;

internal enum InsightCode
{
/// <summary>
/// Being zero, this is what an unset field or default(InsightCode) holds.
/// </summary>
NotEnoughData = 0,
PositiveTrend = 1,
NegativeTrend = 2,
StableTrend = 3,
HighVolatility = 4,
ModerateVolatility = 5,
StablePattern = 6,
GrowthImproving = 7,
GrowthSlowing = 8,
GrowthStable = 9,
GrowthNegative = 10,
GrowthIrregular = 11,
DebtFree = 12,
ManageableDebt = 13,
ElevatedDebt = 14,
HighDebt = 15,
MonthlyDeficit = 16,
LowSavings = 17,
ModerateSavings = 18,
HealthySavings = 19,
HighFixedExpenses = 20,
CategoryLegend = 21,
BalanceOverview = 22,
InvestmentPresence = 23,
InvestmentVolatilityExpected = 24,
InvestmentConcentration = 25,
RetirementPresence = 26,
RetirementVolatilityExpected = 27,
RetirementConcentration = 28,
InterestRateOptimization = 29,
InterestRateAlreadyGood = 30,
InterestRateMostlyZero = 31,
DebtPriorityPlan = 32,
LiquidityBuffer = 33,
AgeBasedGuidance = 34,
FinalHealthy = 35,
FinalWarning = 36,
FinalAlert = 37,
}
