using JalneTix.Wpf.Core.Models;

namespace JalneTix.Wpf.Core.Presentation;

/// <summary>A screen rectangle in canvas coordinates.</summary>
public readonly record struct ChartRect(double X, double Y, double Width, double Height)
{
    public double Right => X + Width;
    public double Bottom => Y + Height;

    public bool Contains(double x, double y) => x >= X && x <= Right && y >= Y && y <= Bottom;
    /// <summary>
    /// Horizontal edges get 2 units of slack, so bars up to 2 apart still count as touching;
    /// vertical overlap must be strict.
    /// </summary>
    public bool Intersects(ChartRect other) => X < other.Right + 2 && Right + 2 > other.X
        && Y < other.Bottom && Bottom > other.Y;
}

/// <summary>What is under the cursor. IsRowHeader is set when the pointer is over a row in the frozen column.</summary>
public record ChartHit(ChartRow? Row, GanttFlight? Flight, bool IsRowHeader, AircraftEvent? Event = null);

/// <summary>Pointer semantics for the surface, as data the unit tests diff directly.</summary>
public static class GanttInteraction
{
    /// <summary>Hit-test: the header height is removed and the vertical scroll offset added before the row lookup.</summary>
    public static ChartHit Hit(IReadOnlyList<ChartRow> rows, double x, double y, double frozenWidth,
        double headerHeight, double verticalOffset, DateTime origin, double scale)
    {
        if (x < 0 || y < headerHeight) return new ChartHit(null, null, false);

        // Canvas y to chart y: with a 40 header and 200 scrolled, pointer y 80 maps to chart y
        // 240.
        double chartY = y - headerHeight + verticalOffset;
        var row = GanttLayout.RowAt(rows, chartY);
        bool frozen = x < frozenWidth;

        var flight = row is null || frozen ? null : GanttLayout.Hit(row, x - frozenWidth, chartY, origin, scale);
        // A flight bar wins; events are tested only where no flight was hit.
        var evt = row is null || frozen || flight is not null ? null : AircraftEventLayout.Hit(row, x - frozenWidth, chartY, origin, scale);

        return new ChartHit(row, flight, frozen && row is not null, evt);
    }

    /// <summary>Drag ghosts: the dragged flights' bars at the target row top. Does not move any live state.</summary>
    public static List<ChartRect> DragGhosts(IEnumerable<GanttFlight> flights, DateTime origin, double scale, double targetTop)
        => flights.Select(f => GanttLayout.Bar(f, origin, scale, targetTop)).ToList();

    /// <summary>The readable-range rule. The window only ever GROWS so a new extreme flight can extend it.</summary>
    public static (DateTime Origin, double VisibleMinutes) WarningWindow(IReadOnlyList<GanttFlight> flights,
        double visibleMinutes)
    {
        // Needs at least one flight, as Min and Max throw on an empty list. Departures from 06:00
        // and arrivals to 18:00 give origin 05:30 and 780 minutes.
        var origin = flights.Min(f => f.DepartureUtc).AddMinutes(-30);
        double need = (flights.Max(f => f.ArrivalUtc) - origin).TotalMinutes + 30;
        return (origin, Math.Max(visibleMinutes, need));
    }

    /// <summary>Decorative diagonal hatching for a cancelled bar, clipped to the visible range.</summary>
    public static IEnumerable<ChartLine> CancelledHatching(ChartRect bar, double visibleLeft, double visibleRight)
    {
        double start = bar.X - bar.Height;
        // Skips whole 6-unit steps whose stroke ends left of visibleLeft, keeping the grid
        // anchored at the bar. Bar X 100, height 20, left 200: start becomes 182.
        start += Math.Max(0, Math.Ceiling((visibleLeft - bar.Height - start) / 6))
            * 6;
        double end = Math.Min(bar.Right, visibleRight);

        // Each stroke rises one bar height to the right, so it can reach past the bar's right
        // edge.
        for (double x = start; x < end; x += 6) yield return new ChartLine(x, bar.Bottom, x + bar.Height, bar.Y);
    }

    /// <summary>The revert confirmation: exactly the override columns this flight actually had set.
    /// Empty for flights without a schedule id.</summary>
    public static string[] RevertFields(GanttFlight flight)
    {
        if (flight.ScheduleId is not > 0) return [];
        var fields = new List<string>();
        if (flight.TailLocked) fields.Add("TAIL");
        if (flight.TimeOverride) fields.Add("TIME");
        if (flight.EquipmentOverride) fields.Add("EQUIPMENT");
        if (flight.FlightTypeOverride) fields.Add("FLIGHT_TYPE");
        if (flight.Cancelled) fields.Add("CANCEL");
        return [.. fields];
    }
}

/// <summary>The multi-selection state: a set of flight ids and up to two aircraft ids.</summary>
public class GanttSelection
{
    private readonly HashSet<long> _flights = [];
    private readonly List<long> _aircraft = [];

    public IReadOnlySet<long> Flights => _flights;
    public IReadOnlyList<long> Aircraft => _aircraft;

    public void SelectFlight(long id, bool extend)
    {
        if (!extend) _flights.Clear();
        // Extend toggles the id; otherwise the selection becomes just this flight.
        if (!extend || !_flights.Remove(id)) _flights.Add(id);
    }

    /// <summary>Up to TWO aircraft (a transfer's source and destination); a third drops the oldest.</summary>
    public void SelectAircraft(long id, bool extend)
    {
        if (!extend) _aircraft.Clear();
        if (_aircraft.Remove(id)) return;
        // Index 0 is the earliest selection still held.
        if (_aircraft.Count == 2) _aircraft.RemoveAt(0);
        _aircraft.Add(id);
    }

    /// <summary>Selection never names something that is no longer on the surface — a day change or an
    /// external mutation wipes identity before the next command reads it.</summary>
    public void Retain(GanttData data)
    {
        var rows = data.Groups.SelectMany(g => g.Rows).ToList();
        // Unassigned flights stay selectable; aircraft survive only if a row still shows them.
        var ids = rows.SelectMany(r => r.Flights).Concat(data.Unassigned).Select(f => f.Id).ToHashSet();
        _flights.IntersectWith(ids);
        _aircraft.RemoveAll(id => !rows.Any(r => r.AircraftId == id));
    }

    public void Clear()
    {
        _flights.Clear();
        _aircraft.Clear();
    }
}
