/*
 * Models a planning window of whole days with an optional aircraft-type filter, and works out
 * where a schedule change applies inside it. The days map to a half-open span from midnight on
 * From to midnight after To, and Contains, ClampStart and Clamp all test against it. Ranges built
 * from a period keep the period's dates, so the label shows the period name only while the range
 * still matches them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTix.Wpf.Core.Formatting;
using JalneTix.Wpf.Core.Models;

namespace JalneTix.Wpf.Core.Presentation;

/// <summary>
/// An inclusive UTC planning window used to limit available resources and clip schedule rendering.
/// </summary>
public sealed record WorkingRange(DateOnly From, DateOnly To, IReadOnlyList<WorkingRangeType> AircraftTypes)
{
    public const string ReadOnlyReason = "Outside the working range; this flight is read-only. Change or clear the working range to edit it.";

    public long? PeriodId { get; init; }
    public string? PeriodName { get; init; }
    public DateOnly? PeriodFrom { get; init; }
    public DateOnly? PeriodTo { get; init; }
    /// <summary>
    /// Turns false once From or To moves off the period dates, for example through a
    /// with-expression, even though PeriodName stays set.
    /// </summary>
    public bool UsesPeriod => !string.IsNullOrWhiteSpace(PeriodName) && From == PeriodFrom && To == PeriodTo;
    /// <summary>
    /// Inclusive count, so a range where From equals To has 1 day.
    /// </summary>
    public int Days => To.DayNumber - From.DayNumber + 1;
    public DateTime FromUtc => From.ToDateTime(TimeOnly.MinValue, DateTimeKind.Unspecified);
    public DateTime EndUtc => To.AddDays(1).ToDateTime(TimeOnly.MinValue, DateTimeKind.Unspecified);
    public bool Contains(DateTime departureUtc) => departureUtc >= FromUtc && departureUtc < EndUtc;
    /// <summary>
    /// An empty type list allows any type id, including null.
    /// </summary>
    public bool AllowsType(long? typeId) => AircraftTypes.Count == 0 || AircraftTypes.Any(type => type.Id == typeId);
    public string Label => (UsesPeriod ? $"{PeriodName} ({AviationDate.Format(From)}–{AviationDate.Format(To)})" : $"Range {AviationDate.Format(From)} - {AviationDate.Format(To)}") + " · " + (AircraftTypes.Count == 0 ? "All types" : string.Join(", ", AircraftTypes.Select(type => type.Label)));

    /// <summary>
    /// Inverse of Days: 1 March with 3 days gives 3 March. The checked block makes days - 1 throw
    /// instead of wrapping.
    /// </summary>
    public static DateOnly ToFromDays(DateOnly from, int days) => from.AddDays(checked(days - 1));

    public static WorkingRange FromPeriod(Period period, IReadOnlyList<WorkingRangeType> types) =>
        new(
            DateOnly.FromDateTime(period.Effective ?? throw new ArgumentException("Period has no effective date.")),
            DateOnly.FromDateTime(period.Discontinue ?? throw new ArgumentException("Period has no discontinue date.")),
            types)
        {
            PeriodId = period.Id,
            PeriodName = period.Name,
            PeriodFrom = DateOnly.FromDateTime(period.Effective.Value),
            PeriodTo = DateOnly.FromDateTime(period.Discontinue.Value)
        };

    public DateTime ClampStart(DateTime start, double visibleMinutes)
    {
        // Latest start that still lets a view of visibleMinutes end at EndUtc. The view is capped
        // at the range length, so a one-day range shown in 2880 minutes gives visibleEnd equal to
        // FromUtc.
        var visibleEnd = EndUtc.AddMinutes(-Math.Min(visibleMinutes, (EndUtc - FromUtc).TotalMinutes));
        if (start < FromUtc) return FromUtc;
        if (start > visibleEnd) return visibleEnd;
        return start;
    }

    public (DateTime Start, DateTime End)? Clamp(DateTime from, DateTime to)
    {
        var start = from < FromUtc ? FromUtc : from;
        var end = to > EndUtc ? EndUtc : to;
        // Null when the interval lies wholly outside the range or only touches an edge, because
        // then start is not before end.
        return start < end ? (start, end) : null;
    }
}

/// <summary>
/// The window in which a change to a schedule applies inside the working range.
/// </summary>
public sealed record WorkingScheduleOperation(DateOnly From, DateOnly To)
{
    /// <summary>
    /// From is the latest of the schedule's effective date, the range start and today; To is the
    /// earlier of discontinue and the range end. Null when nothing is left.
    /// </summary>
    public static WorkingScheduleOperation? For(WorkingRange range, FlightSchedule schedule, DateOnly discontinue, DateOnly today)
    {
        var from = new[] { DateOnly.FromDateTime(schedule.Effective), range.From, today }.Max();
        var to = discontinue < range.To ? discontinue : range.To;
        // Null when, for example, discontinue falls before today or before the range start.
        return from > to ? null : new WorkingScheduleOperation(from, to);
    }
}
