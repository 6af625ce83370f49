/*
 * Turns picker items into display labels and ranks them against typed search text. Airports and
 * aircraft type versions have fixed layouts. Any other item is read by public property name
 * through reflection, so a type only needs a matching property to take part.
 */
using System.Reflection;

namespace JalneTix.Wpf.Core.Formatting;

public static class PickerText
{
    public static string Label(object? item)
    {
        if (item is null) return string.Empty;
        // Parts join with " - " and blanks are skipped; Pair gives Iata(Icao) when both codes
        // exist, or just the one that is present.
        if (item is Models.Airport airport)
            return string.Join(" - ", new[] {Pair(airport.IataCode, airport.IcaoCode), Pair(airport.City?.Name, airport.City?.Code), airport.Name}.Where(s=>!string.IsNullOrWhiteSpace(s)));
        if (item is Models.AircraftTypeVersion type) return type.VersionLabel + " / " + type.Capacity;
        var display = Read(item, "DisplayLabel");
        if (display.Length > 0) return display;
        var code = Read(item, "IataCode");
        if (code.Length == 0) code = Read(item, "IcaoCode");
        if (code.Length == 0) code = Read(item, "Code");
        var name = Read(item, "Name");
        // The first of IataCode, IcaoCode or Code wins, with Name appended after " - " when
        // present.
        if (code.Length > 0) return name.Length > 0 ? code + " - " + name : code;
        foreach (var property in new[] { "DisplayLabel", "VersionLabel", "Tail", "Label", "Name", "Content" })
        {
            var value = Read(item, property);
            if (value.Length > 0) return value;
        }

        return item.ToString() ?? string.Empty;
    }

    /// <summary>
    /// A lower rank is a better match: 0 for exact, 1 for prefix and 2 for substring, ignoring
    /// case. An empty query ranks the same as no match.
    /// </summary>
    public static int Rank(object item, string query)
    {
        query = query.Trim();
        if (query.Length == 0) return int.MaxValue;
        var keys = new[] { "IataCode", "IcaoCode", "Code", "Tail", "VersionLabel", "Name" }
            .Select(property => Read(item, property))
            .Append(Label(item)).Where(s => s.Length > 0).ToArray();
        if (keys.Any(key => key.Equals(query, StringComparison.OrdinalIgnoreCase))) return 0;
        if (keys.Any(key => key.StartsWith(query, StringComparison.OrdinalIgnoreCase))) return 1;
        return keys.Any(key => key.Contains(query, StringComparison.OrdinalIgnoreCase)) ? 2 : int.MaxValue;
    }

    private static string Read(object item, string property) => item.GetType().GetProperty(property)?.GetValue(item)?.ToString() ?? "";
    private static string Pair(string? first, string? second) => string.IsNullOrWhiteSpace(first) ? second ?? "" : string.IsNullOrWhiteSpace(second) ? first : first + "(" + second + ")";
}
