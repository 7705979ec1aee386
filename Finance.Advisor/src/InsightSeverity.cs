/*
 * Three severity levels, numbered Info 0, Warning 1, Alert 2 by declaration order.
 */
namespace Finance.Advisor;

public enum InsightSeverity
{
    Info,
    Warning,
    Alert
}
