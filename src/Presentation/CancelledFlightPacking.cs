/*
 * Lays out Gantt rows so that cancelled flights sit in extra lanes beside a row's operating
 * flights without overlapping them or each other. Pack stacks rows from top to bottom and records
 * each flight's vertical offset. Labels then uses those offsets to place cancelled-flight labels,
 * and ZoomOffset compares two Pack results to keep the row under the pointer in place.
 */
using JalneTix.Wpf.Core.Formatting;
using JalneTix.Wpf.Core.Models;

namespace JalneTix.Wpf.Core.Presentation;

public static class CancelledFlightPacking
{
    /// <summary>
    /// Horizontal padding added to every span, so that neighbouring boxes in a lane stay apart.
    /// </summary>
    public const double Gap = 6;

    public static string Heading(GanttFlight flight)
        => $"{flight.DepartureStation} {flight.FlightDesignator} {flight.ArrivalStation}";

    public static string Times(GanttFlight flight, bool local)
    {
        var start = local ? flight.DepartureLocal : flight.DepartureUtc;
        var end = local ? flight.ArrivalLocal : flight.ArrivalUtc;
        return start.ToString("HHmm", System.Globalization.CultureInfo.InvariantCulture) + " "
            + Duration.Format(flight.BlockMinutes) + " "
            + end.ToString("HHmm", System.Globalization.CultureInfo.InvariantCulture);
    }

    public static ChartRect Span(GanttFlight flight, DateTime origin, double scale, bool local, Func<string, double> measure)
    {
        var bar = GanttLayout.Bar(flight, origin, scale, 0);
        // The box is as wide as the bar or the longer of the two text lines; its Y is 0 because
        // lanes test only horizontal overlap.
        var width = Math.Max(measure(Heading(flight)), measure(Times(flight, local)));
        return new(bar.X, 0, Math.Max(bar.Width, width) + Gap, GanttLayout.RowHeight);
    }

    public static List<ChartRow> Pack(
        IReadOnlyList<ChartRow> rows, DateTime origin, double scale, double width,
        bool local, Func<string, double> measure, double rowZoom = 1)
    {
        var packed = new List<ChartRow>();
        var top = 0d;
        // Dividing width by scale turns the visible width into minutes, so only flights
        // overlapping origin to end are packed.
        var end = origin.AddMinutes(width / scale);
        var laneHeight = GanttLayout.RowHeight * Math.Clamp(rowZoom, 1, 2.5);
        foreach (var chart in rows)
        {
            // A separator gap is inserted whenever the group changes between consecutive rows.
            if (packed.Count > 0 && packed[^1].Group != chart.Group) top += GanttLayout.SeparatorHeight;
            var flights = chart.Row.Flights
                .Where(flight => flight.DepartureUtc < end && flight.ArrivalUtc > origin)
                .ToList();
            List<List<ChartRect>> lanes = [new()];
            // On a normal row with cancellations, lane 0 is held by operating bars and their
            // priority-5 labels; on a cancel line, lane 0 starts empty.
            if (!chart.Row.IsCancelLine && flights.Any(flight => flight.Cancelled))
            {
                var operating = flights.Where(flight => !flight.Cancelled).ToList();
                lanes[0].AddRange(operating.Select(flight => Span(flight, origin, scale, local, measure)));
                lanes[0].AddRange(GanttLayout.Labels(operating, origin, scale, 0, width, local, measure, 16)
                    .Where(label => label.Priority == 5)
                    .Select(label => label.Bounds));
            }
            // Every flight starts centred in its lane; flight Ids must be unique within a row, or
            // ToDictionary throws.
            var offsets = chart.Row.Flights.ToDictionary(flight => flight.Id, _ => (laneHeight - GanttLayout.RowHeight) / 2);
            foreach (var flight in flights.Where(flight => flight.Cancelled).OrderBy(flight => flight.DepartureUtc).ThenBy(flight => flight.Id))
            {
                var span = Span(flight, origin, scale, local, measure);
                // This is first fit in departure order: a span fits a lane if it lies wholly left
                // or right of every box there, and touching edges count as fitting. Two
                // overlapping cancellations beside an operating flight take lanes 1 and 2, so the
                // row gets three lanes.
                var level = lanes.FindIndex(lane => lane.All(other => span.Right <= other.X || span.X >= other.Right));
                if (level < 0)
                {
                    level = lanes.Count;
                    lanes.Add(new());
                }
                lanes[level].Add(span);
                offsets[flight.Id] += level * laneHeight;
            }
            packed.Add(chart with
            {
                Top = top,
                Height = lanes.Count * laneHeight,
                FlightOffsets = offsets,
                Levels = lanes.Count,
                LaneHeight = laneHeight
            });
            top += lanes.Count * laneHeight;
        }

        return packed;
    }

    public static List<FlightLabel> Labels(ChartRow row, DateTime origin, double scale, double width, bool local, Func<string, double> measure, double labelHeight)
    {
        var result = new List<FlightLabel>();
        foreach (var flight in row.Row.Flights.Where(flight => flight.Cancelled))
        {
            // Each label is placed at the top of its cancelled flight's own lane.
            var top = row.FlightTop(flight.Id);
            result.AddRange(GanttLayout.Labels([flight], origin, scale, top, width, local, measure, labelHeight));
        }

        return result;
    }

    public static double ZoomOffset(
        IReadOnlyList<ChartRow> before, IReadOnlyList<ChartRow> after, double pointerY,
        double currentOffset, double maximum)
    {
        // Finds the aircraft row under the pointer in content coordinates, then keeps the same
        // fraction of that row under the pointer after the layout changes.
        var oldRow = GanttLayout.RowAt(before, pointerY + currentOffset);
        var newRow = oldRow is null ? null : after.FirstOrDefault(item => item.Row.AircraftId == oldRow.Row.AircraftId);
        if (oldRow is null || newRow is null) return Math.Clamp(currentOffset, 0, maximum);
        // Example: an old row with top 100 and height 40, with pointer 30 and offset 90, gives
        // 0.5; a new row with top 200 and height 80 then gives 240 − 30 = 210 before clamping.
        var relative = (pointerY + currentOffset - oldRow.Top) / oldRow.Height;
        return Math.Clamp(newRow.Top + relative * newRow.Height - pointerY, 0, maximum);
    }
}
