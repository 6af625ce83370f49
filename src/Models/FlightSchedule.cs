/*
 * Flight schedules as carried in JSON. FlightSchedule embeds related objects whole, while
 * FlightScheduleDto and FlightScheduleLegDto refer to them by id and make almost every field
 * optional. Legs store clock times as TimeOnly alongside a day count, whereas ScheduledFlight
 * holds full departure and arrival date-times. Several string fields hold codes with defaults such
 * as "ACTIVE", "LOCAL", "DOMESTIC" and "PENDING".
 */
using System.Text.Json.Serialization;
using JalneTix.Wpf.Core.Formatting;

namespace JalneTix.Wpf.Core.Models;

public class FlightSchedule
{
    public long Id { get; set; }

    public Plan? Plan { get; set; }

    /// <summary>
    /// Falls back to 0 when Plan is null. JsonIgnore keeps this value out of JSON, so only the
    /// embedded Plan is serialized.
    /// </summary>
    [JsonIgnore]
    public long PlanId => Plan?.Id ?? 0;

    public Period? Period { get; set; }

    public Frequency? Frequency { get; set; }

    /// <summary>
    /// Unlike in the DTO, both bounds are non-nullable here, so a value missing from the JSON reads
    /// as DateTime.MinValue.
    /// </summary>
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime Effective { get; set; }

    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime Discontinue { get; set; }

    public Airline? Airline { get; set; }

    public string FlightDesignator { get; set; } = "";

    public string TimeMode { get; set; } = "LOCAL";

    public List<FlightScheduleLeg> FlightScheduleLegs { get; set; } = new();

    /// <summary>
    /// Starts as a fresh WeekDays with every day false.
    /// </summary>
    public WeekDays WeekDays { get; set; } = new();

    public OperationType? OperationType { get; set; }

    public string FlightType { get; set; } = "DOMESTIC";

    public AircraftTypeVersion? AircraftTypeVersion { get; set; }

    public Aircraft? Aircraft { get; set; }

    public string ApprovalStatus { get; set; } = "PENDING";

    public Airline? NextFlightAirline { get; set; }

    public string? NextFlightDesignator { get; set; }

    /// <summary>
    /// Joins the airline's IATA code and the designator with a space, then trims. For example, "XY"
    /// and "123" give "XY 123". With no airline the null concatenates as empty, so " 123" trims to
    /// "123".
    /// </summary>
    [JsonIgnore]
    public string FlightCode => (Airline?.IataCode + " " + FlightDesignator).Trim();

    public bool IsBuilt { get; set; }

    public int Version { get; set; }

    public string Status { get; set; } = "ACTIVE";

    public DateTimeOffset? CreationDate { get; set; }

    public DateTimeOffset? ModificationDate { get; set; }

    public long? BaseScheduleId { get; set; }

    public long? SplitFromId { get; set; }

    public List<long>? DstScheduleIds { get; set; }
}

/// <summary>
/// Properties marked WhenWritingNull are left out of the JSON when null; other null properties
/// follow the serializer's settings.
/// </summary>
public class FlightScheduleDto
{
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public long? PlanId { get; set; }

    public string? TimeMode { get; set; }

    public long? PeriodId { get; set; }

    public long? FrequencyId { get; set; }

    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime? Effective { get; set; }

    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime? Discontinue { get; set; }

    public long? AirlineId { get; set; }

    public string? FlightDesignator { get; set; }

    public List<FlightScheduleLegDto>? FlightScheduleLegs { get; set; }

    public WeekDays? WeekDays { get; set; }

    public long? OperationTypeId { get; set; }

    public string? FlightType { get; set; }

    public long? AircraftTypeVersionId { get; set; }

    public long? AircraftId { get; set; }

    public long? NextFlightAirlineId { get; set; }

    public string? NextFlightDesignator { get; set; }

    public string? ApprovalStatus { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? ClearPeriod { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? ClearAircraft { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? ClearNextFlight { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? ClearOperationType { get; set; }

    /// <summary>
    /// Nullable here, so a request may leave Version unset, whereas FlightSchedule always carries
    /// an int.
    /// </summary>
    public int? Version { get; set; }

    public string? Status { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? DstPolicy { get; set; }
}

public class FlightScheduleLeg
{
    public long Id { get; set; }
    public int LegNo { get; set; }
    public Airport? DepartureAirport { get; set; }
    public Airport? ArrivalAirport { get; set; }

    /// <summary>
    /// TimeOnly holds no date, so the day count is kept in PlusDay rather than in the times.
    /// </summary>
    [JsonConverter(typeof(ClockTimeJsonConverter))]
    public TimeOnly DepartureTime { get; set; }

    [JsonConverter(typeof(ClockTimeJsonConverter))]
    public TimeOnly ArrivalTime { get; set; }

    public int PlusDay { get; set; }

    public string? DepartureTerminal { get; set; }

    public string? ArrivalTerminal { get; set; }

    public string Stc { get; set; } = "";

    public int Version { get; set; }

    public string Status { get; set; } = "ACTIVE";
}

/// <summary>
/// Names airports by id and makes Stc and Version optional. Status still defaults to "ACTIVE", so
/// it is written even when the caller never sets it.
/// </summary>
public class FlightScheduleLegDto
{
    public int LegNo { get; set; }
    public long? DepartureAirportId { get; set; }
    public long? ArrivalAirportId { get; set; }

    [JsonConverter(typeof(ClockTimeJsonConverter))]
    public TimeOnly DepartureTime { get; set; }

    [JsonConverter(typeof(ClockTimeJsonConverter))]
    public TimeOnly ArrivalTime { get; set; }

    public int PlusDay { get; set; }

    public string? DepartureTerminal { get; set; }

    public string? ArrivalTerminal { get; set; }

    public string? Stc { get; set; }

    public int? Version { get; set; }

    public string Status { get; set; } = "ACTIVE";
}

/// <summary>
/// Unlike a leg, times here are full DateTime values. PlanId and FlightScheduleId are plain ids
/// rather than embedded objects, and LegNo and OperatingDate may be null.
/// </summary>
public class ScheduledFlight
{
    public long Id { get; set; }

    public long PlanId { get; set; }

    public long FlightScheduleId { get; set; }

    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime DepartureDateTime { get; set; }

    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime ArrivalDateTime { get; set; }

    public string FlightDesignator { get; set; } = "";

    public Airport? DepartureAirport { get; set; }

    public Airport? ArrivalAirport { get; set; }

    public string? DepartureTerminal { get; set; }

    public string? ArrivalTerminal { get; set; }

    public Airline? Airline { get; set; }

    public AircraftTypeVersion? AircraftTypeVersion { get; set; }

    public Aircraft? Aircraft { get; set; }

    public string? Stc { get; set; }

    public string Status { get; set; } = "ACTIVE";

    public string? ApprovalStatus { get; set; }

    public int? LegNo { get; set; }

    public DateOnly? OperatingDate { get; set; }
}

/// <summary>
/// One flag per weekday; all default to false.
/// </summary>
public class WeekDays
{
    public bool Mon { get; set; }
    public bool Tue { get; set; }
    public bool Wed { get; set; }
    public bool Thu { get; set; }
    public bool Fri { get; set; }
    public bool Sat { get; set; }
    public bool Sun { get; set; }
}
