/*
 * Models the Gantt chart payload: a UTC window and a plan, groups of rows per aircraft type, and a
 * list of unassigned flights. Each row is one aircraft with its flights and aircraft events.
 * GanttFlight carries UTC and local times, override flags, the planning-by-difference turnaround
 * input and its violation list. IsCancelLine on GanttRow is the only JsonIgnore member here, so it
 * is false after deserialisation and only client code sets it.
 */
using System.Text.Json.Serialization;
using JalneTix.Wpf.Core.Formatting;

namespace JalneTix.Wpf.Core.Models;

public class GanttData
{
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime FromUtc { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime ToUtc { get; set; }
    public PlanRef Plan { get; set; } = new();
    public List<GanttGroup> Groups { get; set; } = [];
    /// <summary>
    /// Flights kept outside every group row.
    /// </summary>
    public List<GanttFlight> Unassigned { get; set; } = [];
}

public class GanttGroup
{
    public long AircraftTypeId { get; set; }
    public string AircraftTypeName { get; set; } = "";
    public string? IataCode { get; set; }
    public string? IcaoCode { get; set; }
    public List<GanttRow> Rows { get; set; } = [];
}

public class GanttRow
{
    /// <summary>Middle lane of a three-line cancelled flight — never serialised.</summary>
    [JsonIgnore]
    public bool IsCancelLine { get; set; }

    public long AircraftId { get; set; }
    public int Seq { get; set; }
    public string Tail { get; set; } = "";
    public string? Registration { get; set; }
    public long AirlineId { get; set; }
    public string AirlineCode { get; set; } = "";
    public bool Spare { get; set; }
    /// <summary>Row has no row-specific validity window (missing or covers the Gantt range).</summary>
    public bool InServiceWholeWindow { get; set; }
    /// <summary>
    /// Nullable, so either end of the row's window can be open; these dates only narrow the row
    /// when InServiceWholeWindow is false.
    /// </summary>
    public DateOnly? ValidFrom { get; set; }
    public DateOnly? ValidTo { get; set; }
    public bool HasNotes { get; set; }
    public bool HasProblems { get; set; }
    public List<GanttFlight> Flights { get; set; } = [];
    public List<AircraftEvent> Events { get; set; } = [];
}

public class GanttFlight
{
    public long Id { get; set; }
    /// <summary>
    /// Nullable, so a flight may have no schedule behind it.
    /// </summary>
    public long? ScheduleId { get; set; }
    public int LockVersion { get; set; }
    public int? LegNo { get; set; }
    public string AirlineCode { get; set; } = "";
    public string FlightDesignator { get; set; } = "";
    public string Stc { get; set; } = "";
    public string DepartureStation { get; set; } = "";
    public string ArrivalStation { get; set; } = "";
    public DateOnly? OperatingDate { get; set; }
    public long? AircraftId { get; set; }
    public long? AircraftTypeId { get; set; }
    public string? Tail { get; set; }
    public string Version { get; set; } = "";
    /// <summary>
    /// Each of the four times goes through LocalDateTimeJsonConverter, both the UTC pair and the
    /// local pair.
    /// </summary>
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime DepartureUtc { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime ArrivalUtc { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime DepartureLocal { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime ArrivalLocal { get; set; }
    public int BlockMinutes { get; set; }
    public string Status { get; set; } = "";
    /// <summary>
    /// Kept separately from the Status text; FlightStateDto also sends both.
    /// </summary>
    public bool Cancelled { get; set; }
    /// <summary>Aircraft row chosen by the planner; excluded from auto-assignment.</summary>
    public bool TailLocked { get; set; }
    /// <summary>Stored times are a one-off planning baseline (see api-schedule-times-and-editing.md §6).</summary>
    public bool TimeOverride { get; set; }
    public bool EquipmentOverride { get; set; }
    public string? FlightType { get; set; }
    public bool FlightTypeOverride { get; set; }
    public string? Remark { get; set; }
    public string? Colour { get; set; }
    public bool Adhoc { get; set; }
    /// <summary>Stored planning-by-difference input, null = inherit the aircraft-family turnaround (api-ground-time-by-difference.md).</summary>
    public int? GroundMinutesBefore { get; set; }
    /// <summary>
    /// Defaults to an empty list rather than null, so a flight with no problems needs no null
    /// check.
    /// </summary>
    public List<string> Violations { get; set; } = [];
}
