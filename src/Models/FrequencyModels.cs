/*
 * Holds frequency reference data. Frequency is the stored record with id, status and audit dates.
 * FrequencyDto is the writable subset of name, count, unit and status.
 */
namespace JalneTix.Wpf.Core.Models;

/// <summary>Reference data owner for schedule, event, Gantt and browser frequency labels.</summary>
public class Frequency
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public int Count { get; set; }
    public string Unit { get; set; } = string.Empty;
    public string Status { get; set; } = "ACTIVE";
    public DateTimeOffset? CreationDate { get; set; }
    public DateTimeOffset? ModificationDate { get; set; }
}

/// <summary>
/// Carries no id or audit dates; Status defaults to ACTIVE here too.
/// </summary>
public class FrequencyDto
{
    public string Name { get; set; } = string.Empty;
    public int Count { get; set; }
    public string Unit { get; set; } = string.Empty;
    public string Status { get; set; } = "ACTIVE";
}
