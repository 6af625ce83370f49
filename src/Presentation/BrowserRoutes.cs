/*
 * Checks and builds route filter text: a comma-separated list of routes, each a dash-separated
 * chain of positions where a position is * or |-separated airport codes. Build turns picker
 * choices into such a clause, checks it with Validate and adds a plain-English meaning. ClausePart
 * and FriendlyPosition convert between code lists and that text in each direction.
 */
using JalneTix.Wpf.Core.Formatting;
using JalneTix.Wpf.Core.Models;
using System.Text.RegularExpressions;

namespace JalneTix.Wpf.Core.Presentation;

public record RouteBuildResult(string Text, string Meaning, string? Error);

public static class BrowserRoutes
{
    /// <summary>
    /// Returns null when the text is valid, blank included; otherwise it returns the message for
    /// the first bad route, numbered from 1. For example, "AMS-*-JFK|EWR" passes, while "AMS" fails
    /// as route 1.
    /// </summary>
    public static string? Validate(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        var parts = text.Split(',');
        for (var i = 0; i < parts.Length; i++)
        {
            // Empty entries, such as one left by a trailing comma, are ignored rather than
            // reported.
            if (string.IsNullOrWhiteSpace(parts[i])) continue;
            var stations = parts[i].Split('-');
            if (stations.Length < 2)
                return $"Route {i + 1} needs at least two positions (origin and destination).";
            foreach (var raw in stations)
            {
                var position = raw.Trim();
                if (position.Length == 0)
                    return $"Route {i + 1}: a station position cannot be empty.";
                // A position is either a lone * or codes only, so "AMS|*" is rejected.
                if (position == "*") continue;
                if (position.Contains('*'))
                    return $"Route {i + 1}: * cannot be mixed with airport codes.";
                if (position.Split('|').Any(code =>
                    !Regex.IsMatch(code.Trim(), "^[A-Za-z0-9]{3,4}$", RegexOptions.CultureInvariant)))
                    return $"Route {i + 1}: use airport codes of 3–4 letters or digits, separated by |.";
            }
        }

        return null;
    }

    public static RouteBuildResult Build(
        IReadOnlyList<string> origin, bool anyOrigin,
        IReadOnlyList<string> destination, bool anyDestination,
        string viaMode, IReadOnlyList<IReadOnlyList<string>> via,
        bool returnRoute)
    {
        // The order is origin, then either one * or each via position, then destination; any other
        // viaMode adds nothing between them.
        var stations = new List<string> { ClausePart(origin, anyOrigin) };
        if (viaMode == "Any stops") stations.Add("*");
        if (viaMode == "Specific stations")
        {
            // With no via positions the result has empty Text, and the hint doubles as the error.
            if (via.Count == 0)
                return new RouteBuildResult("", "Choose at least one via position.", "Choose at least one via position.");
            stations.AddRange(via.Select(codes => ClausePart(codes, false)));
        }

        stations.Add(ClausePart(destination, anyDestination));
        var clause = string.Join('-', stations);
        // This catches an empty code list: ClausePart returns "" for it, and Validate reports that
        // position as empty.
        var error = Validate(clause);
        if (error is not null)
            return new RouteBuildResult(clause, "Choose airports for every required position, or Any.", error);

        // The return route reverses the positions, so "AMS-LHR|LGW-JFK" becomes
        // "AMS-LHR|LGW-JFK,JFK-LHR|LGW-AMS".
        var text = returnRoute ? clause + ',' + string.Join('-', stations.AsEnumerable().Reverse()) : clause;
        var meaning = FriendlyPosition(stations[0], "Any origin") + " to " + FriendlyPosition(stations[^1], "any destination");
        meaning += viaMode switch
        {
            "Any stops" => ", with any number of stops",
            "Specific stations" => ", via " + string.Join(", then ",
                    stations.Skip(1).SkipLast(1).Select(position =>
                        FriendlyPosition(position, "any station"))),
            _ => ", nonstop"
        };
        // The sentence is replaced by a shorter Any phrase only when viaMode is exactly "Nonstop
        // only".
        if ((anyOrigin || anyDestination) && viaMode == "Nonstop only")
            meaning = anyOrigin && anyDestination ? "Any route"
                : anyOrigin ? "Anything ending at " + FriendlyPosition(stations[^1], "any destination")
                : "Anything leaving " + FriendlyPosition(stations[0], "any origin");
        if (anyOrigin || anyDestination)
            meaning += "; Any uses *, so it can include intermediate stations";
        if (returnRoute) meaning += "; also the return route";
        return new RouteBuildResult(text, meaning, null);
    }

    internal static string ClausePart(IReadOnlyList<string> codes, bool any)
        => any ? "*" : string.Join('|', codes.Select(code => code.Trim().ToUpperInvariant()).Distinct());

    internal static string FriendlyPosition(string position, string wildcard)
        => position == "*" ? wildcard : position.Replace("|", " or ");

    /// <remarks>
    /// A response flight number takes priority;
    /// otherwise details lists airline, flight, routes and date period.
    /// </remarks>
    public static string Heading(
        string? responseAirline, string? responseFlight, string airline, string flight, string routes,
        DateOnly? from, DateOnly? to)
    {
        if (!string.IsNullOrWhiteSpace(responseFlight))
            return (responseAirline + " " + responseFlight).Trim();
        var parts = new List<string>();
        if (!string.IsNullOrWhiteSpace(airline)) parts.Add(airline);
        if (!string.IsNullOrWhiteSpace(flight)) parts.Add("Flight " + flight);
        if (!string.IsNullOrWhiteSpace(routes)) parts.Add("Routes " + routes);
        // A full period shows as a range; with one end missing, it is labelled From or To.
        if (from is { } range && to is { } end)
            parts.Add(AviationDate.Format(range) + "–" + AviationDate.Format(end));
        else if (from is { } start)
            parts.Add("From " + AviationDate.Format(start));
        else if (to is { } finish)
            parts.Add("To " + AviationDate.Format(finish));
        return parts.Count == 0 ? "All flights" : string.Join(" · ", parts);
    }
}
