/*
 * Converts between calendar dates and upper-case aviation text such as 25OCT26, builds flight-date
 * and clock-time labels, and turns entered date and time fields into the wire text of PlainDate or
 * LocalDateTime. Format and TryParse are paired: Format shortens only years 2000-2099, which is
 * exactly the range the parse culture maps two-digit years into, so formatted text parses back to
 * the same date.
 */
using System.Globalization;

namespace JalneTix.Wpf.Core.Formatting;
/// <summary>Aviation dates and times supplied by the existing GUI specification.</summary>
public static class AviationDate
{
    private static readonly CultureInfo InputCulture = CreateCulture();

    private static CultureInfo CreateCulture()
    {
        var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        // Setting TwoDigitYearMax to 2099 makes two-digit years resolve within 2000-2099, so
        // 25OCT26 parses as 2026.
        culture.DateTimeFormat.Calendar = new GregorianCalendar { TwoDigitYearMax = 2099 };
        return culture;
    }

    /// <summary>
    /// For example, 2026-10-25 gives 25OCT26, while 1999-10-25 keeps four digits as 25OCT1999.
    /// </summary>
    public static string Format(DateOnly date) => date.ToString(
        date.Year is >= 2000 and <= 2099 ? "ddMMMyy" : "ddMMMyyyy",
        CultureInfo.InvariantCulture).ToUpperInvariant();

    public static string Format(DateTime date) => Format(DateOnly.FromDateTime(date));

    public static string FlightDate(DateTime date)
    {
        return date.ToString("ddd", CultureInfo.InvariantCulture).ToUpperInvariant() + "/" + Format(date);
    }

    public static bool TryParse(string? text, out DateOnly date) => DateOnly.TryParseExact(
        text?.Trim(), ["ddMMMyy", "ddMMMyyyy"], InputCulture, DateTimeStyles.AllowWhiteSpaces, out date);

    /// <summary>Displays source fractional seconds when present; otherwise omits them.</summary>
    public static string Time(DateTime date) => date.ToString(
        date.Ticks % TimeSpan.TicksPerSecond == 0
            ? (date.Second == 0 ? @"HH\:mm" : @"HH\:mm\:ss")
            : @"HH\:mm\:ss.FFFFFFF",
        CultureInfo.InvariantCulture);

    /// <summary>Converts validated date and optional time fields to existing wire text.</summary>
    public static bool TryToIso(string? dateText, string? timeText, bool includeTime, out string? iso)
    {
        iso = null;
        if (string.IsNullOrWhiteSpace(dateText))
        {
            // With no date, this succeeds with null text only when no time was typed either, so a
            // time without a date fails.
            return !includeTime || string.IsNullOrWhiteSpace(timeText);
        }

        if (!TryParse(dateText, out var date))
        {
            return false;
        }

        if (!includeTime)
        {
            iso = PlainDate.Format(date);
            return true;
        }

        // A blank time means midnight, so 25OCT26 with no time text yields 2026-10-25T00:00:00;
        // seconds are optional.
        if (!TimeOnly.TryParseExact(
                string.IsNullOrWhiteSpace(timeText) ? "00:00" : timeText.Trim(),
                ["HH:mm", "HH:mm:ss"],
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out var time))
        {
            return false;
        }

        var value = date.ToDateTime(time, DateTimeKind.Unspecified);
        iso = LocalDateTime.Format(value);
        return true;
    }
}
