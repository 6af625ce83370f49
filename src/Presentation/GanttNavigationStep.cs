using JalneTix.Wpf.Core.Models;

namespace JalneTix.Wpf.Core.Presentation;

/// <summary>
/// The Gantt window's span step: one step slides the visible window by
/// the step's duration, Unit-aware (calendar months/years). Named in the
/// UI and shown in a tooltip; <c>FrequencyId</c> names the frequency the
/// step came from, null for a custom step.
/// </summary>
public sealed record GanttNavigationStep(long? FrequencyId, string Name, string Unit, int Count)
{
    /// <summary>
    /// The default step when none is chosen: one calendar day forward or back.
    /// </summary>
    public static GanttNavigationStep OneDay { get; } = new(null, "1 Day", "DAY", 1);

    /// <summary>The step a frequency names.</summary>
    public static GanttNavigationStep FromFrequency(Frequency frequency) =>
        new(frequency.Id, frequency.Name, frequency.Unit, frequency.Count);

    /// <summary>The step named, the length and the span it slides.</summary>
    public string Tooltip => $"Step: {Name} ({Unit switch
    {
        "DAY" => $"{Count} days",
        "WEEK" => $"{7L * Count} days",
        "MONTH" => $"{Count} calendar months",
        "YEAR" => $"{Count} calendar years",
        _ => Unit,
    }})";

    /// <summary>The chart start this step reaches from <paramref
    /// name="start"/> in the given direction.</summary>
    public DateTime Move(DateTime start, int direction)
    {
        // Count times direction is checked, so a product outside int range throws
        // OverflowException instead of wrapping into a step the other way.
        var span = checked(Count * direction);
        // DAY and WEEK add fixed days, but MONTH and YEAR follow the calendar, so Jan 31 plus one
        // month gives Feb 28 or 29.
        return Unit switch
        {
            "DAY" => start.AddDays(span),
            "WEEK" => start.AddDays(7.0 * span),
            "MONTH" => start.AddMonths(span),
            "YEAR" => start.AddYears(span),
            _ => throw new ArgumentException($"Unknown frequency unit: {Unit}"),
        };
    }
}
