/*
 * Request and response for splitting a schedule. The request gives a version, a date range,
 * weekdays, optional DST policy and changes; the result returns the resulting segments and the new
 * schedule id.
 */
using System.Text.Json.Serialization;

namespace JalneTix.Wpf.Core.Models;

public class ScheduleSplitDto
{
    public int Version { get; set; }
    public DateOnly From { get; set; }
    public DateOnly To { get; set; }
    public WeekDays WeekDays { get; set; }
    /// <summary>
    /// Left out of the JSON when null.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? DstPolicy { get; set; }
    public FlightScheduleDto? Changes { get; set; }
}

public class ScheduleSplitResult
{
    public List<FlightSchedule> Segments { get; set; } = [];
    public List<long>? DstScheduleIds { get; set; }
    public long NewScheduleId { get; set; }
    public int? OverridesDiscarded { get; set; }
}
