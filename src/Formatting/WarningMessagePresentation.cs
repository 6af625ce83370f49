using System.Globalization;
using System.Text.RegularExpressions;

namespace JalneTix.Wpf.Core.Formatting;

/// <summary>Presents ISO dates inside server warning messages as aviation dates.</summary>
public static partial class WarningMessagePresentation
{
    /// <summary>Rewrites standalone yyyy-MM-dd dates as aviation dates with weekday; a following T before a time becomes a space.</summary>
    public static string Format(string? message) => IsoDate().Replace(message ?? "", match =>
    {
        if (!DateOnly.TryParseExact(match.Groups["date"].Value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
        {
            // Well-shaped but impossible dates such as 2026-02-30 are left unchanged.
            return match.Value;
        }

        var weekday = date.ToString("ddd", CultureInfo.InvariantCulture).ToUpperInvariant();
        var separator = match.Groups["separator"].Success ? " " : "";
        return AviationDate.Format(date) + "-" + weekday + separator;
    });

    /// <summary>
    /// Surrounding digits must not touch the date; the T is consumed only when HH:mm follows, so
    /// "2026-10-25T08:00" becomes "25OCT26-SUN 08:00".
    /// </summary>
    [GeneratedRegex(@"(?<!\d)(?<date>\d{4}-\d{2}-\d{2})(?!\d)(?<separator>T(?=\d{2}:\d{2}))?", RegexOptions.CultureInvariant)]
    private static partial Regex IsoDate();
}
