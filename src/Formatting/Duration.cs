using System.Globalization;
using System.Text.RegularExpressions;

namespace JalneTix.Wpf.Core.Formatting;
/// <summary>Clock-display duration contract: non-negative hours:minutes, minutes 00-59.</summary>
public static class Duration
{
    /// <summary>Formats a minute count as H:MM, signed when negative.</summary>
    public static string Format(int minutes) => $"{(minutes < 0 ? "-" : "")}{Math.Abs((long)minutes) / 60}:{Math.Abs((long)minutes) % 60:00}";

    /// <summary>Parses H:MM, or plain integer minutes when no colon is present.</summary>
    public static bool TryParse(string? text, out int minutes)
    {
        minutes = 0;
        // With no colon, plain minutes are parsed; NumberStyles.None rejects signs, so "90" gives
        // 90 and "-5" fails.
        if (text is not null && !text.Contains(':'))
        {
            return int.TryParse(text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out minutes);
        }

        var match = Regex.Match(text?.Trim() ?? "", "^([0-9]+)(?::([0-9]{2}))?$");
        if (!match.Success ||
            !long.TryParse(match.Groups[1].Value, NumberStyles.None, CultureInfo.InvariantCulture, out var hours) ||
            hours > int.MaxValue / 60)
        {
            return false;
        }

        var rest = match.Groups[2].Success
            ? int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture)
            : 0;
        var result = hours * 60 + rest;
        // Minutes above 59 fail, e.g. "1:75"; "2:05" gives 125.
        if (rest > 59 || result > int.MaxValue)
        {
            return false;
        }

        minutes = (int)result;
        return true;
    }
}
