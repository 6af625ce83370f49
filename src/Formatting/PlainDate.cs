using System.Globalization;

namespace JalneTix.Wpf.Core.Formatting;
/// <summary>Plain server-local calendar dates used by maintenance and service periods.</summary>
public static class PlainDate
{
    /// <summary>Formats a nullable date-only value without a time zone; a calendar date and its unspecified-time instant identify the same server-local day.</summary>
    public static string? Format(DateOnly? date) => date?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    /// <summary>Parses strict yyyy-MM-dd optional fields, rejecting impossible dates.</summary>
    public static bool TryParseOptional(string? text, out DateOnly? date)
    {
        date = null;
        // A blank field is valid and yields null.
        if (string.IsNullOrWhiteSpace(text)) return true;
        if (!DateOnly.TryParseExact(text.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var value))
            return false;
        date = value;
        return true;
    }

    /// <summary>True when <paramref name="today"/> is outside an inclusive plain-date range.</summary>
    public static bool IsOutsideInclusivePeriod(DateOnly today, DateOnly? from, DateOnly? to) =>
        (from is not null && today < from.Value) || (to is not null && today > to.Value);
}
