using System.Text.Json.Serialization;
using JalneTix.Wpf.Core.Formatting;

namespace JalneTix.Wpf.Core.Models;

/// <summary>Ad hoc flight create/edit body (see API-CONFIRMED.md §6.9-§6.10).</summary>
public class FlightAdHocDto
{
    public string AirlineCode { get; set; } = "";
    public string FlightDesignator { get; set; } = "";
    public string Stc { get; set; } = "";
    public string DepartureStation { get; set; } = "";
    public string ArrivalStation { get; set; } = "";
    public long? AircraftTypeId { get; set; }
    /// <summary>
    /// This is not nullable, so an unset aircraft is sent as 0.
    /// </summary>
    public long AircraftId { get; set; }
    public string FlightType { get; set; } = "";
    public string Status { get; set; } = "";
    /// <summary>Planning (operating) date.</summary>
    public string Date { get; set; } = "";
    public int LockVersion { get; set; }
    public string Remarks { get; set; } = "";
    public int BlockMinutes { get; set; }
    /// <summary>Per-aircraft-pool turnaround override (see api-ground-time-by-difference.md).</summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? GroundMinutesBefore { get; set; }
}

/// <summary>PATCH body for a regular flight: editable columns plus Note.</summary>
public class FlightUpdateDto
{
    /// <summary>Row data as returned by GET /flight-schedules/{id} (see API-CONFIRMED.md §6.5).
    /// The server validates it and prunes pattern overrides back to WeekDays.</summary>
    public FlightScheduleDto? Schedule { get; set; }

    /// <summary>Planning by difference (api-ground-time-by-difference.md): a PATCHed
    /// schedule always recalculates — discarding stored flight times — so the client
    /// sends the current GanttFlight.GroundMinutesBefore on every schedule save to
    /// preserve the turnaround value. Null on ad hoc edits.</summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? GroundMinutesBefore { get; set; }
}

/// <summary>Apply follow-up fields for flight apply responses.</summary>
public class FlightApplyResult : FlightEditResult
{
    public bool RebuildGenerated { get; set; }
    /// <summary>Added by the server for regular schedule deletion (see api-schedule-delete.md §8.2).</summary>
    public int FlightsRemoved { get; set; }
    /// <summary>Response to POST /flight-schedules/preview — the individual legs
    /// that would be generated; nothing is saved. See services/replanning.md §10.2.</summary>
    public List<ScheduledFlight>? Flights { get; set; }
}

/// <summary>Shared result envelope for flight create/edit/revise/apply/cancel (see API-CONFIRMED.md §6.9, §7.5-§7.7, EDIT-MODES.md §I).</summary>
public partial class FlightEditResult
{
    public long? ScheduleId { get; set; }
    public GanttFlight? Flight { get; set; }
    public List<PlanApplyResultLine> PlanUpdates { get; set; } = [];
    [JsonPropertyName("changeSetId")]
    public long ChangeSetId { get; set; }
}

/// <summary>Regular schedule change body: id plus column values from GET /flight-schedules/{id} (see API-CONFIRMED.md §6.4).</summary>
public class FlightEditDto
{
    public FlightScheduleDto Schedule { get; set; } = new();
}

/// <summary>Critical regular apply request used by Flight Editor Critical Edit.</summary>
public class FlightApplyDto
{
    public FlightScheduleDto Changes { get; set; } = new();
    /// <summary>
    /// This date marks where the changes take effect; null leaves the start unspecified.
    /// </summary>
    public DateOnly? ChangeRangeFrom { get; set; }
    public DateOnly? RemoveOverlapsFrom { get; set; }
    public DateOnly? RemoveOverlapsTo { get; set; }
    /// <summary>
    /// When this is true, RemoveOverlapsTo itself is not removed.
    /// </summary>
    public bool RemoveOverlapsEndExclusive { get; set; }
}

/// <summary>PUT body for cancel/reinstate/archive state edits.</summary>
public class FlightStateDto
{
    public bool Cancelled { get; set; }
    public string Status { get; set; } = "";
    /// <summary>Cancel-reason audit columns (api-flight-cancel-fields.md): StatusReason
    /// CANCELLED or OPERATIONAL, Remarks required when cancelled, Reason optional CRS
    /// reason; Username is the confirmed operator's login, CreatedBy may be blank.</summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? StatusReason { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Remarks { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Reason { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Username { get; set; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? CreatedBy { get; set; }
}

/// <summary>One line of per-plan rebuild feedback (see API-CONFIRMED.md §7.2).</summary>
public class PlanApplyResultLine
{
    public string PlanName { get; set; } = "";
    public bool Success { get; set; }
    public string? Message { get; set; }
}

/// <summary>One leg of a multi-leg ad hoc trip.</summary>
public class AdhocLegDto
{
    public long DepartureAirportId { get; set; }
    public long ArrivalAirportId { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime DepartureUtc { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime ArrivalUtc { get; set; }
}
