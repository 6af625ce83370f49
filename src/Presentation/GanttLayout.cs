/*
 * Lays out a Gantt chart of aircraft rows and flight bars. It maps times to x positions with an
 * origin and a pixels-per-minute scale, and stacks rows with separators. It places, hit-tests and
 * colours bars, and picks non-overlapping labels. Rows yields the tops that RowAt uses, and Bar
 * supplies the geometry that Hit and Labels reuse. Requests splits a visible range into
 * overlapping fetch windows, and Merge recombines their results, dropping duplicate flights and
 * events. All members are static and keep no state.
 */
using JalneTix.Wpf.Core.Formatting;
using JalneTix.Wpf.Core.Models;
using System.Globalization;

namespace JalneTix.Wpf.Core.Presentation;

public static class GanttLayout
{
    public const double RowHeight = 48;
    public const double SeparatorHeight = 8;
    public const double BarHeight = 8;

    /// <summary>
    /// Times before the origin give negative x; with origin 0600, 0730 at 2 px per minute gives
    /// 180. XToTime is the inverse mapping.
    /// </summary>
    public static double TimeToX(DateTime time, DateTime origin, double pixelsPerMinute) => (time - origin).TotalMinutes * pixelsPerMinute;

    public static DateTime XToTime(double x, DateTime origin, double pixelsPerMinute) => origin.AddMinutes(x / pixelsPerMinute);

    public static List<ChartRow> Rows(GanttData data, bool useCancelLines = false, bool showEmptyCancelLines = false, DateTime? from = null, DateTime? to = null)
    {
        // Projection runs before stacking, so the rows and tops reflect the projected data.
        if (useCancelLines) data = CancelLineLayout.Project(data, showEmptyCancelLines, from, to);
        var rows = new List<ChartRow>();
        var top = 0.0;
        foreach (var group in data.Groups)
        {
            // Empty groups add neither rows nor a separator.
            if (group.Rows.Count == 0) continue;
            // Separators go only between groups. Two groups of two rows get tops 0, 48, 104 and
            // 152.
            if (rows.Count > 0) top += SeparatorHeight;
            foreach (var row in group.Rows)
            {
                rows.Add(new(group, row, top, RowHeight));
                top += RowHeight;
            }
        }
        if (data.Unassigned.Count > 0)
        {
            if (rows.Count > 0) top += SeparatorHeight;
            // Unassigned flights get a synthetic group and row placed last. Top is not advanced
            // afterwards because nothing follows.
            var group = new GanttGroup { AircraftTypeName = "Unassigned", IataCode = "—" };
            var row = new GanttRow { Tail = "Unassigned", InServiceWholeWindow = true, Flights = data.Unassigned };
            rows.Add(new(group, row, top, RowHeight));
        }
        return rows;
    }

    /// <summary>
    /// Each row is half-open, so y equal to a row's bottom belongs to the next row. A y inside a
    /// separator gap, such as 100 in the example above, returns null.
    /// </summary>
    public static ChartRow? RowAt(IReadOnlyList<ChartRow> rows, double y) => rows.FirstOrDefault(r => y >= r.Top && y < r.Top + r.Height);

    public static ChartRect Bar(GanttFlight flight, DateTime origin, double scale, double top)
    {
        var x = TimeToX(flight.DepartureUtc, origin, scale);
        var right = TimeToX(flight.ArrivalUtc, origin, scale);
        // Bars sit 20 px below the row top. A non-cancelled flight with negative ground time drops
        // a further 4 px. The width is at least 1 px, so zero or reversed durations still get a
        // bar.
        var y = top + 20 + (!flight.Cancelled && flight.GroundMinutesBefore < 0 ? 4 : 0);
        return new(x, y, Math.Max(1, right - x), BarHeight);
    }

    /// <summary>
    /// The hit box is padded by 2 px on each side and 1 px above and below. LastOrDefault makes the
    /// later flight in the list win where boxes overlap.
    /// </summary>
    public static GanttFlight? Hit(ChartRow row, double x, double y, DateTime origin, double scale) => row.Row.Flights.LastOrDefault(f =>
    {
        var b = Bar(f, origin, scale, row.FlightTop(f.Id));
        var hit = new ChartRect(b.X - 2, b.Y - 1, b.Width + 4, b.Height + 2);
        return hit.Contains(x, y);
    });

    /// <summary>
    /// For example, null gives None, -5 gives Overlap, 180 gives Dotted and 181 gives DurationOnly.
    /// </summary>
    public static GroundConnector Connector(int? minutes) => minutes switch
    {
        null => GroundConnector.None,
        < 0 => GroundConnector.Overlap,
        <= 180 => GroundConnector.Dotted,
        _ => GroundConnector.DurationOnly
    };

    /// <summary>
    /// An hour width of 30 px gives a 2-hour interval, and anything under 20 px gives 4.
    /// </summary>
    public static int HourInterval(double hourWidth) => hourWidth >= 40 ? 1 : hourWidth >= 20 ? 2 : 4;

    public static List<DateTime> WeekTabs(DateTime now, DayOfWeek first)
    {
        // Counts the days back to the week start, with the +7 keeping the remainder non-negative.
        // With a Sunday now and a Monday first day, (7 + 0 - 1) % 7 = 6.
        var offset = (7 + (int)now.DayOfWeek - (int)first) % 7;
        var week = now.Date.AddDays(-offset);
        // Gives 31 week starts, running from four weeks before the current week to 26 weeks after
        // it.
        return Enumerable.Range(-4, 31).Select(i => week.AddDays(i * 7)).ToList();
    }

    public static List<(DateTime From, DateTime To)> Requests(DateTime visibleFrom, DateTime visibleTo)
    {
        var from = visibleFrom.AddDays(-1);
        var to = visibleTo.AddDays(1);
        var requests = new List<(DateTime, DateTime)>();
        while (from < to)
        {
            // Each window spans at most 31 days, and the next one starts a day before the previous
            // end. A 70-day view, padded to day -1 through day 71, gives windows [-1,30], [29,60]
            // and [59,71].
            var next = from.AddDays(31) < to ? from.AddDays(31) : to;
            requests.Add((from, next));
            // Without this break, from would become to minus one day, which is still below to, and
            // the loop would never end.
            if (next == to) break;
            from = next.AddDays(-1);
        }
        return requests;
    }

    /// <summary>
    /// A cancelled flight gets grey even if it overlaps. An overlap gets red ahead of the flight's
    /// own colour, and a blank colour falls back to a fixed grey.
    /// </summary>
    public static string FlightColour(GanttFlight flight) => flight.Cancelled
        ? "#B0B0B0"
        : flight.GroundMinutesBefore < 0
            ? "#C62828"
            : string.IsNullOrWhiteSpace(flight.Colour)
                ? "#757575"
                : flight.Colour;

    /// <summary>WCAG 2.1 contrast over gamma-corrected sRGB luminance; ties favour black.
    /// Any string other than #rrggbb returns #000000.</summary>
    public static string TextColour(string background)
    {
        static double Linear(int value)
        {
            var c = value / 255.0;
            // Standard piecewise sRGB-to-linear conversion of one 0–255 channel.
            return c <= 0.04045 ? c / 12.92 : Math.Pow((c + 0.055) / 1.055, 2.4);
        }
        if (background.Length != 7 || background[0] != '#'
            || !int.TryParse(background.AsSpan(1), NumberStyles.AllowHexSpecifier,
                CultureInfo.InvariantCulture, out var value)) return "#000000";
        // Shifts and masks pull the red, green and blue bytes out of the parsed 24-bit value.
        var luminance = 0.2126 * Linear(value >> 16 & 255) + 0.7152 * Linear(value >> 8 & 255) + 0.0722 * Linear(value & 255);
        // The first ratio is the contrast against black (luminance 0), and the second is the
        // contrast against white (luminance 1). At luminance 0.18 these are 4.6 and about 4.57, so
        // the result is black.
        var contrastWhite = (luminance + 0.05) / 0.05;
        var contrastBlack = 1.05 / (luminance + 0.05);
        return contrastWhite >= contrastBlack ? "#000000" : "#FFFFFF";
    }

    /// <summary>
    /// Builds a one-line summary for the flight. The local flag picks local or UTC times and the
    /// zone suffix.
    /// </summary>
    public static string Status(GanttFlight f, string tail, bool local, string? period = null)
    {
        var departure = local ? f.DepartureLocal : f.DepartureUtc;
        var arrival = local ? f.ArrivalLocal : f.ArrivalUtc;
        var departureClock = departure.ToString("HHmm", CultureInfo.InvariantCulture);
        var arrivalClock = arrival.ToString("HHmm", CultureInfo.InvariantCulture);
        var zone = local ? " Local" : " Z";
        var periodSuffix = string.IsNullOrWhiteSpace(period) ? "" : " — " + period;
        var badges = new List<string>();
        // The cancelled badge names the flight's own tail and falls back to the row tail passed
        // in.
        if (f.Cancelled) badges.Add("Cancelled, was on " + (f.Tail ?? tail));
        if (f.TailLocked) badges.Add("Tail locked");
        if (f.TimeOverride) badges.Add("Time override");
        if (f.EquipmentOverride) badges.Add("Equipment override");
        if (f.FlightTypeOverride) badges.Add("Flight type override: " + f.FlightType);
        var badgeSuffix = badges.Count == 0 ? "" : " [" + string.Join(", ", badges) + "]";
        return $"{f.FlightDesignator}/{AviationDate.Format(departure)} {f.DepartureStation}{departureClock} {f.ArrivalStation}{arrivalClock} {f.Stc} {f.Version} {tail}{zone}{periodSuffix}{badgeSuffix}{(string.IsNullOrWhiteSpace(f.Remark) ? "" : " — " + f.Remark)}{(f.Violations.Count == 0 ? "" : " | " + string.Join(", ", f.Violations))}";
    }

    /// <summary>
    /// Both flights must be uncancelled, and the previous arrival station must be non-blank and
    /// match the current departure, ignoring case.
    /// </summary>
    public static bool HasGroundContinuity(GanttFlight? previous, GanttFlight current) => previous is not null
        && !previous.Cancelled && !current.Cancelled
        && !string.IsNullOrWhiteSpace(previous.ArrivalStation)
        && string.Equals(previous.ArrivalStation, current.DepartureStation, StringComparison.OrdinalIgnoreCase);

    public static List<FlightLabel> Labels(IReadOnlyList<GanttFlight> flights, DateTime origin, double scale,
        double top, double width, bool local, Func<string, double> measure, double labelHeight = 16,
        IReadOnlyList<ChartRect>? reserved = null)
    {
        // Candidates carry priorities: 1 is the designator, 2 the stations, 3 the clock times, 4
        // the block duration and 5 the ground time between flights.
        var candidates = new List<FlightLabel>();
        GanttFlight? previous = null;
        foreach (var f in flights)
        {
            var b = Bar(f, origin, scale, top);
            // Labels must fit inside the part of the bar that lies within 0 to width.
            var left = Math.Max(0, b.X);
            var right = Math.Min(width, b.Right);
            var labelY = top + 3;
            var groundY = top + (f.GroundMinutesBefore < 0 ? 32 : 29);
            // A bar wholly left of view gets no labels but can still become previous, so the first
            // visible flight may show ground time back to it.
            if (b.Right <= 0) { if (!f.Cancelled) previous = f; continue; }
            // Once a bar starts past the right edge, later flights are not examined. The exception
            // is a previous arrival still inside the view, whose ground gap may still need a
            // label.
            if (b.X >= width && (previous is null || TimeToX(previous.ArrivalUtc, origin, scale) >= width)) break;
            if (b.X < width && b.Right > 0)
            {
                var designatorWidth = measure(f.FlightDesignator);
                var designatorX = b.X + (b.Width - designatorWidth) / 2;
                // Per-bar labels are tried only when the centred designator fits. For a 60 px bar
                // and a 40 px designator, that designator is 10 px in.
                if (designatorX >= left && designatorX + designatorWidth <= right)
                {
                    Add(1, f.FlightDesignator, designatorX, labelY);
                    Add(2, f.DepartureStation, b.X, labelY);
                    Add(2, f.ArrivalStation, b.Right - measure(f.ArrivalStation), labelY);
                    var departureText = (local ? f.DepartureLocal : f.DepartureUtc).ToString("HHmm", CultureInfo.InvariantCulture);
                    var arrivalText = (local ? f.ArrivalLocal : f.ArrivalUtc).ToString("HHmm", CultureInfo.InvariantCulture);
                    Add(3, departureText, b.X, groundY);
                    Add(3, arrivalText, b.Right - measure(arrivalText), groundY);
                    if (b.Width >= 40)
                    {
                        var duration = Duration.Format(f.BlockMinutes);
                        Add(4, duration, b.X + (b.Width - measure(duration)) / 2, groundY);
                    }
                }
            }
            // Ground labels need continuity, 0–180 minutes and a gap of at least 30 px. With
            // arrival at x 100, departure at 160 and 24 px of text, labelX is 118, which fits.
            if (HasGroundContinuity(previous, f) && f.GroundMinutesBefore is { } groundMinutes and >= 0 and <= 180)
            {
                var previousRight = TimeToX(previous!.ArrivalUtc, origin, scale);
                var currentLeft = b.X;
                if (currentLeft - previousRight >= 30)
                {
                    var text = Duration.Format(groundMinutes);
                    var labelWidth = measure(text);
                    var labelX = (previousRight + currentLeft - labelWidth) / 2;
                    if (labelX >= Math.Max(0, previousRight) && labelX + labelWidth <= Math.Min(width, currentLeft))
                        candidates.Add(new(f.Id, 5, text, new(labelX, top + 29, labelWidth, labelHeight)));
                }
            }
            // Cancelled flights never become previous, so ground gaps span across them.
            if (!f.Cancelled) previous = f;

            // Rejects text that spills past the clipped bar or below the row bottom.
            void Add(int priority, string text, double x, double y)
            {
                var w = measure(text);
                if (x >= left && x + w <= right && y + labelHeight <= top + RowHeight)
                    candidates.Add(new(f.Id, priority, text, new(x, y, w, labelHeight)));
            }
        }
        var result = new List<FlightLabel>();
        var placedDesignators = new HashSet<long>();
        // OrderBy is stable, so within a priority the flights keep their order.
        foreach (var candidate in candidates.OrderBy(c => c.Priority))
        {
            // Designators are processed first, so a flight's stations, times and duration show
            // only if its designator was placed.
            if (candidate.Priority is > 1 and < 5 && !placedDesignators.Contains(candidate.FlightId)) continue;
            if (result.Any(p => p.Bounds.Intersects(candidate.Bounds))) continue;
            // Caller-reserved rectangles block any label that touches them.
            if (reserved?.Any(r => r.Intersects(candidate.Bounds)) == true) continue;
            result.Add(candidate);
            if (candidate.Priority == 1) placedDesignators.Add(candidate.FlightId);
        }
        return result;
    }

    public static GanttData Merge(IReadOnlyList<GanttData> windows)
    {
        // Needs at least one window, and the plan is taken from the first.
        var first = windows[0];
        var result = new GanttData { Plan = first.Plan, FromUtc = windows.Min(w => w.FromUtc), ToUtc = windows.Max(w => w.ToUtc) };
        // Groups and rows are matched by type id and aircraft id across windows. Descriptive
        // fields come from their first occurrence.
        foreach (var typeGroup in windows.SelectMany(w => w.Groups).GroupBy(g => g.AircraftTypeId))
        {
            var firstGroup = typeGroup.First();
            var group = new GanttGroup { AircraftTypeId = firstGroup.AircraftTypeId, AircraftTypeName = firstGroup.AircraftTypeName, IataCode = firstGroup.IataCode, IcaoCode = firstGroup.IcaoCode };
            foreach (var aircraft in typeGroup.SelectMany(g => g.Rows).GroupBy(r => r.AircraftId))
            {
                var firstRow = aircraft.First();
                group.Rows.Add(new GanttRow
                {
                    AircraftId = firstRow.AircraftId, Seq = firstRow.Seq, Tail = firstRow.Tail, Registration = firstRow.Registration,
                    AirlineId = firstRow.AirlineId, AirlineCode = firstRow.AirlineCode, Spare = firstRow.Spare, ValidFrom = firstRow.ValidFrom, ValidTo = firstRow.ValidTo,
                    InServiceWholeWindow = aircraft.All(r => r.InServiceWholeWindow),
                    Flights = Unique(aircraft.SelectMany(r => r.Flights)),
                    HasNotes = aircraft.Any(r => r.HasNotes), HasProblems = aircraft.Any(r => r.HasProblems),
                    Events = aircraft.SelectMany(r => r.Events).GroupBy(e => e.Id).Select(g => g.OrderByDescending(e => e.LockVersion).First()).OrderBy(e => e.StartUtc).ToList()
                });
            }
            result.Groups.Add(group);
        }
        result.Unassigned = Unique(windows.SelectMany(w => w.Unassigned));
        return result;
    }

    /// <summary>
    /// Among copies with one Id, the first copy with a known ground time is kept, otherwise the
    /// first copy. The result is ordered by departure.
    /// </summary>
    private static List<GanttFlight> Unique(IEnumerable<GanttFlight> flights) => flights.GroupBy(f => f.Id).Select(g => g.FirstOrDefault(f => f.GroundMinutesBefore.HasValue) ?? g.First()).OrderBy(f => f.DepartureUtc).ToList();
}

/// <summary>
/// Results of Connector, chosen by ground minutes.
/// </summary>
public enum GroundConnector { None, Overlap, Dotted, DurationOnly }
