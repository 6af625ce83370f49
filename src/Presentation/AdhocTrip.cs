/*
 * Presentation helpers for ad hoc flights: whether their legs may be edited, matching legs of one
 * trip, route strings, hints and delete prompts, leg-chain validation and an aircraft type's
 * shortest ground time. Route feeds both Hint and DeleteMessage, and every member is stateless.
 */
namespace JalneTix.Wpf.Core.Presentation;

using JalneTix.Wpf.Core.Formatting;
using JalneTix.Wpf.Core.Models;

public static class AdhocTrip
{
    /// <summary>
    /// A null or non-positive ScheduleId counts as unscheduled, because `is not &gt; 0` also holds
    /// for null.
    /// </summary>
    public static bool CanEditLegs(GanttFlight flight)
        => flight.Adhoc && flight.ScheduleId is not > 0;

    /// <summary>
    /// Flights match by Id, or, when both are editable ad hoc flights, by equal non-null operating
    /// date, airline code and designator.
    /// </summary>
    public static bool SameFlight(GanttFlight first, GanttFlight second) =>
        first.Id == second.Id
        || (CanEditLegs(first)
            && CanEditLegs(second)
            && first.OperatingDate is { } firstDate
            && firstDate == second.OperatingDate
            && first.AirlineCode == second.AirlineCode
            && first.FlightDesignator == second.FlightDesignator);

    public static string Route(IEnumerable<GanttFlight> flights)
    {
        // Legs without a number sort as leg 1, and ties fall back to departure time.
        var ordered = flights
            .OrderBy(flight => flight.LegNo ?? 1)
            .ThenBy(flight => flight.DepartureUtc)
            .ToArray();
        // The first leg's departure is followed by every arrival, so legs AAA→BBB and BBB→CCC give
        // "AAA-BBB-CCC"; no legs give an empty string.
        return ordered.Length == 0
            ? ""
            : string.Join(
                "-",
                new[] { ordered[0].DepartureStation }
                    .Concat(ordered.Select(flight => flight.ArrivalStation)));
    }

    public static string Hint(
        GanttFlight flight,
        IReadOnlyList<GanttFlight> siblings) =>
        siblings.Count < 2
            ? ""
            : $"Leg {flight.LegNo ?? 1} of {siblings.Count} ({Route(siblings)})";

    public static string DeleteMessage(
        GanttFlight flight,
        IReadOnlyList<GanttFlight> siblings)
    {
        if (siblings.Count < 2)
        {
            return
                $"Delete ad hoc flight {flight.AirlineCode} {flight.FlightDesignator}?";
        }
        // Without an operating date, the date part of the UTC departure is used.
        var date = flight.OperatingDate
            ?? DateOnly.FromDateTime(flight.DepartureUtc);
        return $"Delete {flight.FlightDesignator} on "
            + $"{AviationDate.Format(date)} with its {siblings.Count} "
            + $"legs ({Route(siblings)})?";
    }

    /// <summary>
    /// Returns the first problem found, or null when valid; each later leg must leave from the
    /// previous arrival airport and not before that leg lands.
    /// </summary>
    public static string? Validate(IReadOnlyList<AdhocLegDto> legs)
    {
        if (legs.Count is < 1 or > 9)
        {
            return "Enter 1 to 9 legs.";
        }
        for (var index = 0; index < legs.Count; index++)
        {
            var leg = legs[index];
            if (leg.ArrivalUtc < leg.DepartureUtc)
            {
                return $"Leg {index + 1}: arrival must not precede departure.";
            }
            if (index == 0)
            {
                continue;
            }
            if (leg.DepartureAirportId != legs[index - 1].ArrivalAirportId)
            {
                return $"Leg {index + 1}: must depart where leg {index} arrives.";
            }
            if (leg.DepartureUtc < legs[index - 1].ArrivalUtc)
            {
                return $"Leg {index + 1}: departs before leg {index} lands.";
            }
        }
        return null;
    }

    /// <summary>
    /// Takes the smallest of the eight ground times that are above zero; a missing type gives null.
    /// </summary>
    public static int? MinimumGround(AircraftType? type) => type is null
        ? null
        : new[]
        {
            type.GroundD2D,
            type.GroundD2DTransit,
            type.GroundD2I,
            type.GroundD2ITransit,
            type.GroundI2D,
            type.GroundI2DTransit,
            type.GroundI2I,
            type.GroundI2ITransit,
        }.Where(value => value is > 0).Min();
}
