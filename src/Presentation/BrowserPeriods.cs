/*
 * Picks a browser row's schedule parts, trims them to the working window and turns each into a
 * split request stamped with the saved schedule's versions.
 */
using JalneTix.Wpf.Core.Models;
using System.Text.Json;

namespace JalneTix.Wpf.Core.Presentation;

public static class BrowserPeriods
{
    public static FlightBrowserPart? ClampToWorkingRange(
        FlightBrowserPart part, FlightSchedule schedule, WorkingRange range, DateOnly today)
    {
        // The window comes from the working range and the schedule's own end date; a null window
        // means nothing is workable, so the part is dropped.
        var window = WorkingScheduleOperation.For(
            range, schedule, DateOnly.FromDateTime(schedule.Discontinue), today);
        if (window is null)
            return null;
        // Intersects the two ranges: a part from 1 to 31 Mar with a window from 10 Mar to 20 Apr
        // gives 10 to 31 Mar, and disjoint ranges leave from after to, which returns null.
        var from = part.Effective > window.From ? part.Effective : window.From;
        var to = part.Discontinue < window.To ? part.Discontinue : window.To;
        return from > to ? null : new FlightBrowserPart
        {
            ScheduleId = part.ScheduleId,
            Effective = from,
            Discontinue = to
        };
    }

    public static IReadOnlyList<FlightBrowserPart> SelectParts(
        FlightBrowserRegular row, long? scheduleId, bool all)
        => !all
            ? row.Parts.Where(part => part.ScheduleId == scheduleId).ToArray()
            : row.Parts.ToArray();

    public static BrowserPartWrite Write(
        FlightBrowserPart part, FlightSchedule saved,
        FlightScheduleDto changes, WeekDays days, bool forceSplit)
    {
        // The part covers the whole saved period only if it spans both saved dates; anything
        // shorter needs a split.
        var fullPeriod = part.Effective <= DateOnly.FromDateTime(saved.Effective)
            && part.Discontinue >= DateOnly.FromDateTime(saved.Discontinue);
        // The JSON round trip yields a separate copy, so the leg version writes below do not reach
        // the caller's changes.
        var copied = JsonSerializer.Deserialize<FlightScheduleDto>(JsonSerializer.Serialize(changes))!;
        FlightWorkflow.SplitChanges(copied, copied.FlightScheduleLegs);
        // Each leg takes the version of the saved leg with the same LegNo, or null when none
        // matches.
        foreach (var leg in copied.FlightScheduleLegs ?? [])
            leg.Version = saved.FlightScheduleLegs.FirstOrDefault(existing => existing.LegNo == leg.LegNo)?.Version;
        return new BrowserPartWrite(
            part,
            saved.Version,
            forceSplit || !fullPeriod,
            new ScheduleSplitDto
            {
                Version = saved.Version,
                From = part.Effective,
                To = part.Discontinue,
                WeekDays = days,
                Changes = copied
            });
    }
}
