/*
 * Request and result shapes for flight edits. A lock pairs an id with a version, a swap names a
 * plan, two aircraft and a time window, and a revert lists field names. A result returns events,
 * flights and warnings. A warning's display texts are derived from its fields and kept out of
 * JSON.
 */
using System.Text.Json.Serialization;
using JalneTix.Wpf.Core.Formatting;

namespace JalneTix.Wpf.Core.Models;

public record FlightLock(long Id, int Version);

public class FlightSwapDto
{
    public long PlanId { get; set; }
    public long AircraftIdA { get; set; }
    public long AircraftIdB { get; set; }

    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime FromUtc { get; set; }

    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime ToUtc { get; set; }

    public string? Remark { get; set; }
}

public class FlightRevertDto
{
    public int Version { get; set; }

    public string[] Fields { get; set; } = Array.Empty<string>();
}

public partial class FlightEditResult
{
    public List<AircraftEvent> Events { get; set; } = new();

    public List<GanttFlight> Flights { get; set; } = new();

    public List<FlightEditWarning> Warnings { get; set; } = new();
}

public class FlightEditWarning
{
    public string Severity { get; set; } = "";
    public string Type { get; set; } = "";
    public string Tail { get; set; } = "";
    public List<long> FlightIds { get; set; } = new();
    public long? EventId { get; set; }
    public long AircraftId { get; set; }
    public string Message { get; set; } = "";
    public int GroundMinutes { get; set; }
    public int MinimumGroundMinutes { get; set; }

    [JsonIgnore]
    public string DisplayMessage => WarningMessagePresentation.Format(Message);

    /// <summary>
    /// Both ground-time strings are formatted only for TURNAROUND warnings. For every other Type
    /// they are empty, so those warnings show no durations.
    /// </summary>
    [JsonIgnore]
    public string GroundTime => Type == "TURNAROUND" ? Duration.Format(GroundMinutes) : "";

    [JsonIgnore]
    public string MinimumGroundTime => Type == "TURNAROUND" ? Duration.Format(MinimumGroundMinutes) : "";
}
