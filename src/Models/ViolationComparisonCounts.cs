/*
 * Compares violation counts for a base and a plan over the same window. It gives a signed total
 * difference and per-rule and per-severity rows built from the keys of both sides. The rows are
 * recomputed on each read and are not serialized.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Serialization;

namespace JalneTix.Wpf.Core.Models;

public partial class ViolationComparison
{
    public System.DateTime FromUtc { get; set; }
    public System.DateTime ToUtc { get; set; }
    public ViolationComparisonCounts Base { get; set; } = new();
    public ViolationComparisonCounts Plan { get; set; } = new();

    [JsonIgnore]
    public string TotalDifference => ComparisonCountRow.FormatDifference(Plan.Total - Base.Total);

    [JsonIgnore]
    public List<ComparisonCountRow> Rules => Compare(Base.ByRule, Plan.ByRule);

    [JsonIgnore]
    public List<ComparisonCountRow> Severities => Compare(Base.BySeverity, Plan.BySeverity);

    /// <summary>
    /// A key that appears on only one side counts as 0 on the other. Ordinal union and sort give a
    /// stable order. For example, base {A:2} and plan {B:1} give rows A 2→0 (-2) and B 0→1 (+1).
    /// </summary>
    static List<ComparisonCountRow> Compare(Dictionary<string, int> basis, Dictionary<string, int> plan) => basis.Keys
        .Union(plan.Keys, System.StringComparer.Ordinal)
        .Order(System.StringComparer.Ordinal)
        .Select(name => new ComparisonCountRow(name,
            basis.GetValueOrDefault(name),
            plan.GetValueOrDefault(name)))
        .ToList();
}

public record ComparisonCountRow(string Name, int Base, int Plan)
{
    public int Difference => Plan - Base;
    public string DifferenceDisplay => FormatDifference(Difference);

    /// <summary>
    /// The three-section format signs nonzero values and leaves zero bare: 3 gives "+3", -2 gives
    /// "-2", and 0 gives "0".
    /// </summary>
    public static string FormatDifference(int difference) =>
        difference.ToString("+0;-0;0", CultureInfo.InvariantCulture);
}

public class ViolationComparisonCounts
{
    public int Total { get; set; }
    public Dictionary<string, int> ByRule { get; set; } = new();
    public Dictionary<string, int> BySeverity { get; set; } = new();
}
