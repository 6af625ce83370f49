using System.Globalization;
using JalneTix.Wpf.Core.Formatting;
using JalneTix.Wpf.Core.Models;

namespace JalneTix.Wpf.Core.Presentation;

/// <summary>
/// Date messages of the schedule form: the hint explaining the save-time
/// adjustment, the hint after the weekdays trimmed the range, and the
/// message naming the adjusted dates.
/// </summary>
public static class ScheduleDatePresentation
{
    /// <summary>
    /// The hint states the save rule: dates move to the first departure of the first and last
    /// operating days, and an overnight flight from the last day still counts.
    /// </summary>
    public const string AdjustmentHint =
        "Adjusted on save to the first departure of the first and last operating days. Discontinue is the date of the last departure; an overnight flight departing that day still operates and lands the next day.";

    /// <summary>
    /// Shown after a weekday change trims the range; the range is not widened again by itself.
    /// </summary>
    public const string WeekdayHint =
        "The date range was trimmed to the old weekdays; re-enter Effective/Discontinue (or re-select the period) to extend it.";

    /// <summary>True when the new weekdays include a day the saved ones
    /// did not — such an edit must not be written silently.</summary>
    public static bool Widened(WeekDays? saved, WeekDays current)
    {
        // With nothing saved, every selected weekday counts as widened.
        saved ??= new WeekDays();
        // Narrowing or keeping days returns false; only a newly added day makes this true.
        return current.Mon && !saved.Mon || current.Tue && !saved.Tue
            || current.Wed && !saved.Wed || current.Thu && !saved.Thu
            || current.Fri && !saved.Fri || current.Sat && !saved.Sat
            || current.Sun && !saved.Sun;
    }

    public static string Adjusted(DateTime from, DateTime to) =>
        $"Dates adjusted to {Stamp(from)} – {Stamp(to)}.";

    /// <summary>
    /// The time is formatted with the invariant culture, so HHmm always prints as four digits, e.g.
    /// 0905.
    /// </summary>
    private static string Stamp(DateTime value) =>
        $"{AviationDate.Format(value)} {value.ToString("HHmm", CultureInfo.InvariantCulture)}";
}
