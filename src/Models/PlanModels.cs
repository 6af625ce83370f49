/*
 * Holds plan identity. Plan carries type, status, owner, base plan and promotion time. PlanDto is
 * the write body with only name, description and status, so Type is not set through it.
 */
namespace JalneTix.Wpf.Core.Models;

/// <summary>Reference data owner for MainPlan and simulation scenario identity.</summary>
public class Plan
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public string? Description { get; set; }
    public string Type { get; set; } = "MAIN";
    public string Status { get; set; } = "ACTIVE";
    public string? CreatedBy { get; set; }
    /// <summary>
    /// A simulation shows its owner after a dash and falls back to "unknown owner"; any other type
    /// shows only the name. It has no JsonIgnore, so it is serialised.
    /// </summary>
    public string PickerLabel => Type == "SIMULATION" ? $"{Name} — {CreatedBy ?? "unknown owner"}" : Name;
    public Plan? BasePlan { get; set; }
    public DateTime? PromotedDate { get; set; }
}

public class PlanDto
{
    public string Name { get; set; } = "";
    public string? Description { get; set; }
    public string Status { get; set; } = "ACTIVE";
}
