using JalneTix.Wpf.Core.Models;

namespace JalneTix.Wpf.Core.Presentation;

/// <summary>A Gantt marker under the pointer.</summary>
public record GanttMarkerTarget(ChartRow Row, GanttFlight? Flight, bool Notes);

/// <summary>The Gantt window's problem marker: the configured
/// severity shown as a colored square at the upper-left corner of the
/// flight bar.</summary>
public static class ProblemPresentation
{
    public static string[] Severities { get; } = ["ERROR", "WARNING", "INFO"];

    /// <summary>The marker the pointer lies on — a flight bar's own or a
    /// frozen-column flag.</summary>
    public static GanttMarkerTarget? HitMarker(IReadOnlyList<ChartRow> rows,
        double x, double chartY, double frozenWidth, DateTime start,
        double scale, double width, IEnumerable<ViolationRule> rules)
    {
        // Only the row under the pointer is searched; no row means no marker.
        var row = GanttLayout.RowAt(rows, chartY);
        if (row is null)
        {
            return null;
        }

        // The frozen column holds the problem and notes flags; the bars
        // lie right of it.
        if (x < frozenWidth)
        {
            // The problem flag sits 34 px left of the frozen column's edge, centered in the row's
            // first-line band. It is tested before the notes flag, so where the two overlap the
            // problem flag wins.
            if (row.Row.HasProblems
                && new ChartRect(frozenWidth - 34, row.Top + FirstLineOffset + (row.Height - FirstLineHeight) / 2,
                        FlagWidth, TextLineHeight).Contains(x, chartY))
            {
                return new GanttMarkerTarget(row, null, Notes: false);
            }
            // The notes flag sits 18 px left of the edge, to the right of the problem flag.
            if (row.Row.HasNotes
                && new ChartRect(frozenWidth - 18, row.Top + FirstLineOffset + (row.Height - FirstLineHeight) / 2,
                        FlagWidth, TextLineHeight).Contains(x, chartY))
            {
                return new GanttMarkerTarget(row, null, Notes: true);
            }
            return null;
        }

        // Only flights overlapping the visible span [start, end) can be hit.
        var end = start.AddMinutes(width / scale);
        // Flight markers are tested in chart coordinates, so x loses the frozen width.
        // LastOrDefault picks the last matching flight, the one drawn on top where markers
        // overlap.
        var flight = row.Row.Flights
            .LastOrDefault(f => f.DepartureUtc < end && f.ArrivalUtc > start
                && MarkerSeverity(f.Violations, rules) is not null
                && HitTarget(f).Contains(x - frozenWidth, chartY));
        return flight is null ? null : new GanttMarkerTarget(row, flight, Notes: false);

        ChartRect HitTarget(GanttFlight item)
        {
            // The hit area is the marker grown by 2 px on every side, so an 8 px marker takes
            // clicks over 12 px.
            var target = Marker(item,
                start, scale, row.FlightTop(item.Id), width);
            return new ChartRect(target.X - 2, target.Y - 2,
                target.Width + 4, target.Height + 4);
        }
    }

    private const double FlagWidth = 14;
    private const double TextLineHeight = 24;
    private const double FirstLineOffset = 12;
    private const double FirstLineHeight = 48;
    private const double MarkerSize = 8;

    /// <summary>The severity rank; an unknown severity ranks lowest.</summary>
    public static int Rank(string severity) => severity switch
    {
        "ERROR" => 3,
        "WARNING" => 2,
        "INFO" => 1,
        _ => 0,
    };

    /// <summary>The most severe enabled rule of warning level or above a
    /// flight violates, or null when the flight has no such problem.</summary>
    public static string? MarkerSeverity(
        IEnumerable<string> violations, IEnumerable<ViolationRule> settings)
    {
        // ToDictionary throws when two settings share a rule name. Violations with no setting are
        // ignored.
        var rules = settings.ToDictionary(r => r.Rule);
        // Only WARNING and ERROR show a marker; INFO and unknown severities never do.
        return violations.Where(rules.ContainsKey).Select(rule => rules[rule])
            .Where(rule => rule.Enabled && Rank(rule.Severity) >= Rank("WARNING"))
            .OrderByDescending(rule => Rank(rule.Severity))
            .FirstOrDefault()?.Severity;
    }

    /// <summary>The marker's chart rectangle — a small square at the
    /// bar's upper-left corner, kept inside the chart's right edge.</summary>
    public static ChartRect Marker(
        GanttFlight flight, DateTime origin, double scale, double top, double width)
    {
        var bar = GanttLayout.Bar(flight, origin, scale, top);
        // The square is clamped into [0, width − 8], so a bar starting off-chart still shows its
        // marker at the edge.
        return new ChartRect(
            Math.Clamp(bar.X, 0, Math.Max(0, width - MarkerSize)),
            bar.Y - 1, MarkerSize, MarkerSize);
    }
}
