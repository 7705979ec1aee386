/*
 * Produces all user-facing advisor wording in English or Spanish: a period sentence, per-code
 * titles and messages, and overall summaries. MakeInsight is the only public way to reach the
 * private GetTitle and GetMessage; it pairs them for one InsightCode and forwards the caller's
 * positional args untouched, so each code's message dictates how many values the caller passes and
 * of what type. GetSummary is a separate lookup covering only the verdict codes. Every lookup
 * tests for Spanish once and treats any other value as English, while amounts, percentages and
 * dates follow the current culture, not the chosen language.
 */
using Finance.Core;
using System;

namespace Finance.Advisor
{
    /// <summary>
    /// Every method below compares against Spanish with == and takes the English path otherwise, so
    /// English and any other value, such as an out-of-range integer cast to this enum, produce
    /// English text. A further language would need its own test in each method; without one it
    /// falls to English with no error.
    /// </summary>
    public enum AdvisorLanguage { English, Spanish }

    // Advisor output is intentionally non-judgmental and supportive.
    // It also explains what changes mean and why they matter.
    internal static class Text
    {
        /// <summary>
        /// The lastSixMonthsApplied flag picks the wording for a trimmed window of the latest records; count,
        /// first and last describe that window, formatted with the current culture's short date.
        /// </summary>
        public static string FormatPeriod(AdvisorLanguage lang, DateTime first, DateTime last, int count, bool lastSixMonthsApplied)
        {
            // Spanish branch; both branches interpolate the same values in the same order, so
            // count, first and last appear identically in either language. Only the sentence
            // wording changes, and the dates still use the current culture, so a Spanish sentence
            // can carry dates in another culture's short format.
            if (lang == AdvisorLanguage.Spanish)
            {
                // Untrimmed case is a single sentence covering every record; for example count 14
                // with the flag false yields a sentence saying all 14 available records were
                // considered, from the first date to the last.
                if (!lastSixMonthsApplied)
                    return $"Este análisis considera todos tus {count} registros disponibles, desde {first:d} hasta {last:d}.";
                // Trimmed case appends a second sentence justifying the use of recent records;
                // count is printed exactly as passed and is not compared with six here.
                return $"Este análisis se apoya en tus {count} registros más recientes, desde {first:d} hasta {last:d}. " +
                       "Los registros recientes suelen reflejar mejor tu situación actual.";
            }

            // English fallback, reached for any language other than Spanish. A first date later
            // than last is neither reordered nor rejected; both are printed as given, and a count
            // of zero is printed as 0 records.
            if (!lastSixMonthsApplied)
                return $"This analysis considers all {count} available records, from {first:d} to {last:d}.";
            // Example: count 6 with the flag true yields "This analysis is based on your 6 most
            // recent records, from <first> to <last>." followed by the sentence on recent records,
            // joined by one space.
            return $"This analysis is based on your {count} most recent records, from {first:d} to {last:d}. " +
                   "Recent records usually reflect your current situation more accurately.";
        }

        /// <summary>
        /// Builds one insight from a code. Severity comes from the caller and is never inferred
        /// from the code, so the same code can be shown as Info, Warning or Alert. args is
        /// forwarded positionally to GetMessage. With no extra arguments, params supplies an empty
        /// array: that suits codes whose message reads no arguments, but any code that indexes args
        /// then throws IndexOutOfRangeException.
        /// </summary>
        public static FinancialInsight MakeInsight(InsightCode code, InsightSeverity severity, AdvisorLanguage lang, params object[] args)
        {
            // The title lookup ignores args and cannot throw. A code with no title case, including
            // the Final summary codes, still builds an insight with the generic title, so title
            // problems show up as wording, not exceptions.
            var title = GetTitle(code, lang);
            // Formatting happens here, eagerly, so a bad argument surfaces as an exception from
            // MakeInsight before any FinancialInsight exists. Casts such as (decimal)args[0] are
            // unboxing conversions, so a boxed int or double where a decimal is expected throws
            // InvalidCastException instead of converting.
            var message = GetMessage(code, lang, args);

            // Only title, message and severity are set; the code is not stored on the insight
            // here. Consumers such as BuildAdvisorRtf therefore see text and severity only and
            // cannot tell which code produced an entry.
            return new FinancialInsight
            {
                Title = title,
                Message = message,
                Severity = severity
            };
        }

        /// <summary>
        /// Returns a one-paragraph overall verdict for four codes: NotEnoughData and the three
        /// Final codes. Every other code yields an empty string; if that becomes a report's
        /// Summary, BuildAdvisorRtf's whitespace check leaves out the summary paragraph entirely.
        /// The Final codes have no title or message cases, so passed to MakeInsight they get only
        /// the generic title and message.
        /// </summary>
        public static string GetSummary(InsightCode code, AdvisorLanguage lang)
        {
            // Spanish verdicts; the covered codes match the English switch below. A code added to
            // one switch but not the other yields an empty summary in that language only, with no
            // error to reveal the gap.
            if (lang == AdvisorLanguage.Spanish)
            {
                return code switch
                {
                    InsightCode.NotEnoughData =>
                        "Todavía no hay suficientes registros para darte un análisis útil. Con 2–3 snapshots adicionales, el informe se vuelve mucho más personal.",

                    InsightCode.FinalAlert =>
                        "En general, aparecen señales que merecen atención prioritaria. " +
                        "La parte positiva: ya tienes claridad sobre dónde actuar. Con pasos pequeños y constantes, esto puede mejorar bastante.",

                    InsightCode.FinalWarning =>
                        "En general, tu situación se ve manejable, aunque hay áreas donde un ajuste puede darte más tranquilidad. " +
                        "Piensa en esto como una guía práctica, no como un juicio.",

                    InsightCode.FinalHealthy =>
                        "En general, tu situación financiera se ve sólida y bien encaminada. La clave ahora es mantener hábitos consistentes y seguir monitoreando tu progreso.",

                    _ => ""
                };
            }

            // English verdicts, reached for any non-Spanish language. Here the discard arm returns
            // an empty string rather than a placeholder sentence, unlike GetTitle and GetMessage,
            // whose defaults always produce visible generic text; callers can therefore test the
            // result for emptiness.
            return code switch
            {
                InsightCode.NotEnoughData =>
                    "There isn’t enough history yet to give you meaningful insights. Add 2–3 more snapshots and this report will become much more personal.",

                InsightCode.FinalAlert =>
                    "Overall, there are signs that deserve priority attention. The good part is: you now know where to focus. Small, consistent steps can make a real difference.",

                InsightCode.FinalWarning =>
                    "Overall, your situation looks manageable, with a few areas that could bring more peace of mind if adjusted. Think of this as practical guidance, not judgment.",

                InsightCode.FinalHealthy =>
                    "Overall, your financial situation looks solid and well-balanced. The key now is to keep consistent habits and continue monitoring your progress.",

                _ => ""
            };
        }

        /// <summary>
        /// Maps a code to the short heading that BuildAdvisorRtf prints in bold above the message.
        /// Both switches list the same codes; a missing arm falls to the default "Observación" or
        /// "Insight" heading rather than throwing, so an unhandled code still renders, only with a
        /// generic title.
        /// </summary>
        private static string GetTitle(InsightCode code, AdvisorLanguage lang)
        {
            // Spanish headings. Several contain accented letters, and CategoryLegend's heading
            // introduces the prefix list that its message spells out line by line; neither needs
            // escaping here, because escaping happens only when the RTF is built.
            if (lang == AdvisorLanguage.Spanish)
            {
                // Arms are grouped by topic (trend, volatility, growth pace, debt level, savings,
                // composition, investment, retirement, interest, debt plan, buffer and age). The
                // grouping is only visual: a switch expression matches constant patterns on value
                // alone, so reordering distinct constants changes nothing.
                return code switch
                {
                    InsightCode.NotEnoughData => "Necesitamos un poco más de información",
                    InsightCode.PositiveTrend => "Buen progreso",
                    InsightCode.NegativeTrend => "Bajón reciente",
                    InsightCode.StableTrend => "Estabilidad general",

                    InsightCode.HighVolatility => "Cambios frecuentes",
                    InsightCode.ModerateVolatility => "Variaciones moderadas",
                    InsightCode.StablePattern => "Patrón estable",

                    InsightCode.GrowthImproving => "Ritmo en mejora",
                    InsightCode.GrowthSlowing => "Ritmo más lento",
                    InsightCode.GrowthStable => "Ritmo estable",
                    InsightCode.GrowthNegative => "Impulso negativo",
                    InsightCode.GrowthIrregular => "Crecimiento irregular",

                    InsightCode.DebtFree => "Sin deudas",
                    InsightCode.ManageableDebt => "Deuda bajo control",
                    InsightCode.ElevatedDebt => "Deuda a vigilar",
                    InsightCode.HighDebt => "Atención con la deuda",

                    InsightCode.MonthlyDeficit => "Déficit mensual",
                    InsightCode.LowSavings => "Ahorro limitado",
                    InsightCode.ModerateSavings => "Ahorro razonable",
                    InsightCode.HealthySavings => "Ahorro saludable",

                    InsightCode.HighFixedExpenses => "Gastos fijos altos",
                    InsightCode.CategoryLegend => "Cómo interpreto tus cuentas (prefijos)",
                    InsightCode.BalanceOverview => "Foto rápida de tu situación",

                    InsightCode.InvestmentPresence => "Inversiones detectadas",
                    InsightCode.InvestmentVolatilityExpected => "Volatilidad esperable en inversiones",
                    InsightCode.InvestmentConcentration => "Concentración en inversiones",

                    InsightCode.RetirementPresence => "Ahorro para retiro detectado",
                    InsightCode.RetirementVolatilityExpected => "Volatilidad esperable en retiro",
                    InsightCode.RetirementConcentration => "Concentración en retiro",

                    InsightCode.InterestRateOptimization => "Aprovechar mejor los intereses",
                    InsightCode.InterestRateAlreadyGood => "Tus intereses ya están bien encaminados",
                    InsightCode.InterestRateMostlyZero => "Intereses: la mayoría de cuentas están en 0%",

                    InsightCode.DebtPriorityPlan => "Plan simple para reducir intereses",

                    InsightCode.LiquidityBuffer => "Colchón de liquidez",
                    InsightCode.AgeBasedGuidance => "Enfoque recomendado por etapa de vida",

                    _ => "Observación"
                };
            }

            // English headings, mirroring the Spanish switch case for case. The discard arm also
            // catches the Final codes, which exist only in GetSummary. Which heading appears
            // depends only on the code chosen by the caller, since this lookup itself never looks
            // at balances, rates or any other data.
            return code switch
            {
                InsightCode.NotEnoughData => "More data needed",
                InsightCode.PositiveTrend => "Good progress",
                InsightCode.NegativeTrend => "Recent setback",
                InsightCode.StableTrend => "Overall stability",

                InsightCode.HighVolatility => "Frequent ups and downs",
                InsightCode.ModerateVolatility => "Moderate fluctuations",
                InsightCode.StablePattern => "Stable pattern",

                InsightCode.GrowthImproving => "Improving momentum",
                InsightCode.GrowthSlowing => "Slower momentum",
                InsightCode.GrowthStable => "Stable momentum",
                InsightCode.GrowthNegative => "Negative momentum",
                InsightCode.GrowthIrregular => "Irregular growth",

                InsightCode.DebtFree => "Debt-free",
                InsightCode.ManageableDebt => "Debt under control",
                InsightCode.ElevatedDebt => "Debt worth watching",
                InsightCode.HighDebt => "Debt needs attention",

                InsightCode.MonthlyDeficit => "Monthly deficit",
                InsightCode.LowSavings => "Low savings",
                InsightCode.ModerateSavings => "Moderate savings",
                InsightCode.HealthySavings => "Healthy savings",

                InsightCode.HighFixedExpenses => "High fixed expenses",
                InsightCode.CategoryLegend => "How I interpret your account prefixes",
                InsightCode.BalanceOverview => "Quick snapshot",

                InsightCode.InvestmentPresence => "Investments detected",
                InsightCode.InvestmentVolatilityExpected => "Investment volatility is expected",
                InsightCode.InvestmentConcentration => "Investment concentration risk",

                InsightCode.RetirementPresence => "Retirement saving detected",
                InsightCode.RetirementVolatilityExpected => "Retirement volatility is expected",
                InsightCode.RetirementConcentration => "Retirement concentration risk",

                InsightCode.InterestRateOptimization => "Improve interest earnings",
                InsightCode.InterestRateAlreadyGood => "Your interest setup is on track",
                InsightCode.InterestRateMostlyZero => "Interest rates: most accounts are at 0%",

                InsightCode.DebtPriorityPlan => "Simple interest-reduction plan",

                InsightCode.LiquidityBuffer => "Liquidity buffer",
                InsightCode.AgeBasedGuidance => "Age-based focus",

                _ => "Insight"
            };
        }

        /// <summary>
        /// Builds the body text for a code from positional args. A switch expression evaluates only
        /// the matching arm, so codes without placeholders accept any args, even an empty array,
        /// while the rest need exact types at exact positions; uncast values such as counts and
        /// account names take any object. AgeBasedGuidance unboxes args[0] as int and casts args[1]
        /// to string, and only that band string picks the text: (28, "35to54") gives the second
        /// wording stating age 28, and any other band, including null, gives the third.
        /// </summary>
        private static string GetMessage(InsightCode code, AdvisorLanguage lang, object[] args)
        {
            // Currency uses the standard C format of the current culture, independent of lang:
            // 1234.5m prints as $1,234.50 under en-US but as 1.234,50 € under es-ES. The symbol
            // and separators in Spanish messages can therefore differ from the user's expectation
            // if the thread culture is not set accordingly.
            string money(decimal v) => v.ToString("C");
            // Per-month label for Spanish growth messages: the same C formatting as money plus a
            // literal "/mes" suffix. The suffix always comes last, so under es-ES 250m renders as
            // 250,00 €/mes, with the suffix after the symbol.
            string perMonthEs(decimal v) => $"{v:C}/mes";
            // English counterpart with "/month". These helpers only label a value and do no
            // arithmetic, so the caller must already have converted growth into a monthly amount;
            // an annual figure passed here would be printed per month unchanged.
            string perMonthEn(decimal v) => $"{v:C}/month";

            // Both language branches read the same positions for each code, so args is built once
            // whatever the language. PositiveTrend, NegativeTrend and MonthlyDeficit take one
            // decimal amount, and LiquidityBuffer a low then high decimal. HighVolatility,
            // ModerateVolatility and both VolatilityExpected codes take a decline count then a
            // period count, of any type. GrowthImproving, GrowthSlowing and GrowthStable take
            // earlier then recent monthly decimals. GrowthNegative prints only args[1] but still
            // needs two elements, because it indexes position 1. Multi-line messages use \r\n,
            // which BuildAdvisorRtf turns into one \par each.
            if (lang == AdvisorLanguage.Spanish)
            {
                // Percent arguments for the savings codes, HighFixedExpenses and the Presence and
                // Concentration codes are fractions shown with P0, so 0.184m prints as 18 percent.
                // Interest rates are already in percentage points, shown with 0.## and a literal
                // %, so 4.567m prints as 4.57. BalanceOverview takes seven decimals: assets, debt,
                // net worth, liquidity, HYSA, investments, retirement. InterestRateOptimization
                // takes two name and rate pairs, the spread, an amount, its yearly gain and a
                // checking buffer, and computes none of them. DebtPriorityPlan appends an optional
                // args[0] list, ending right after its heading when that is absent or null.
                return code switch
                {
                    InsightCode.NotEnoughData =>
                        "Para darte recomendaciones realmente útiles necesito un poco más de historial. " +
                        "Cuando tengas 2–3 snapshots adicionales, el reporte empezará a detectar patrones con más claridad.",

                    InsightCode.PositiveTrend =>
                        $"Tu patrimonio aumentó en {money((decimal)args[0])} durante el período analizado. Esto sugiere avances consistentes.",

                    InsightCode.NegativeTrend =>
                        $"Tu patrimonio disminuyó en {money((decimal)args[0])} durante el período analizado. Esto puede pasar; lo importante es detectar la causa y ajustar a tiempo.",

                    InsightCode.StableTrend =>
                        "Tu patrimonio se mantuvo bastante estable. La estabilidad también es valiosa: suele indicar control.",

                    InsightCode.HighVolatility =>
                        $"Se observan bajadas en {args[0]} de {args[1]} períodos. " +
                        "Esto sugiere cambios frecuentes. Puede ser normal si hay inversiones, pero vale la pena monitorearlo.",

                    InsightCode.ModerateVolatility =>
                        $"Hay algunas bajadas ({args[0]} de {args[1]} períodos). " +
                        "Puede ser normal, pero conviene observar si se repite.",

                    InsightCode.StablePattern =>
                        "Tu patrón luce bastante estable, con pocas caídas entre registros. Esto suele reflejar consistencia.",

                    InsightCode.GrowthIrregular =>
                        "En el tramo más reciente se ven cambios fuertes y desiguales. " +
                        "Antes de concluir ‘mejor o peor’, conviene confirmar con 1–2 registros más.",

                    InsightCode.GrowthImproving =>
                        $"Tu ritmo de crecimiento parece haber mejorado. Antes: {perMonthEs((decimal)args[0])}. Ahora: {perMonthEs((decimal)args[1])}. " +
                        "Si lo sostienes, es una señal muy positiva.",

                    InsightCode.GrowthSlowing =>
                        $"Tu patrimonio sigue creciendo, pero a un ritmo menor. Antes: {perMonthEs((decimal)args[0])}. Ahora: {perMonthEs((decimal)args[1])}. " +
                        "Esto puede ser estacional; el punto clave es evitar que se vuelva negativo.",

                    InsightCode.GrowthStable =>
                        $"El ritmo de crecimiento se ve relativamente estable. Antes: {perMonthEs((decimal)args[0])}. Ahora: {perMonthEs((decimal)args[1])}. " +
                        "La consistencia suele ser un gran aliado.",

                    InsightCode.GrowthNegative =>
                        "El ritmo reciente es débil o negativo (" + perMonthEs((decimal)args[1]) + "). " +
                        "Úsalo como señal para revisar gastos fijos, deuda y eventos puntuales recientes.",

                    InsightCode.DebtFree =>
                        "Actualmente no tienes deudas registradas. Esto te da mucha flexibilidad y tranquilidad financiera.",

                    InsightCode.ManageableDebt =>
                        "Tu nivel de deuda luce manejable respecto a tus activos. Mantener pagos consistentes suele ser suficiente.",

                    InsightCode.ElevatedDebt =>
                        "Tu deuda es algo elevada en relación con tus activos. Un plan (intereses altos primero) puede mejorar mucho esto.",

                    InsightCode.HighDebt =>
                        "Tu deuda es alta en relación con tus activos. Aquí ayuda priorizar tasas altas y evitar nuevos balances.",

                    InsightCode.MonthlyDeficit =>
                        "Tus gastos fijos superan tus ingresos en " + money((decimal)args[0]) + " al mes. " +
                        "Esto se puede mejorar: renegociar un fijo grande o aumentar ingresos suele tener el mayor impacto.",

                    InsightCode.LowSavings =>
                        $"Con base en ingresos vs gastos fijos, tu ahorro estimado ronda el {((decimal)args[0]):P0}. " +
                        "Intenta subirlo gradualmente (incluso +1–2%).",

                    InsightCode.ModerateSavings =>
                        $"Con base en ingresos vs gastos fijos, tu ahorro estimado ronda el {((decimal)args[0]):P0}. " +
                        "Es un buen punto medio; pequeños ajustes pueden acelerar metas.",

                    InsightCode.HealthySavings =>
                        $"Con base en ingresos vs gastos fijos, tu ahorro estimado ronda el {((decimal)args[0]):P0}. " +
                        "Eso es excelente: sostenerlo es una gran decisión a largo plazo.",

                    InsightCode.HighFixedExpenses =>
                        $"Tus gastos fijos consumen aproximadamente el {((decimal)args[0]):P0} de tu ingreso. " +
                        "Reducir esto aunque sea un poco suele mejorar tu libertad financiera rápido.",

                    InsightCode.CategoryLegend =>
                        "Convención usada por prefijos (no distingue mayúsculas/minúsculas):\r\n" +
                        "• Chk = checking (operativa)\r\n" +
                        "• Sav = savings (ahorro)\r\n" +
                        "• Hysa = high-yield savings (ahorro con interés)\r\n" +
                        "• Inv = inversiones (volatilidad esperable)\r\n" +
                        "• Ret = retiro (largo plazo)\r\n" +
                        "• Crd = tarjetas (deuda revolving)\r\n" +
                        "• Lns = préstamos (deuda por cuotas)\r\n" +
                        "Esto permite sugerencias más realistas (por ejemplo, no vaciar la cuenta operativa).",

                    InsightCode.BalanceOverview =>
                        $"Activos: {money((decimal)args[0])}. Deudas: {money((decimal)args[1])}. Patrimonio neto: {money((decimal)args[2])}.\r\n" +
                        $"Liquidez (Chk+Sav): {money((decimal)args[3])}. HYSA: {money((decimal)args[4])}. Inversiones (Inv): {money((decimal)args[5])}. Retiro (Ret): {money((decimal)args[6])}.",

                    InsightCode.InvestmentPresence =>
                        $"Detecté {args[0]} cuenta(s) de inversión (Inv). Aproximadamente el {((decimal)args[1]):P0} de tus activos está en inversiones. " +
                        "Es normal que esto suba y baje: la clave es tener un plan y horizonte de tiempo.",

                    InsightCode.InvestmentVolatilityExpected =>
                        $"Tus inversiones muestran bajadas en {args[0]} de {args[1]} períodos. " +
                        "En inversiones esto puede ser normal (volatilidad). Evita decisiones impulsivas: plan + constancia suelen ganar.",

                    InsightCode.InvestmentConcentration =>
                        $"Una sola inversión ({args[0]}) concentra cerca del {((decimal)args[1]):P0} de tu total invertido. " +
                        "Si no es intencional, diversificar puede reducir el riesgo de sorpresas.",

                    InsightCode.RetirementPresence =>
                        $"Detecté {args[0]} cuenta(s) de retiro (Ret). Aproximadamente el {((decimal)args[1]):P0} de tus activos está en retiro. " +
                        "Normalmente es dinero de largo plazo: conviene evitar usarlo como liquidez del día a día.",

                    InsightCode.RetirementVolatilityExpected =>
                        $"Tus cuentas de retiro muestran bajadas en {args[0]} de {args[1]} períodos. " +
                        "Esto puede ocurrir por movimientos de mercado. Si el horizonte es largo, la consistencia suele ser más importante que el ‘timing’.",

                    InsightCode.RetirementConcentration =>
                        $"Una sola cuenta de retiro ({args[0]}) concentra cerca del {((decimal)args[1]):P0} del total de retiro. " +
                        "Si no es intencional, revisar diversificación puede ayudarte a sentir más control.",

                    InsightCode.InterestRateMostlyZero =>
                        "La mayoría de tus cuentas líquidas están en 0% de interés. Si tienes opción, usar al menos una HYSA puede mejorar el rendimiento del efectivo sin complicarte.",

                    InsightCode.InterestRateAlreadyGood =>
                        $"Tu mejor cuenta por tasa ahora mismo es '{args[0]}' (~{((decimal)args[1]):0.##}%). " +
                        "La diferencia con otras cuentas parece pequeña: lo importante es mantener el excedente donde rinda.",

                    InsightCode.InterestRateOptimization =>
                        $"Oportunidad de intereses: '{args[0]}' (~{((decimal)args[1]):0.##}%) vs '{args[2]}' (~{((decimal)args[3]):0.##}%). " +
                        $"Diferencia: ~{((decimal)args[4]):0.##} puntos.\r\n" +
                        $"Ejemplo: si movieras {money((decimal)args[5])} hacia la cuenta con mayor tasa, el beneficio anual estimado sería ~{money((decimal)args[6])}.\r\n" +
                        $"Sugerencia prudente: deja un ‘colchón operativo’ en checking de aprox. {money((decimal)args[7])} para pagos y evita sobregiros; pon el excedente donde rinda más.",

                    InsightCode.DebtPriorityPlan =>
                        "Para pagar menos intereses, una estrategia simple es:\r\n" +
                        "1) Mantener pagos mínimos en todas.\r\n" +
                        "2) Dirigir el extra a la deuda #1 (tarjetas y/o mayor tasa).\r\n" +
                        "3) Al liquidarla, pasar ese pago extra a la siguiente.\r\n\r\n" +
                        "Prioridad sugerida:\r\n" +
                        ((args.Length > 0 ? args[0]?.ToString() : "") ?? ""),

                    InsightCode.LiquidityBuffer =>
                        $"Guía práctica: 3–6 meses de gastos fijos como colchón de liquidez: {money((decimal)args[0])} a {money((decimal)args[1])}. " +
                        "Si lo mantienes en HYSA, suele dar buen balance entre acceso y rendimiento.",

                    InsightCode.AgeBasedGuidance =>
                        ""
                        + ((int)args[0] switch
                        {
                            var age when ((string)args[1]) == "Under35" =>
                                $"Con {age} años, suele rendir enfocarse en: fondo de emergencia + hábitos de ahorro + inversión con horizonte largo. " +
                                "Si tienes deuda cara, reducirla también puede dar un ‘retorno’ muy fuerte.",
                            var age when ((string)args[1]) == "35to54" =>
                                $"Con {age} años, suele funcionar bien: estabilizar gastos fijos, invertir de forma consistente y reducir deudas de mayor interés. " +
                                "La consistencia normalmente gana a intentar adivinar el mercado.",
                            var age =>
                                $"Con {age} años, muchas personas priorizan estabilidad: liquidez adecuada y un nivel de riesgo que te deje dormir tranquilo. " +
                                "No es dejar de invertir: es ajustar el riesgo a tu etapa y objetivos."
                        }),

                    _ => "Observación general."
                };
            }

            // English
            return code switch
            {
                InsightCode.NotEnoughData =>
                    "To give you genuinely useful guidance, I need a bit more history. Once you add 2–3 more snapshots, the report will spot patterns more confidently.",

                InsightCode.PositiveTrend =>
                    $"Your net worth increased by {money((decimal)args[0])} over the analyzed period. That’s a very positive signal—keep the consistency.",

                InsightCode.NegativeTrend =>
                    $"Your net worth decreased by {money((decimal)args[0])} over the analyzed period. This can happen; the useful next step is identifying the driver and adjusting early.",

                InsightCode.StableTrend =>
                    "Your net worth stayed fairly stable. Stability is valuable—it often means control and predictability.",

                InsightCode.HighVolatility =>
                    $"There were declines in {args[0]} out of {args[1]} periods. " +
                    "That suggests frequent ups and downs. This can be normal with investments, but it’s worth monitoring.",

                InsightCode.ModerateVolatility =>
                    $"There were some declines ({args[0]} out of {args[1]} periods). " +
                    "This can be normal—just keep an eye on it.",

                InsightCode.StablePattern =>
                    "Your pattern looks relatively stable with few declines between records. That often reflects consistent habits.",

                InsightCode.GrowthIrregular =>
                    "Recent changes show strong, uneven swings. Before calling it faster or slower, it’s better to confirm with 1–2 more records.",

                InsightCode.GrowthImproving =>
                    $"Your growth momentum seems to be improving. Earlier: {perMonthEn((decimal)args[0])}. Recent: {perMonthEn((decimal)args[1])}. " +
                    "If you sustain it, that’s a great direction.",

                InsightCode.GrowthSlowing =>
                    $"Your net worth is still growing, but at a slower pace. Earlier: {perMonthEn((decimal)args[0])}. Recent: {perMonthEn((decimal)args[1])}. " +
                    "This can be seasonal—the key is preventing it from turning negative.",

                InsightCode.GrowthStable =>
                    $"Your growth pace looks fairly consistent. Earlier: {perMonthEn((decimal)args[0])}. Recent: {perMonthEn((decimal)args[1])}. " +
                    "Consistency is a strong ally.",

                InsightCode.GrowthNegative =>
                    "Recent momentum is weak or negative (" + perMonthEn((decimal)args[1]) + "). " +
                    "Use this as a signal to review fixed expenses, debt, and any one-time events.",

                InsightCode.DebtFree =>
                    "You currently have no recorded debt. That gives you strong flexibility and peace of mind.",

                InsightCode.ManageableDebt =>
                    "Your debt level looks manageable relative to your assets. Consistent payments usually keep you in a good zone.",

                InsightCode.ElevatedDebt =>
                    "Your debt is somewhat elevated compared to your assets. A simple plan (high-interest first) can improve this meaningfully.",

                InsightCode.HighDebt =>
                    "Your debt is high relative to your assets. Prioritizing high-rate balances and avoiding new debt can help most.",

                InsightCode.MonthlyDeficit =>
                    "Your fixed expenses exceed your income by " + money((decimal)args[0]) + " per month. " +
                    "This can improve—renegotiating a major fixed cost or increasing income often has the biggest impact.",

                InsightCode.LowSavings =>
                    $"Based on income vs fixed expenses, your estimated savings rate is about {((decimal)args[0]):P0}. " +
                    "Try improving it gradually (even +1–2%).",

                InsightCode.ModerateSavings =>
                    $"Based on income vs fixed expenses, your estimated savings rate is about {((decimal)args[0]):P0}. " +
                    "That’s a solid middle ground—small optimizations can accelerate goals.",

                InsightCode.HealthySavings =>
                    $"Based on income vs fixed expenses, your estimated savings rate is about {((decimal)args[0]):P0}. " +
                    "That’s excellent—maintaining it is one of the strongest long-term moves.",

                InsightCode.HighFixedExpenses =>
                    $"Your fixed expenses consume about {((decimal)args[0]):P0} of your income. " +
                    "Reducing this even slightly often improves resilience quickly.",

                InsightCode.CategoryLegend =>
                    "Prefix convention used (case-insensitive):\r\n" +
                    "• Chk = checking (operating)\r\n" +
                    "• Sav = savings\r\n" +
                    "• Hysa = high-yield savings\r\n" +
                    "• Inv = investments (volatility expected)\r\n" +
                    "• Ret = retirement (long-term)\r\n" +
                    "• Crd = credit cards (revolving debt)\r\n" +
                    "• Lns = loans (installment debt)\r\n" +
                    "This helps the report suggest realistic actions (for example, not draining your operating account).",

                InsightCode.BalanceOverview =>
                    $"Assets: {money((decimal)args[0])}. Debt: {money((decimal)args[1])}. Net worth: {money((decimal)args[2])}.\r\n" +
                    $"Liquidity (Chk+Sav): {money((decimal)args[3])}. HYSA: {money((decimal)args[4])}. Investments (Inv): {money((decimal)args[5])}. Retirement (Ret): {money((decimal)args[6])}.",

                InsightCode.InvestmentPresence =>
                    $"I detected {args[0]} investment account(s) (Inv). About {((decimal)args[1]):P0} of your assets are invested. " +
                    "Ups and downs can be normal—having a plan and time horizon helps most.",

                InsightCode.InvestmentVolatilityExpected =>
                    $"Your investments declined in {args[0]} out of {args[1]} periods. " +
                    "That can be normal (volatility). A plan + consistency usually beats impulsive moves.",

                InsightCode.InvestmentConcentration =>
                    $"One investment account ({args[0]}) holds about {((decimal)args[1]):P0} of your invested total. " +
                    "If that’s not intentional, diversification can reduce surprise risk.",

                InsightCode.RetirementPresence =>
                    $"I detected {args[0]} retirement account(s) (Ret). About {((decimal)args[1]):P0} of your assets are in retirement buckets. " +
                    "This is typically long-term money—try not to treat it as day-to-day liquidity.",

                InsightCode.RetirementVolatilityExpected =>
                    $"Your retirement accounts declined in {args[0]} out of {args[1]} periods. " +
                    "Market movement can cause this. With a long horizon, consistency often matters more than timing.",

                InsightCode.RetirementConcentration =>
                    $"One retirement account ({args[0]}) holds about {((decimal)args[1]):P0} of your retirement total. " +
                    "If that’s not intentional, reviewing diversification can help you feel more in control.",

                InsightCode.InterestRateMostlyZero =>
                    "Most of your liquid accounts earn 0% interest. If available, using at least one HYSA can improve cash returns without added complexity.",

                InsightCode.InterestRateAlreadyGood =>
                    $"Your best-rate cash account right now is '{args[0]}' (~{((decimal)args[1]):0.##}%). " +
                    "The spread looks small, so you’re already in a good place—keep the habit of letting excess cash earn.",

                InsightCode.InterestRateOptimization =>
                    $"Interest opportunity: '{args[0]}' (~{((decimal)args[1]):0.##}%) vs '{args[2]}' (~{((decimal)args[3]):0.##}%). " +
                    $"Spread: ~{((decimal)args[4]):0.##} points.\r\n" +
                    $"Example: moving {money((decimal)args[5])} could add about {money((decimal)args[6])}/year.\r\n" +
                    $"Practical suggestion: keep an operating buffer in checking of about {money((decimal)args[7])} for bills, and let the excess earn more.",

                InsightCode.DebtPriorityPlan =>
                    "A simple way to reduce interest costs:\r\n" +
                    "1) Keep minimum payments on all.\r\n" +
                    "2) Send extra money to #1 (credit cards and/or highest rate first).\r\n" +
                    "3) Once it’s paid off, roll that extra payment into the next.\r\n\r\n" +
                    "Suggested priority:\r\n" +
                    ((args.Length > 0 ? args[0]?.ToString() : "") ?? ""),

                InsightCode.LiquidityBuffer =>
                    $"A practical guideline is 3–6 months of fixed expenses as a liquidity buffer: {money((decimal)args[0])} to {money((decimal)args[1])}. " +
                    "Keeping that buffer in a HYSA often balances access and yield.",

                InsightCode.AgeBasedGuidance =>
                    ""
                    + ((int)args[0] switch
                    {
                        var age when ((string)args[1]) == "Under35" =>
                            $"At age {age}, strong priorities often are: emergency fund + saving habits + long-horizon investing. " +
                            "If you have expensive debt, paying it down can be a powerful ‘return’.",
                        var age when ((string)args[1]) == "35to54" =>
                            $"At age {age}, a balanced approach often works well: stabilize fixed costs, invest consistently, and reduce high-interest debt. " +
                            "Consistency usually beats timing markets.",
                        var age =>
                            $"At age {age}, many people prioritize stability: adequate liquidity and a risk level that supports peace of mind. " +
                            "That’s not ‘stop investing’—it’s adjusting risk to your stage and goals."
                    }),

                _ => "General observation."
            };
        }
    }
}
