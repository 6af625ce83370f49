using System;
using System.Collections.Generic;
using System.Linq;
using JalneTix.Wpf.Core.Models;

namespace JalneTix.Wpf.Core.Presentation;

/// <summary>
/// Pure decisions for the Flight Schedule flow. The view sequences the API calls, and these
/// methods answer the questions the view needs decided.
/// </summary>
public static class FlightWorkflow
{
    /// <summary>Undo is offered while the given user has at least one change that is not undone.</summary>
    public static bool CanUndo(IEnumerable<FlightChangeSet> history, string username) =>
        history.Any(c => c.Username == username && !c.Undone);

    /// <summary>Redo exists while some change in the history is redoable.</summary>
    public static bool CanRedo(IEnumerable<FlightChangeSet> history) => history.Any(c => c.Redoable);

    /// <summary>The period that gets written back is the first operating date through the last (SplitSchedule).</summary>
    public static (DateOnly From, DateOnly Until) SplitDates(IEnumerable<GanttFlight> flights)
    {
        // A flight without an operating date counts on the calendar day of its UTC departure. That
        // day can differ from the local operating day.
        var dates = flights.Select(f => f.OperatingDate ?? DateOnly.FromDateTime(f.DepartureUtc)).ToArray();
        // Min and Max throw InvalidOperationException when there are no flights, because DateOnly
        // is a value type. So the caller must pass at least one flight.
        return (dates.Min(), dates.Max());
    }

    /// <summary>
    /// The header the API rewrites a flight with: no plan or period, no period clearing flag,
    /// no effective/discontinue dates, no explicit weekday mask and no version. The window is
    /// defined by its legs alone.
    /// </summary>
    public static FlightScheduleDto SplitChanges(FlightScheduleDto header, List<FlightScheduleLegDto> legs)
    {
        // The header passed in is changed in place and returned as the same instance, so the
        // caller's object is cleared too.
        header.PlanId = null;
        header.PeriodId = null;
        header.ClearPeriod = null;
        header.Effective = null;
        header.Discontinue = null;
        header.WeekDays = null;
        header.Version = null;
        header.FlightScheduleLegs = legs;
        return header;
    }
}
