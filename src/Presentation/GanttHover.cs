using System.Linq;
using JalneTix.Wpf.Core.Models;

namespace JalneTix.Wpf.Core.Presentation;

/// <summary>Pointer semantics the hit-test layer does not own, as pure data so the unit tests diff them
/// directly: the hover hit that also resolves labels and full bar bands, and the tooltip text.</summary>
public static class GanttHover
{
    /// <summary>Row hit that also resolves a flight through a visible label or its full bar band.</summary>
    public static ChartHit Hit(IReadOnlyList<ChartRow> rows, IReadOnlyList<FlightLabel> visibleLabels, double x, double y,
        double frozenWidth, double headerHeight, double verticalOffset, DateTime origin, double scale)
    {
        var hit = GanttInteraction.Hit(rows, x, y, frozenWidth, headerHeight, verticalOffset, origin, scale);
        // A base flight hit stands, and the frozen column and header never resolve through labels
        // or bands.
        if (hit.Flight is not null || x < frozenWidth || y < headerHeight) return hit;
        double chartY = y - headerHeight + verticalOffset;
        var label = visibleLabels
            .LastOrDefault(c => c.Priority < 5 && c.Bounds.Contains(x - frozenWidth, chartY));
        var resolved = label is null ? null : hit.Row?.Row.Flights.FirstOrDefault(flight => flight.Id == label.FlightId);
        // Band fallback runs only with no event hit: a 42-high strip from 3 below the flight top,
        // spanning its bar; the last bar wins.
        if (resolved is null && hit.Event is null) resolved = hit.Row?.Row.Flights.LastOrDefault(candidate => new ChartRect(
            GanttLayout.Bar(candidate, origin, scale, hit.Row.FlightTop(candidate.Id)).X,
            hit.Row.FlightTop(candidate.Id) + 3,
            GanttLayout.Bar(candidate, origin, scale, hit.Row.FlightTop(candidate.Id)).Width, 42)
            .Contains(x - frozenWidth, chartY));
        // A resolved flight clears any event hit.
        return resolved is null ? hit : hit with { Flight = resolved, Event = null };
    }

    /// <summary>The full audit line, or null when there is nothing to show.</summary>
    public static string? Tooltip(GanttFlight flight, string? tripHint = null)
    {
        var facts = new List<string>();
        if (flight.Cancelled) facts.Add($"Cancelled, was on {flight.Tail ?? "unassigned"}");
        if (!string.IsNullOrWhiteSpace(tripHint)) facts.Add(tripHint);
        if (!string.IsNullOrWhiteSpace(flight.Remark)) facts.Add("Remarks:\n" + flight.Remark);
        return facts.Count == 0 ? null : string.Join('\n', facts);
    }
}
