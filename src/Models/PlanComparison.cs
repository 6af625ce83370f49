/*
 * Describes a plan compared against its base plan: summary counts, schedule, event and ad hoc
 * flight differences, and violation changes. The base-side counts for the three kinds decide
 * HasBaseChanges. PromotionUnavailableReason combines that with the plan types and the server's
 * Promotable flag to explain a blocked promotion. FieldDifference reformats known UTC and calendar
 * fields and passes other values through.
 */
using System.Text.Json.Serialization;
using JalneTix.Wpf.Core.Formatting;

namespace JalneTix.Wpf.Core.Models;

public class PlanComparison
{
    public DateTime ComparedAtUtc { get; set; }
    public PlanRef Plan { get; set; } = new();
    public PlanRef BasePlan { get; set; } = new();
    public ComparisonSummary Summary { get; set; } = new();
    public List<ScheduleDifference> Schedules { get; set; } = [];
    public List<EventDifference> Events { get; set; } = [];
    public List<AdhocFlightDifference> AdhocFlights { get; set; } = [];
    public ViolationComparison Violations { get; set; } = new();
    /// <summary>
    /// True when any of schedules, events or ad hoc flights has a base change since the copy or a
    /// new base item; all six counts at zero give false.
    /// </summary>
    [JsonIgnore]
    public bool HasBaseChanges =>
        Summary.BaseChangedSinceCopy > 0 || Summary.NewInBase > 0 ||
        Summary.Events.BaseChangedSinceCopy > 0 || Summary.Events.NewInBase > 0 ||
        Summary.AdhocFlights.BaseChangedSinceCopy > 0 || Summary.AdhocFlights.NewInBase > 0;
    [JsonIgnore]
    public string PromotionUnavailableReason
    {
        // Empty when the server marks the plan promotable. Otherwise, anything but a simulation of
        // a MAIN plan with base changes gets the generic message. Only that remaining case builds
        // the detailed list.
        get
        {
            if (Summary.Promotable) return "";
            if (Plan.Type != "SIMULATION" || BasePlan.Type != "MAIN" || !HasBaseChanges)
                return "Only an active simulation copied from MainPlan can be promoted";
            var changes = new List<string>();
            // Skips zero counts and uses the singular only for exactly one, so counts of 1 and 3
            // give "1 schedule" and "3 schedules".
            void AddCount(int count, string singular, string plural)
            {
                if (count > 0) changes.Add($"{count} {(count == 1 ? singular : plural)}");
            }
            // Each kind adds its changed-since-copy and new-in-base counts, so 2 changed plus 1
            // new schedule reads "3 schedules".
            AddCount(Summary.BaseChangedSinceCopy + Summary.NewInBase, "schedule", "schedules");
            AddCount(Summary.Events.BaseChangedSinceCopy + Summary.Events.NewInBase, "aircraft event", "aircraft events");
            AddCount(Summary.AdhocFlights.BaseChangedSinceCopy + Summary.AdhocFlights.NewInBase, "ad hoc flight", "ad hoc flights");
            // With 3 schedules and 1 ad hoc flight this reads "MainPlan changed after the copy: 3
            // schedules, 1 ad hoc flight." followed by the blocking sentence. HasBaseChanges is
            // true on this path, so the list has at least one entry.
            return "MainPlan changed after the copy: " + string.Join(", ", changes) +
                ". Highlighted base changes block promotion.";
        }
    }
}

/// <summary>
/// Compact plan identity; PromotionUnavailableReason compares Type with "SIMULATION" and "MAIN".
/// </summary>
public class PlanRef { public long Id { get; set; } public string Name { get; set; } = ""; public string Type { get; set; } = ""; }
public class ComparisonSummary
{
    public int Added { get; set; }
    public int Removed { get; set; }
    public int Changed { get; set; }
    public int Unchanged { get; set; }
    public int NewInBase { get; set; }
    public int BaseChangedSinceCopy { get; set; }
    public bool Promotable { get; set; }
    public FlightTotals BaseFlights { get; set; } = new();
    public FlightTotals PlanFlights { get; set; } = new();
    public EventComparisonSummary Events { get; set; } = new();
    public AdhocFlightComparisonSummary AdhocFlights { get; set; } = new();
}
public class FlightTotals
{
    public int Cancelled { get; set; }
    public int Flights { get; set; }
    public long BlockMinutes { get; set; }
    public int Aircraft { get; set; }
    /// <summary>
    /// Integer division gives whole hours and the remainder gives two-digit minutes: 125 prints
    /// "2:05" and 3000 prints "50:00", with hours not wrapped at 24.
    /// </summary>
    [JsonIgnore]
    public string BlockHours => $"{BlockMinutes / 60}:{BlockMinutes % 60:00}";
}
public class ScheduleDifference
{
    public long? BaseScheduleId { get; set; }
    public long? PlanScheduleId { get; set; }
    public List<long> PlanScheduleIds { get; set; } = [];
    /// <summary>
    /// Filled only when the difference spans two or more plan schedules, for example ids 7 and 9
    /// give "7, 9".
    /// </summary>
    [JsonIgnore]
    public string Segments => PlanScheduleIds.Count <= 1 ? "" : string.Join(", ", PlanScheduleIds);
    public bool BaseChangedSinceCopy { get; set; }
    public string Change { get; set; } = "";
    public string Airline { get; set; } = "";
    public string FlightDesignator { get; set; } = "";
    /// <summary>
    /// Trim drops the stray space when a part is blank, so an empty airline leaves just the
    /// designator.
    /// </summary>
    [JsonIgnore]
    public string FlightCode => $"{Airline} {FlightDesignator}".Trim();
    public List<FieldDifference> Fields { get; set; } = [];
    public FlightDifference Flights { get; set; } = new();
}
public class FieldDifference
{
    public string Field { get; set; } = "";
    public string? Base { get; set; }
    public string? Plan { get; set; }

    [JsonIgnore]
    public string BaseDisplay => Display(Base);

    [JsonIgnore]
    public string PlanDisplay => Display(Plan);

    /// <summary>
    /// Picks a format by field name. Unmatched names, and values that fail to parse, come back
    /// unchanged.
    /// </summary>
    private string Display(string? value)
    {
        switch (Field)
        {
            case "startUtc":
            case "endUtc":
            case "departureUtc":
            case "arrivalUtc":
                // Accepts seconds, minutes only or fractional seconds, with no offset. A match
                // prints the AviationDate text, then the clock as HHmm and a Z, so a value ending
                // T07:05 ends "0705Z".
                string[] dateTimeFormats = ["yyyy-MM-dd'T'HH:mm:ss", "yyyy-MM-dd'T'HH:mm", "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF"];
                // TryParseExact returns false for a null value, so a missing side falls through to
                // value! and comes back null.
                return DateTime.TryParseExact(value, dateTimeFormats, System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out var dateTime)
                    ? $"{AviationDate.Format(dateTime)} {dateTime:HHmm}Z"
                    : value!;
            case "effective":
            case "discontinue":
                // The calendar fields also accept a value with a time part; only the date reaches
                // the display.
                string[] calendarFormats = ["yyyy-MM-dd", "yyyy-MM-dd'T'HH:mm", "yyyy-MM-dd'T'HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF"];
                return DateTime.TryParseExact(value, calendarFormats, System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out var date)
                    ? AviationDate.Format(date)
                    : value!;
            default:
                return value!;
        }
    }
}
public class FlightDifference
{
    public int OnlyInBase { get; set; }
    public int OnlyInPlan { get; set; }
    public int Retimed { get; set; }
    public int TailChanged { get; set; }
    public int CancelledChanged { get; set; }
    public int OverridesChanged { get; set; }
}

public class PromotionResult
{
    public int FlightsRemoved { get; set; }
    public int FlightsCreated { get; set; }
    public int Added { get; set; }
    public int Removed { get; set; }
    public int Changed { get; set; }
    public int EventsAdded { get; set; }
    public int EventsRemoved { get; set; }
    public int EventsChanged { get; set; }
    public int AdhocAdded { get; set; }
    public int AdhocRemoved { get; set; }
    public int AdhocChanged { get; set; }
}

public class EventComparisonSummary
{
    public int Added { get; set; }
    public int Removed { get; set; }
    public int Changed { get; set; }
    public int Unchanged { get; set; }
    public int NewInBase { get; set; }
    public int BaseChangedSinceCopy { get; set; }
}

public class EventDifference
{
    public string Change { get; set; } = "";
    public long? BaseEventId { get; set; }
    public long? PlanEventId { get; set; }
    public string Tail { get; set; } = "";
    public string Category { get; set; } = "";
    public string Code { get; set; } = "";
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime StartUtc { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime EndUtc { get; set; }
    public bool BaseChangedSinceCopy { get; set; }
    /// <summary>
    /// Same layout as the UTC fields in FieldDifference: the AviationDate text, then HHmm and a Z.
    /// </summary>
    [JsonIgnore]
    public string StartDisplay => $"{AviationDate.Format(StartUtc)} {StartUtc:HHmm}Z";
    [JsonIgnore]
    public string EndDisplay => $"{AviationDate.Format(EndUtc)} {EndUtc:HHmm}Z";
    public List<FieldDifference> Fields { get; set; } = [];
}

public class AdhocFlightComparisonSummary
{
    public int Added { get; set; }
    public int Removed { get; set; }
    public int Changed { get; set; }
    public int Unchanged { get; set; }
    public int NewInBase { get; set; }
    public int BaseChangedSinceCopy { get; set; }
}

public class AdhocFlightDifference
{
    public string Change { get; set; } = "";
    public long? BaseFlightId { get; set; }
    public long? PlanFlightId { get; set; }
    public string Airline { get; set; } = "";
    public string FlightDesignator { get; set; } = "";
    public string DepartureStation { get; set; } = "";
    public string ArrivalStation { get; set; } = "";
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime DepartureUtc { get; set; }
    [JsonIgnore]
    public string FlightCode => $"{Airline} {FlightDesignator}".Trim();
    /// <summary>
    /// Uses AviationDate.FlightDate, whereas the event displays use AviationDate.Format.
    /// </summary>
    [JsonIgnore]
    public string DepartureDisplay => $"{AviationDate.FlightDate(DepartureUtc)} {DepartureUtc:HHmm}Z";
    public bool BaseChangedSinceCopy { get; set; }
    public List<FieldDifference> Fields { get; set; } = [];
}
