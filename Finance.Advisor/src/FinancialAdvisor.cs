/*
 * Turns a series of dated balance snapshots into a report made of localized insights and a
 * summary. Analyze checks its input and picks the snapshot dates to study. It then calls each
 * analyzer in a fixed order, and each one reads balances from the FC object and appends zero or
 * more insights to the shared report. An account's role comes only from the letter prefix of its
 * name through Classify, and a missing balance reads as zero through BalanceOrZero. Profile checks
 * run only when a usable profile is given, and BuildFinalSummary runs last because it grades every
 * insight gathered before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Finance.Core;

namespace Finance.Advisor
{
    /// <summary>
    /// Analyzes a Finance.Core <see cref="FC"/> object and produces a structured
    /// <see cref="FinancialReport"/> with trends, balance checks, category checks,
    /// interest-rate optimization, debt repayment priority, and optional affordability insights.
    /// </summary>
    public class FinancialAdvisor
    {
        /// <summary>
        /// Analyze a financial object. This does NOT modify the input object.
        /// </summary>
        public FinancialReport Analyze(FC fc, UserProfile? profile = null, AdvisorLanguage language = AdvisorLanguage.English)
        {
            // Only a null fc is rejected. A null profile is valid and simply turns off every
            // profile-driven check.
            if (fc is null)
            {
                throw new ArgumentNullException(nameof(fc));
            }

            // A profile whose bAllowUse flag is false is dropped here. From this point the
            // savings, liquidity and age checks return early, and the operating buffer falls back
            // to its heuristic instead of using the profile's fixed expenses.
            if (profile is not null && !profile.bAllowUse)
            {
                // Treat as not allowed => off.
                profile = null;
            }

            FinancialReport report = new FinancialReport();

            // Trends need at least two points. With zero or one snapshot the report holds only the
            // NotEnoughData insight and summary, and BuildFinalSummary is skipped, so no final
            // grade is appended.
            if (fc.SnapshotDates.Count < 2)
            {
                report.Summary = Text.GetSummary(InsightCode.NotEnoughData, language);
                report.Insights.Add(Text.MakeInsight(InsightCode.NotEnoughData, InsightSeverity.Info, language));
                return report;
            }

            // The returned dates are in ascending order and form a window of the full history. The
            // snapshot-based analyzers below receive this window or its last date, so their trends
            // ignore older snapshots.
            IReadOnlyList<DateTime> periodDates = SelectSnapshotsForAnalysis(fc, language, out string periodDescription);
            report.Summary = periodDescription;

            // Legend for account categories.
            report.Insights.Add(Text.MakeInsight(InsightCode.CategoryLegend, InsightSeverity.Info, language));

            // Core indicators should always be present (when at least 2 snapshots exist).
            // Use the most recent snapshot to show current balances.
            AnalyzeBalanceOverview(fc, periodDates.Last(), report, language);
            // Insights appear in the report in the order these calls run, so reordering the calls
            // changes the report layout.
            AnalyzeNetWorthTrend(fc, periodDates, report, language);
            AnalyzeVolatility(fc, periodDates, report, language);
            AnalyzeGrowthMomentum(fc, periodDates, report, language);
            AnalyzeDebtLevel(fc, periodDates.Last(), report, language);

            AnalyzeInvestments(fc, periodDates, report, language);
            AnalyzeRetirement(fc, periodDates, report, language);

            // The interest check gets the possibly nulled profile, so that its operating buffer
            // can use the profile's fixed expenses when allowed.
            AnalyzeInterestRateOptimization(fc, periodDates.Last(), report, language, profile);
            AnalyzeDebtPriorityPlan(fc, periodDates.Last(), report, language);

            // Optional subjective trade-offs
            AnalyzeSavingsCapacity(profile, report, language);
            // The three profile-based analyzers each return without output when profile is null.
            AnalyzeLiquidityBuffer(profile, report, language);
            AnalyzeAgeBasedGuidance(profile, report, language);

            // This call must stay last, because it scans every insight already added to pick the
            // final grade.
            BuildFinalSummary(report, language);

            return report;
        }

        /// <summary>
        /// Sorts every entity's balance at lastDate into totals. Any entity whose type is not Asset
        /// counts as a liability, and the asset total is split into categories by name prefix.
        /// </summary>
        private void AnalyzeBalanceOverview(FC fc, DateTime lastDate, FinancialReport report, AdvisorLanguage language)
        {
            decimal assets = 0;
            decimal liabilities = 0;
            decimal cash = 0;
            decimal savings = 0;
            decimal highYield = 0;
            decimal investment = 0;
            decimal retirement = 0;

            foreach (FinancialEntity e in fc.Entities)
            {
                decimal balance = BalanceOrZero(fc, lastDate, e.Name);

                if (e.Type == EntityType.Asset)
                {
                    assets += balance;
                    AccountCategory cat = Classify(e.Name);
                    // Checking and Savings are both reported as cash. Asset entities classified as
                    // CreditCard, Loan or Other still count toward total assets but go into no
                    // sub-bucket, so the sub-buckets can add up to less than assets.
                    if (cat == AccountCategory.Checking || cat == AccountCategory.Savings)
                    {
                        cash += balance;
                    }
                    else if (cat == AccountCategory.HighYield)
                    {
                        highYield += balance;
                    }
                    else if (cat == AccountCategory.Investment)
                    {
                        investment += balance;
                    }
                    else if (cat == AccountCategory.Retirement)
                    {
                        retirement += balance;
                    }
                }
                else
                {
                    liabilities += balance;
                }
            }

            // Net worth is the asset total minus the liability total, so liabilities are expected
            // as positive balances. For example, 50,000 in assets and 12,000 in liabilities gives
            // 38,000.
            decimal netWorth = assets - liabilities;
            report.Insights.Add(Text.MakeInsight(InsightCode.BalanceOverview, InsightSeverity.Info, language, assets, liabilities, netWorth, cash, highYield, investment, retirement));
        }

        /// <summary>
        /// Returns the snapshot dates to analyze and writes a localized description of the chosen
        /// period. Short histories are used whole, and longer ones are cut to about the last six
        /// months.
        /// </summary>
        private IReadOnlyList<DateTime> SelectSnapshotsForAnalysis(FC fc, AdvisorLanguage language, out string periodDescription)
        {
            // Sorting here gives every later index-based calculation a time-ordered list, whatever
            // order SnapshotDates uses.
            List<DateTime> allDates = fc.SnapshotDates.OrderBy(d => d).ToList();

            int snapshotCount = allDates.Count;
            DateTime startAll = allDates.First();
            DateTime endAll = allDates.Last();

            // With six or fewer snapshots the whole history is kept and the description says the
            // six-month rule was not applied.
            if (snapshotCount <= 6)
            {
                periodDescription = Text.FormatPeriod(language, startAll, endAll, snapshotCount, lastSixMonthsApplied: false);
                return allDates;
            }

            // Hardcoded default: analyze last 6 months when the dataset is longer.
            DateTime cutoff = endAll.AddMonths(-6);
            // The cutoff is inclusive. For example, twelve snapshots on the first of each month
            // ending on 1 December give a cutoff of 1 June, which keeps June through December, or
            // seven dates.
            List<DateTime> lastSix = allDates.Where(d => d >= cutoff).ToList();

            // Sparse data, such as yearly snapshots, can leave only one date inside six months.
            // Falling back to the last six snapshots gives the growth analysis at least the four
            // points it needs.
            if (lastSix.Count < 4)
            {
                // Ensure we always have enough points for trend insights.
                lastSix = allDates.TakeLast(6).ToList();
            }

            // The description uses the dates actually kept, so after the fallback its range can
            // stretch well beyond six months.
            periodDescription = Text.FormatPeriod(language, lastSix.First(), lastSix.Last(), lastSix.Count, lastSixMonthsApplied: true);
            return lastSix;
        }

        /// <summary>
        /// Compares only the first and last totals of the window. Swings in between do not affect
        /// this insight.
        /// </summary>
        private void AnalyzeNetWorthTrend(FC fc, IReadOnlyList<DateTime> dates, FinancialReport report, AdvisorLanguage language)
        {
            if (dates.Count < 2)
            {
                return;
            }

            // GetTotal is read at each end date. For example, 10,000 at the start and 9,500 at the
            // end gives a delta of -500.
            decimal first = fc.GetTotal(dates.First());
            decimal last = fc.GetTotal(dates.Last());
            decimal delta = last - first;

            if (delta > 0)
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.PositiveTrend, InsightSeverity.Info, language, delta));
                return;
            }

            if (delta < 0)
            {
                // The amount is passed as a positive value, because the NegativeTrend wording
                // carries the direction.
                report.Insights.Add(Text.MakeInsight(InsightCode.NegativeTrend, InsightSeverity.Warning, language, Math.Abs(delta)));
                return;
            }

            // This is reached only when both totals are exactly equal.
            report.Insights.Add(Text.MakeInsight(InsightCode.StableTrend, InsightSeverity.Info, language));
        }

        /// <summary>
        /// Measures how often the total fell between consecutive snapshots. It needs three dates so
        /// that there are at least two transitions.
        /// </summary>
        private void AnalyzeVolatility(FC fc, IReadOnlyList<DateTime> dates, FinancialReport report, AdvisorLanguage language)
        {
            if (dates.Count < 3)
            {
                return;
            }

            int decreases = 0;
            for (int i = 1; i < dates.Count; i++)
            {
                decimal prev = fc.GetTotal(dates[i - 1]);
                decimal cur = fc.GetTotal(dates[i]);
                if (cur < prev)
                {
                    decreases++;
                }
            }

            int transitions = dates.Count - 1;
            // Casting to double avoids integer division. For example, five dates give four
            // transitions: two drops give 0.50, which is high; one drop gives 0.25, which is
            // moderate; no drops gives a stable pattern.
            double downwardRatio = (double)decreases / transitions;

            if (downwardRatio >= 0.40)
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.HighVolatility, InsightSeverity.Warning, language, decreases, transitions));
            }
            else if (downwardRatio >= 0.25)
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.ModerateVolatility, InsightSeverity.Info, language, decreases, transitions));
            }
            else
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.StablePattern, InsightSeverity.Info, language));
            }
        }

        /// <summary>
        /// Compares the monthly rate of change of the older half of the window with that of the
        /// newer half. A recent series that swings back and forth is flagged as irregular before
        /// any rate comparison.
        /// </summary>
        private void AnalyzeGrowthMomentum(FC fc, IReadOnlyList<DateTime> dates, FinancialReport report, AdvisorLanguage language)
        {
            // Requires at least 4 snapshots to compare "older" vs "newer" halves.
            if (dates.Count < 4)
            {
                return;
            }

            // Sorting again means the halves split by time even if the list arrives unsorted. From
            // Analyze the list is already ascending.
            List<DateTime> ordered = dates.OrderBy(x => x).ToList();
            // The two ranges share the midpoint date. Six dates give mid 3, so the older range is
            // index 0 to 3 and the recent range is index 3 to 5. Five dates give mid 2, with
            // ranges 0 to 2 and 2 to 4.
            int mid = ordered.Count / 2;

            decimal older = ComputeNetWorthRatePerMonth(fc, ordered, startIndex: 0, endIndex: mid);
            decimal recent = ComputeNetWorthRatePerMonth(fc, ordered, startIndex: mid, endIndex: ordered.Count - 1);

            List<decimal> recentNetWorthIncrements = new List<decimal>();
            // Collects the snapshot-to-snapshot changes after the midpoint. For six dates that
            // means the changes into index 4 and index 5.
            for (int i = mid + 1; i < ordered.Count; i++)
            {
                decimal inc = fc.GetTotal(ordered[i]) - fc.GetTotal(ordered[i - 1]);
                recentNetWorthIncrements.Add(inc);
            }

            if (IsIrregularRecentChange(recentNetWorthIncrements))
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.GrowthIrregular, InsightSeverity.Info, language, older, recent));
                return;
            }

            // The branch order matters. Irregularity wins first, then any recent rate at or below
            // zero is negative whatever the older rate was, and only then does a switch from
            // non-positive to positive count as improving.
            if (recent <= 0)
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.GrowthNegative, InsightSeverity.Warning, language, older, recent));
                return;
            }

            if (older <= 0 && recent > 0)
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.GrowthImproving, InsightSeverity.Info, language, older, recent));
                return;
            }

            // A band of ±15% around the older rate decides the result. With an older rate of 100
            // per month, a recent rate of 115 or more is improving, 85 or less is slowing, and
            // anything between is stable. Older is positive here because of the branches above.
            if (recent >= older * 1.15m)
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.GrowthImproving, InsightSeverity.Info, language, older, recent));
            }
            else if (recent <= older * 0.85m)
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.GrowthSlowing, InsightSeverity.Warning, language, older, recent));
            }
            else
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.GrowthStable, InsightSeverity.Info, language, older, recent));
            }
        }

        /// <summary>
        /// Decides whether the recent changes are too erratic to trust. It divides the mean
        /// absolute deviation from the average by the average magnitude.
        /// </summary>
        private static bool IsIrregularRecentChange(List<decimal> recentIncrements)
        {
            // One change, or none, cannot show irregularity.
            if (recentIncrements is null || recentIncrements.Count < 2)
            {
                return false;
            }

            decimal avg = recentIncrements.Average();
            decimal avgAbs = recentIncrements.Average(x => Math.Abs(x));
            // For changes of 100 and -80, the average is 10 and the average magnitude is 90, and
            // the mean deviation is 90. The ratio is 1.0, which is above 0.6, so the series is
            // irregular. For 100 and 120 the ratio is 10 / 110, about 0.09, which is regular.
            decimal mad = recentIncrements.Average(x => Math.Abs(x - avg));

            // When the average change is under one unit, the ratio would blow up on tiny numbers,
            // so such near-flat series never count as irregular.
            if (avgAbs < 1m)
            {
                return false;
            }

            return mad / avgAbs > 0.6m;
        }

        /// <summary>
        /// Returns the change in GetTotal between two indexed dates divided by the elapsed months.
        /// Any invalid or inverted index pair, or a zero time span, yields zero instead of
        /// throwing.
        /// </summary>
        private static decimal ComputeNetWorthRatePerMonth(FC fc, IReadOnlyList<DateTime> dates, int startIndex, int endIndex)
        {
            if (startIndex < 0 || endIndex < 0)
            {
                return decimal.Zero;
            }

            if (startIndex >= dates.Count || endIndex >= dates.Count)
            {
                return decimal.Zero;
            }

            if (endIndex <= startIndex)
            {
                return decimal.Zero;
            }

            DateTime startDate = dates[startIndex];
            DateTime endDate = dates[endIndex];

            double days = (endDate - startDate).TotalDays;
            if (days <= 0)
            {
                return decimal.Zero;
            }

            // Days are converted to months using the mean Gregorian month length. For example, 90
            // days is about 2.957 months, so a rise of 600 gives about 202.9 per month.
            double months = days / 30.436875d; // ~ mean month length in days
            if (months <= 0)
            {
                return decimal.Zero;
            }

            decimal netWorthStart = fc.GetTotal(startDate);
            decimal netWorthEnd = fc.GetTotal(endDate);
            return (netWorthEnd - netWorthStart) / (decimal)months;
        }

        /// <summary>
        /// Grades debt by the ratio of liabilities to assets at the last date. Liabilities are
        /// gathered the same way as in the balance overview.
        /// </summary>
        private void AnalyzeDebtLevel(FC fc, DateTime lastDate, FinancialReport report, AdvisorLanguage language)
        {
            decimal assets = 0;
            decimal liabilities = 0;

            foreach (FinancialEntity e in fc.Entities)
            {
                decimal balance = BalanceOrZero(fc, lastDate, e.Name);
                if (e.Type == EntityType.Asset)
                {
                    assets += balance;
                }
                else
                {
                    liabilities += balance;
                }
            }

            // No positive liability counts as debt-free, even when assets are also zero.
            if (liabilities <= 0)
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.DebtFree, InsightSeverity.Info, language));
                return;
            }

            // Debt with no positive assets cannot form a ratio and is treated as the worst case.
            if (assets <= 0)
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.HighDebt, InsightSeverity.Alert, language));
                return;
            }

            // For example, 30,000 in liabilities against 100,000 in assets gives 0.30. That falls
            // in the 0.25 to 0.50 band, so the result is a Warning for elevated debt.
            decimal ratio = liabilities / assets;
            if (ratio < 0.25m)
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.ManageableDebt, InsightSeverity.Info, language));
            }
            else if (ratio < 0.50m)
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.ElevatedDebt, InsightSeverity.Warning, language));
            }
            else
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.HighDebt, InsightSeverity.Alert, language));
            }
        }

        private void AnalyzeInvestments(FC fc, IReadOnlyList<DateTime> dates, FinancialReport report, AdvisorLanguage language)
        {
            // The investment bucket warns on concentration when one account holds 75% or more of
            // the bucket.
            AnalyzeInvestmentBucket(fc, dates, report, language,
                bucketCategory: AccountCategory.Investment,
                presenceCode: InsightCode.InvestmentPresence,
                volCode: InsightCode.InvestmentVolatilityExpected,
                concCode: InsightCode.InvestmentConcentration,
                concentrationThreshold: 0.75m);
        }

        private void AnalyzeRetirement(FC fc, IReadOnlyList<DateTime> dates, FinancialReport report, AdvisorLanguage language)
        {
            // Retirement uses a higher concentration threshold of 80%. The other checks are the
            // same as for investments.
            AnalyzeInvestmentBucket(fc, dates, report, language,
                bucketCategory: AccountCategory.Retirement,
                presenceCode: InsightCode.RetirementPresence,
                volCode: InsightCode.RetirementVolatilityExpected,
                concCode: InsightCode.RetirementConcentration,
                concentrationThreshold: 0.80m);
        }

        /// <summary>
        /// Shared check for one asset category. It reports the category's count and its share of
        /// total assets, how often the category total fell, and whether one account dominates.
        /// Nothing is reported when no asset's name maps to the category.
        /// </summary>
        private void AnalyzeInvestmentBucket(
            FC fc,
            IReadOnlyList<DateTime> dates,
            FinancialReport report,
            AdvisorLanguage language,
            AccountCategory bucketCategory,
            InsightCode presenceCode,
            InsightCode volCode,
            InsightCode concCode,
            decimal concentrationThreshold)
        {
            // Consider assets that match the bucket.
            List<string> bucketAssetNames = fc.Entities.Where(e => e.Type == EntityType.Asset && Classify(e.Name) == bucketCategory).Select(e => e.Name).ToList();
            if (bucketAssetNames.Count == 0)
            {
                return;
            }

            DateTime last = dates.Last();
            decimal bucketBalance = bucketAssetNames.Sum(n => BalanceOrZero(fc, last, n));
            decimal totalAssets = fc.Entities.Where(e => e.Type == EntityType.Asset).Sum(e => BalanceOrZero(fc, last, e.Name));
            // The share falls back to zero when total assets are not positive, which avoids
            // dividing by zero. For example, 20,000 of 80,000 in assets gives 0.25.
            decimal ratio = totalAssets > 0 ? bucketBalance / totalAssets : 0;

            report.Insights.Add(Text.MakeInsight(presenceCode, InsightSeverity.Info, language, bucketAssetNames.Count, ratio));

            // Volatility: how often the bucket total decreased across snapshots.
            if (dates.Count >= 3)
            {
                int decreases = 0;
                int transitions = dates.Count - 1;
                for (int i = 1; i < dates.Count; i++)
                {
                    // This step sums only the bucket's own accounts at each pair of dates, so
                    // changes elsewhere in the portfolio do not count as bucket volatility.
                    decimal prev = bucketAssetNames.Sum(n => BalanceOrZero(fc, dates[i - 1], n));
                    decimal cur = bucketAssetNames.Sum(n => BalanceOrZero(fc, dates[i], n));
                    if (cur < prev)
                    {
                        decreases++;
                    }
                }

                // Falls in at least half of the transitions raise the severity to Warning. For
                // example, two falls in four transitions gives 0.5, which is a Warning.
                InsightSeverity volSeverity = (double)decreases / transitions >= 0.5
                    ? InsightSeverity.Warning
                    : InsightSeverity.Info;
                report.Insights.Add(Text.MakeInsight(volCode, volSeverity, language, decreases, transitions));
            }

            // Concentration: one asset dominates the bucket.
            if (bucketBalance > 0)
            {
                // The comparison is strict, so an account tied with the current leader does not
                // replace it, and accounts with zero or negative balances never become the top
                // name.
                decimal topBalance = decimal.Zero;
                string? topName = null;
                foreach (string name in bucketAssetNames)
                {
                    decimal balance = BalanceOrZero(fc, last, name);
                    if (balance > topBalance)
                    {
                        topBalance = balance;
                        topName = name;
                    }
                }

                if (topName is not null)
                {
                    // For example, 8,000 in the largest account out of a 10,000 bucket gives 0.80.
                    // That triggers a warning for both investments and retirement.
                    decimal topShare = topBalance / bucketBalance;
                    if (topShare >= concentrationThreshold)
                    {
                        report.Insights.Add(Text.MakeInsight(concCode, InsightSeverity.Warning, language, topName, topShare));
                    }
                }
            }
        }

        /// <summary>
        /// Among liquid accounts with a positive balance, this compares the highest and lowest
        /// interest rates and estimates what moving part of the low-rate balance would earn. Rates
        /// are treated as percentages, which is why the spread is later divided by 100.
        /// </summary>
        private void AnalyzeInterestRateOptimization(FC fc, DateTime lastDate, FinancialReport report, AdvisorLanguage language, UserProfile? profile)
        {
            // Compare low-yield checking vs better APY assets (savings/high-yield).
            // This insight is intentionally generic: it avoids inventing bank-specific rates.
            List<(string Name, AccountCategory Category, decimal InterestRate, decimal Balance)> assets = fc.Entities
                .Where(e => e.Type == EntityType.Asset)
                .Select(e => (Name: e.Name, Category: Classify(e.Name), InterestRate: e.InterestRate, Balance: BalanceOrZero(fc, lastDate, e.Name)))
                .Where(x => x.Balance > 0 && (x.Category == AccountCategory.Checking || x.Category == AccountCategory.Savings || x.Category == AccountCategory.HighYield))
                .ToList();

            // At least two liquid accounts with money are needed to compare rates.
            if (assets.Count < 2)
            {
                return;
            }

            if (!assets.Any(x => x.InterestRate > 0))
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.InterestRateMostlyZero, InsightSeverity.Info, language));
                return;
            }

            // In a tie, OrderBy and OrderByDescending keep the original entity order, so the first
            // entity listed wins among equal rates.
            var bestAccount = assets.OrderByDescending(x => x.InterestRate).First();
            var worstAccount = assets.OrderBy(x => x.InterestRate).First();

            // If there's essentially no spread, nothing to emphasize.
            decimal spread = bestAccount.InterestRate - worstAccount.InterestRate;
            // A spread under half a percentage point is reported as already good and is not a
            // suggestion.
            if (spread < 0.50m)
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.InterestRateAlreadyGood, InsightSeverity.Info, language, bestAccount.Name, bestAccount.InterestRate));
                return;
            }

            // Candidate is the lowest-yield account; checking keeps an operating buffer.
            decimal totalLiquidAssets = assets.Sum(x => x.Balance);
            decimal operatingBuffer = ComputeOperatingBuffer(profile, totalLiquidAssets);

            decimal candidateAfterBuffer = worstAccount.Balance;
            // Only a checking account keeps the operating buffer back. A low-rate savings or
            // high-yield account is treated as fully movable.
            if (worstAccount.Category == AccountCategory.Checking)
            {
                candidateAfterBuffer = Math.Max(decimal.Zero, worstAccount.Balance - operatingBuffer);
            }

            // Avoid suggesting a move that is too tiny to matter.
            decimal moveCandidateBy = candidateAfterBuffer * 0.60m; // hardcoded default: keep buffer + some liquidity
            // Small amounts reuse the AlreadyGood insight rather than suggesting a move worth
            // little.
            if (moveCandidateBy < 50m)
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.InterestRateAlreadyGood, InsightSeverity.Info, language, bestAccount.Name, bestAccount.InterestRate));
                return;
            }

            // Example: checking at 0.01% holds 8,000 and a high-yield account at 4.50% holds
            // 20,000, so the spread is 4.49. With no profile, the buffer is 10% of 28,000, which
            // is 2,800. The candidate is 5,200, the move is 3,120, and the yearly interest is
            // about 140.09.
            decimal estimatedYearlyInterest = moveCandidateBy * (spread / 100m);
            report.Insights.Add(Text.MakeInsight(
                InsightCode.InterestRateOptimization,
                InsightSeverity.Info,
                language,
                worstAccount.Name,
                worstAccount.InterestRate,
                bestAccount.Name,
                bestAccount.InterestRate,
                spread,
                moveCandidateBy,
                estimatedYearlyInterest,
                operatingBuffer));
        }

        /// <summary>
        /// Returns the amount a checking account keeps out of any suggested move. A positive
        /// profile fixed-expense figure is used as it is, with no clamping.
        /// </summary>
        private static decimal ComputeOperatingBuffer(UserProfile? profile, decimal totalCash)
        {
            // Prefer profile fixed expenses when present; otherwise use a heuristic.
            if (profile is not null && profile.FixedExpenses > 0)
            {
                return profile.FixedExpenses;
            }

            // Heuristic: keep "1 month-ish" buffer (10% of cash, min 500, max 5000).
            decimal buffer = totalCash * 0.10m;
            if (buffer < 500m)
            {
                buffer = 500m;
            }
            if (buffer > 5000m)
            {
                buffer = 5000m;
            }
            return buffer;
        }

        /// <summary>
        /// Builds a ranked list of up to four debts with a positive balance. The list is passed to
        /// the localized text as a single preformatted string.
        /// </summary>
        private void AnalyzeDebtPriorityPlan(FC fc, DateTime lastDate, FinancialReport report, AdvisorLanguage language)
        {
            List<(string Name, AccountCategory Category, decimal InterestRate, decimal Balance)> debts = fc.Entities
                .Where(e => e.Type == EntityType.Liability)
                .Select(e => (Name: e.Name, Category: Classify(e.Name), InterestRate: e.InterestRate, Balance: BalanceOrZero(fc, lastDate, e.Name)))
                .Where(x => x.Balance > 0)
                .ToList();

            if (debts.Count == 0)
            {
                return;
            }

            // Ranking puts credit cards first, then loans, then any other liability type. Within a
            // group, higher rates come first, and a larger balance breaks ties between equal
            // rates.
            List<(string Name, AccountCategory Category, decimal InterestRate, decimal Balance)> prioritized = debts
                .OrderBy(x => CategoryPriority(x.Category))
                .ThenByDescending(x => x.InterestRate)
                .ThenByDescending(x => x.Balance)
                .Take(4)
                .ToList();

            // The whole plan becomes an Alert if any credit card in the top four charges 10% or
            // more.
            InsightSeverity severity = prioritized.Any(x => x.Category == AccountCategory.CreditCard && x.InterestRate >= 10m)
                ? InsightSeverity.Alert
                : InsightSeverity.Info;

            bool isSpanish = language == AdvisorLanguage.Spanish;

            // Only the category label is localized. The word "balance" and the amount format stay
            // fixed, and :C formats amounts in the current culture's currency.
            IEnumerable<string> lines = prioritized.Select((x, idx) =>
                $"{idx + 1}) {x.Name} [{CategoryLabel(x.Category, isSpanish)}] — balance {x.Balance:C} at ~{x.InterestRate:0.##}%");

            string debtsList = string.Join("\r\n", lines);

            report.Insights.Add(Text.MakeInsight(InsightCode.DebtPriorityPlan, severity, language, debtsList));
        }

        /// <summary>
        /// Needs a profile with positive income, since income is the divisor. The savings rate is
        /// leftover income over monthly income.
        /// </summary>
        private void AnalyzeSavingsCapacity(UserProfile? profile, FinancialReport report, AdvisorLanguage language)
        {
            if (profile is null)
            {
                return;
            }

            if (profile.MonthlyIncome <= 0)
            {
                return;
            }

            decimal leftover = profile.MonthlyIncome - profile.FixedExpenses;

            // A deficit returns early, so the high-fixed-expense warning is never added alongside
            // it. For example, income 4,000 with fixed expenses 4,500 reports a deficit of 500.
            if (leftover < 0)
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.MonthlyDeficit, InsightSeverity.Alert, language, Math.Abs(leftover)));
                return;
            }

            decimal savingsRate = leftover / profile.MonthlyIncome;
            // The 10% floor is checked before the profile target. A target below 0.10 therefore
            // never turns a rate under 10% into healthy savings.
            if (savingsRate < 0.10m)
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.LowSavings, InsightSeverity.Warning, language, savingsRate));
            }
            else if (savingsRate >= profile.TargetSavingsRate)
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.HealthySavings, InsightSeverity.Info, language, savingsRate));
            }
            else
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.ModerateSavings, InsightSeverity.Info, language, savingsRate));
            }

            // For example, income 4,000 and fixed expenses 3,000 give a 0.25 savings rate, which
            // is healthy with a 0.20 target. The fixed share is 0.75, which is above 0.60, so a
            // warning is added as well.
            decimal fixedShare = profile.FixedExpenses / profile.MonthlyIncome;
            if (fixedShare > 0.60m)
            {
                report.Insights.Add(Text.MakeInsight(InsightCode.HighFixedExpenses, InsightSeverity.Warning, language, fixedShare));
            }
        }

        private void AnalyzeLiquidityBuffer(UserProfile? profile, FinancialReport report, AdvisorLanguage language)
        {
            if (profile is null)
            {
                return;
            }

            // Without positive fixed expenses there is no base for the buffer range.
            if (profile.FixedExpenses <= 0)
            {
                return;
            }

            // Hardcoded emergency-buffer guidance (3–6 months of fixed expenses).
            decimal recommended3 = profile.FixedExpenses * 3m;
            // For example, fixed expenses of 2,000 give a recommended range of 6,000 to 12,000.
            decimal recommended6 = profile.FixedExpenses * 6m;

            report.Insights.Add(Text.MakeInsight(InsightCode.LiquidityBuffer, InsightSeverity.Info, language, recommended3, recommended6));
        }

        private void AnalyzeAgeBasedGuidance(UserProfile? profile, FinancialReport report, AdvisorLanguage language)
        {
            if (profile is null)
            {
                return;
            }

            if (profile.Age <= 0)
            {
                return;
            }

            // This is heuristic guidance, not personalized legal/financial advice.
            // Buckets are intentionally broad.
            string bucket;
            // The lower bounds are inclusive. Age 34 maps to Under35, 35 to 35to54, and 55 to
            // 55plus. These bucket strings are passed as data to the text lookup, so renaming one
            // would change what the text receives.
            if (profile.Age < 35)
            {
                bucket = "Under35";
            }
            else if (profile.Age < 55)
            {
                bucket = "35to54";
            }
            else
            {
                bucket = "55plus";
            }

            report.Insights.Add(Text.MakeInsight(InsightCode.AgeBasedGuidance, InsightSeverity.Info, language, profile.Age, bucket));
        }

        private void BuildFinalSummary(FinancialReport report, AdvisorLanguage language)
        {
            // Keep a stable "Summary" but add a final condensed evaluation line.
            report.Summary += "\r\n\r\n";

            // Any Alert outranks any Warning. A report with neither gets the healthy grade,
            // including one whose only insights are informational.
            bool hasAlert = report.Insights.Any(i => i.Severity == InsightSeverity.Alert);
            bool hasWarning = report.Insights.Any(i => i.Severity == InsightSeverity.Warning);

            if (hasAlert)
            {
                report.Summary += Text.GetSummary(InsightCode.FinalAlert, language);
            }
            else if (hasWarning)
            {
                report.Summary += Text.GetSummary(InsightCode.FinalWarning, language);
            }
            else
            {
                report.Summary += Text.GetSummary(InsightCode.FinalHealthy, language);
            }
        }

        /// <summary>
        /// An account with no balance in a snapshot (an empty cell) counts as zero there.
        /// </summary>
        private static decimal BalanceOrZero(FC fc, DateTime date, string name)
        {
            // Only InvalidOperationException is turned into zero. Any other exception from
            // GetBalance reaches the caller.
            try
            {
                return fc.GetBalance(date, name);
            }
            catch (InvalidOperationException)
            {
                return 0m;
            }
        }

        /// <summary>
        /// Maps a name to a category using only its leading run of letters, which must match a
        /// known prefix exactly. "Chk-Main" and "  sav2" match, but "Checking" reads as "checking"
        /// and falls to Other.
        /// </summary>
        internal static AccountCategory Classify(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return AccountCategory.Other;
            }

            string prefix = ExtractPrefix(name);
            return prefix switch
            {
                "chk" => AccountCategory.Checking,
                "sav" => AccountCategory.Savings,
                "hysa" => AccountCategory.HighYield,
                "inv" => AccountCategory.Investment,
                "ret" => AccountCategory.Retirement,
                "crd" => AccountCategory.CreditCard,
                "lns" => AccountCategory.Loan,
                _ => AccountCategory.Other,
            };
        }

        /// <summary>
        /// Collects letters from the trimmed name until the first non-letter and lowercases them
        /// without regard to culture. A name that starts with a digit or symbol gives an empty
        /// prefix, which Classify treats as Other.
        /// </summary>
        private static string ExtractPrefix(string name)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string input = name.Trim();

            foreach (char c in input)
            {
                if (!char.IsLetter(c))
                {
                    break;
                }

                sb.Append(char.ToLowerInvariant(c));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Lower numbers are paid first in the debt plan. Credit cards rank 0, loans 1 and every
        /// other category 2.
        /// </summary>
        internal static int CategoryPriority(AccountCategory c)
        {
            return c switch
            {
                AccountCategory.CreditCard => 0,
                AccountCategory.Loan => 1,
                _ => 2,
            };
        }

        /// <summary>
        /// Labels are used only in the debt plan. Any liability that is not a credit card or a loan
        /// gets the generic debt label.
        /// </summary>
        private static string CategoryLabel(AccountCategory c, bool isSpanish)
        {
            if (isSpanish)
            {
                return c switch
                {
                    AccountCategory.CreditCard => "Tarjeta (Crd)",
                    AccountCategory.Loan => "Préstamo (Lns)",
                    _ => "Deuda",
                };
            }

            return c switch
            {
                AccountCategory.CreditCard => "Credit Card (Crd)",
                AccountCategory.Loan => "Loan (Lns)",
                _ => "Debt",
            };
        }
    }
}
