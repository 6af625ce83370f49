/*
 * Keeps a per-list allowlist of sortable wire fields and turns UI binding paths into those
 * case-sensitive names. Field lowercases the first character of each dotted segment and then
 * checks the result against the list's set through Supports, returning null when it is not
 * allowed. Default gives the sort field and direction to use when none is chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace JalneTix.Wpf.Core.Api;

/// <summary>
/// Per-list sortable-field allowlist. Every list also accepts status, modificationDate,
/// creationDate and id.
/// </summary>
public static class BasicDataSort
{
    /// <summary>
    /// Splits on single spaces and adds the four shared fields; any repeats collapse in the set,
    /// and ordinal comparison keeps lookups case-sensitive.
    /// </summary>
    private static HashSet<string> Set(string values) =>
        values.Split(' ').Concat(new[] { "status", "modificationDate", "creationDate", "id" })
              .ToHashSet(StringComparer.Ordinal);

    public static IEnumerable<string> Lists => Fields.Keys;

    /// <summary>
    /// An unknown list name yields false rather than throwing.
    /// </summary>
    public static bool Supports(string list, string field) =>
        Fields.TryGetValue(list, out var set) && set.Contains(field);

    /// <summary>
    /// Maps a binding path to its wire sort field (each path segment starts lowercase).
    /// Null when unsortable. Wire names are case-sensitive: "AircraftType" is aircraftType
    /// on the wire.
    /// </summary>
    public static string? Field(string list, string bindingPath)
    {
        if (string.IsNullOrWhiteSpace(bindingPath))
        {
            return null;
        }
        // For example, "City.Country.Name" becomes "city.country.name", since only the first
        // letter of each segment changes.
        var wire = string.Join('.', bindingPath.Split('.').Select(part =>
            char.ToLowerInvariant(part[0]) + part[1..]));
        // Applied after lowercasing, so "GroundD2DTransit" goes to "groundD2DTransit" and then
        // "groundD2Dtransit", which is the spelling in the aircraftTypes set.
        wire = wire.Replace("Transit", "transit", StringComparison.Ordinal);
        return Supports(list, wire) ? wire : null;
    }

    /// <summary>
    /// Any list without its own case, known or not, falls back to newest-first by creationDate.
    /// </summary>
    public static (string Field, string Direction) Default(string list) => list switch
    {
        "aircraft" => ("tail", "ASC"),
        "dst" or "periods" => ("effective", "ASC"),
        "routeLegs" => ("departureAirport.iataCode", "ASC"),
        _ => ("creationDate", "DESC"),
    };

    /// <summary>
    /// Keys are the list names accepted by Supports and Field; Lists exposes them.
    /// </summary>
    private static readonly Dictionary<string, HashSet<string>> Fields = new()
    {
        ["countries"] = Set("name twoLetterCode threeLetterCode icaoPrefix"),
        ["cities"] = Set("name code iataCode offset country.name"),
        ["airports"] = Set("name iataCode icaoCode city.name city.country.name contactPerson contactPhone"),
        ["airlines"] = Set("name iataCode icaoCode callSign country.name"),
        ["aircraftTypes"] = Set("name iataCode icaoCode manufacturer group category groundD2D groundD2Dtransit groundD2I groundD2Itransit groundI2D groundI2Dtransit groundI2I groundI2Itransit"),
        ["aircraft"] = Set("tail registration description airline.iataCode airline.name aircraftType.name aircraftType.iataCode validFrom validTo"),
        ["dst"] = Set("effective discontinue adjustment city.name city.country.name"),
        ["routeLegs"] = Set("departureAirport.iataCode airline.iataCode airline.name departureAirport.icaoCode departureAirport.city.country.name arrivalAirport.iataCode arrivalAirport.icaoCode arrivalAirport.city.country.name aircraftType.name aircraftType.iataCode flightDuration tolerance mileage"),
        ["periods"] = Set("effective name description discontinue"),
        ["operationTypes"] = Set("name description"),
        ["frequencies"] = Set("name unit count"),
    };
}
