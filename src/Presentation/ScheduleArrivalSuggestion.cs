using JalneTix.Wpf.Core.Models;

namespace JalneTix.Wpf.Core.Presentation;

/// <summary>
/// Suggests an arrival from a defined route, from the active leg whose
/// aircraft type matches, falling back to the no-type leg.
/// </summary>
public static class ScheduleArrivalSuggestion
{
    private const long MinutesPerDay = 1440;

    public static RouteLeg? FindDuration(
        IEnumerable<RouteLeg> routes, long airlineId,
        long departureId, long arrivalId, long? aircraftTypeId)
    {
        // Only active legs of this airline and airport pair with a positive duration qualify.
        var candidates = routes.Where(route =>
            route.Status == "ACTIVE" && route.Airline?.Id == airlineId
            && route.DepartureAirport?.Id == departureId
            && route.ArrivalAirport?.Id == arrivalId
            && route.FlightDuration > 0);
        // A leg for the exact aircraft type is preferred. Without a type, or with no match, the
        // leg with no type is used; otherwise the result is null.
        return (aircraftTypeId is { } type
                ? candidates.FirstOrDefault(route => route.AircraftType?.Id == type)
                : null)
            ?? candidates.FirstOrDefault(route => route.AircraftType is null);
    }

    /// <summary>
    /// The arrival a duration adds to the departure, both converted to
    /// UTC with their airports' standard offsets, then each city's applicable
    /// DST adjustments where the local time falls in the period.
    /// </summary>
    public static (TimeOnly Arrival, int Days) CalculateLocal(
        DateOnly effectiveDate, TimeOnly departure, int durationMinutes,
        LookupRef origin, LookupRef destination, IReadOnlyList<DstRule> rules)
    {
        var localDeparture = effectiveDate.ToDateTime(departure);
        var originAdjustment = rules
            .Where(rule => Applies(rule, origin.Id, localDeparture))
            .Sum(rule => rule.Adjustment);
        // Offsets are minutes east of UTC: 10:00 at +60 with a 60 DST adjustment is 08:00 UTC.
        // Both offsets must be non-null, or Value throws.
        var utc = localDeparture.AddMinutes(-origin.Offset!.Value - originAdjustment);
        var arrivalUtc = utc.AddMinutes(durationMinutes);
        var arrival = arrivalUtc.AddMinutes(destination.Offset!.Value);
        // Destination DST is tested on the already-adjusted local time, and only the first active
        // rule that covers it applies.
        foreach (var rule in rules
            .Where(rule => rule.City?.Id == destination.Id && rule.Status == "ACTIVE"))
        {
            var adjusted = arrival.AddMinutes(rule.Adjustment);
            if (Applies(rule, destination.Id, adjusted))
            {
                arrival = adjusted;
                break;
            }
        }

        // Days counts calendar dates crossed and can be negative when the arrival lands on an
        // earlier local date.
        return (TimeOnly.FromDateTime(arrival), arrival.Date.Subtract(localDeparture.Date).Days);
    }

    /// <summary>True when the rule's city and period cover a local time.</summary>
    private static bool Applies(DstRule rule, long cityId, DateTime localTime) => rule.Status == "ACTIVE"
        && rule.City?.Id == cityId
        && rule.Effective is { } from && rule.Discontinue is { } to
        && localTime >= from && localTime <= to;

    /// <summary>The fallback calculation: changes days only.</summary>
    public static (TimeOnly Arrival, int Days) Calculate(
        TimeOnly departure, int durationMinutes)
    {
        // This ignores time zones: 23:30 plus 90 minutes gives 01:00 and 1 day. A negative total
        // would make the remainder negative and throw.
        var arrivalMinutes = departure.Hour * 60L + departure.Minute + durationMinutes;
        return (
            TimeOnly.FromTimeSpan(TimeSpan.FromMinutes(arrivalMinutes % MinutesPerDay)),
            checked((int)(arrivalMinutes / MinutesPerDay)));
    }
}
