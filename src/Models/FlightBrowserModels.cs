/*
 * Shapes the flight browser payload. A FlightBrowserData holds the view mode, the plan and the
 * flight code, then a list of regular schedule rows and a list of ad hoc flight rows. Regular rows
 * carry legs and schedule parts, and their JsonIgnore properties turn those lists into display
 * text: a DST marker, a part count, a tooltip of part labels and a route built leg by leg. Ad hoc
 * rows likewise flatten their action list into one string. Only stored fields take part in JSON;
 * the derived text is rebuilt on every read.
 */
using System.Globalization;
using System.Text.Json.Serialization;
using JalneTix.Wpf.Core.Formatting;

namespace JalneTix.Wpf.Core.Models;

public class FlightBrowserData
{
    /// <summary>
    /// Starts as "LOCAL" and keeps that value unless the payload supplies another.
    /// </summary>
    public string View { get; set; } = "LOCAL";
    public PlanRef Plan { get; set; } = new();
    public string AirlineCode { get; set; } = "";
    public string FlightDesignator { get; set; } = "";
    public List<FlightBrowserRegular> Regular { get; set; } = [];
    public List<FlightBrowserAdhoc> Adhoc { get; set; } = [];
}

public class FlightBrowserRegular
{
    public string AirlineCode { get; set; } = "";
    public string FlightDesignator { get; set; } = "";
    public long ScheduleId { get; set; }
    public DateOnly Effective { get; set; }
    public DateOnly Discontinue { get; set; }
    public string Days { get; set; } = "";
    public string? Stc { get; set; }
    public string? AircraftType { get; set; }
    public string? Version { get; set; }
    public string? PinnedTail { get; set; }
    public string Frequency { get; set; } = "";
    public string TimeMode { get; set; } = "";
    public string Status { get; set; } = "";
    public bool Built { get; set; }
    public string ApprovalStatus { get; set; } = "";
    public long? SplitFromId { get; set; }
    public string? DstNote { get; set; }
    public List<FlightBrowserLeg> Legs { get; set; } = [];
    public List<FlightBrowserPart> Parts { get; set; } = [];
    /// <summary>
    /// Any note that is not null, empty or whitespace yields the fixed text "DST"; every other note
    /// yields an empty string.
    /// </summary>
    [JsonIgnore]
    public string DstMarker => string.IsNullOrWhiteSpace(DstNote) ? "" : "DST";
    /// <summary>
    /// Empty for zero or one part, so a single-schedule row shows nothing; three parts show "3".
    /// </summary>
    [JsonIgnore]
    public string SchedulesText => Parts.Count <= 1 ? "" : Parts.Count.ToString();
    /// <summary>
    /// One part label per line; an empty Parts list gives an empty tooltip.
    /// </summary>
    [JsonIgnore]
    public string PartsTooltip => string.Join("\n", Parts.Select(part => part.Label));
    /// <summary>
    /// Legs are formatted in list order, not sorted by LegNo, and joined with a spaced middle dot.
    /// </summary>
    [JsonIgnore]
    public string Route => string.Join(" · ", Legs.Select(FormatLeg));

    /// <summary>
    /// A zero offset prints nothing. An offset of 1 prints " +1", and -1 prints " -1".
    /// </summary>
    private static string DayOffset(int days) => days == 0 ? "" : days > 0 ? $" +{days}" : $" {days.ToString(CultureInfo.InvariantCulture)}";

    /// <summary>
    /// The departure half holds leg number, station, clock time and departure offset. The arrival
    /// half holds station, time, arrival offset and Stc, and an en dash joins the two halves. For
    /// example, a leg departing on day 0 and arriving a day later gets no mark after the departure
    /// time and " +1" after the arrival time.
    /// </summary>
    private static string FormatLeg(FlightBrowserLeg leg)
    {
        // Each leg keeps its own scheduled day offset, so a cross-day sector
        // (for example JFK ~23:30–BKK ~05:40 +1) reads like JalneTix.
        var depart = $"{leg.LegNo} {leg.DepartureStation} {ClockTime.Format(leg.DepartureTime)}{DayOffset(leg.DeparturePlusDay)}";
        // PlusDay is the arrival's own offset, separate from DeparturePlusDay, so a leg can depart
        // +1 and arrive +2.
        var arrive = $"{leg.ArrivalStation} {ClockTime.Format(leg.ArrivalTime)}{DayOffset(leg.PlusDay)} {leg.Stc}";
        return $"{depart}–{arrive}";
    }
}

/// <summary>
/// One schedule segment behind a regular row. Its Label feeds the row's PartsTooltip.
/// </summary>
public class FlightBrowserPart
{
    public long ScheduleId { get; set; }
    public DateOnly Effective { get; set; }
    public DateOnly Discontinue { get; set; }
    /// <summary>
    /// Reads as "Schedule #" plus the id, then the effective and discontinue dates joined by a
    /// spaced en dash.
    /// </summary>
    [JsonIgnore]
    public string Label => $"Schedule #{ScheduleId}: {AviationDate.Format(Effective)} – {AviationDate.Format(Discontinue)}";
}

public class FlightBrowserLeg
{
    public int LegNo { get; set; }
    public string DepartureStation { get; set; } = "";
    /// <summary>Scheduled clock time, the replanning unit — times stay plain (see <see cref="ClockTime"/>).</summary>
    [JsonConverter(typeof(ClockTimeJsonConverter))]
    public TimeOnly DepartureTime { get; set; }
    /// <summary>UTC day offset of the departure time from the operating date.</summary>
    public int DeparturePlusDay { get; set; }
    public string ArrivalStation { get; set; } = "";
    [JsonConverter(typeof(ClockTimeJsonConverter))]
    public TimeOnly ArrivalTime { get; set; }
    /// <summary>
    /// Day offset of the arrival time, printed by FormatLeg after the arrival clock time.
    /// </summary>
    public int PlusDay { get; set; }
    public string? Stc { get; set; }
}

/// <summary>
/// A single dated ad hoc flight. Unlike regular legs, it carries full UTC and local date-times
/// rather than clock times with day offsets.
/// </summary>
public class FlightBrowserAdhoc
{
    public string AirlineCode { get; set; } = "";
    public string FlightDesignator { get; set; } = "";
    public long FlightId { get; set; }
    /// <summary>
    /// Nullable, so an ad hoc row may have no schedule id.
    /// </summary>
    public long? ScheduleId { get; set; }
    public DateOnly Date { get; set; }
    public string? Remark { get; set; }
    public List<string> Actions { get; set; } = [];
    /// <summary>
    /// Actions joined with single spaces; an empty list yields an empty string.
    /// </summary>
    [JsonIgnore]
    public string ActionText => string.Join(" ", Actions);
    public string DepartureStation { get; set; } = "";
    public string ArrivalStation { get; set; } = "";
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime DepartureUtc { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime ArrivalUtc { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime DepartureLocal { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime ArrivalLocal { get; set; }
    public string Status { get; set; } = "";
    public int? LegNo { get; set; }
    public string? Stc { get; set; }
    public string? Tail { get; set; }
    public string? AircraftType { get; set; }
    public string? Version { get; set; }
}
