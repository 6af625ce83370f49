namespace JalneTix.Wpf.Core.Models;

/// <summary>
/// Promotion-blocking problem deltas (see api-schedule-promote.md §3).
/// Overlaps cover aircraft-to-aircraft and aircraft-to-occupied-event collisions.
/// </summary>
public partial class ViolationComparison
{
    /// <summary>
    /// Only Introduced items block promotion; Resolved and Unchanged are context.
    /// </summary>
    public List<ViolationDifference> Introduced { get; set; } = [];
    public List<ViolationDifference> Resolved { get; set; } = [];
    public List<ViolationDifference> Unchanged { get; set; } = [];
}

public class ViolationDifference
{
    /// <summary>MainPlan key: Flight:{id} or Event:{id} involved in the problem.</summary>
    public string BaseKey { get; set; } = "";

    /// <summary>Selected-plan key: Flight:{id} or Event:{id} involved in the problem.</summary>
    public string PlanKey { get; set; } = "";
}
