using System.Globalization;
using System.Text.RegularExpressions;

namespace JalneTix.Wpf.Core.Formatting;
/// <summary>Signed airport time offsets in ±HHH:MM and exact integer storage minutes.</summary>
public static class UtcOffset
{
    /// <summary>Formats an exact-minute offset as ±H:MM.</summary>
    public static string Format(int minutes) => minutes == 0 ? "0:00" : $"{(minutes < 0 ? "-" : "+")}{Math.Abs((long)minutes) / 60}:{Math.Abs((long)minutes) % 60:00}";
    /// <summary>Parses an optionally signed H:MM offset or a bare hour count.</summary>
    public static bool TryParse(string? text, out int minutes)
    {
        minutes = 0;
        var match = Regex.Match(text?.Trim() ?? "", @"^([+-]?)([0-9]+)(?::([0-9]{2}))?$");
        if (!match.Success || !long.TryParse(match.Groups[2].Value, NumberStyles.None, CultureInfo.InvariantCulture, out var hours)) return false;
        var rest = match.Groups[3].Success ? int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture) : 0;
        // Keeps hours * 60 + rest within long; the int range check follows.
        if (rest > 59 || hours > (long.MaxValue - 59) / 60) return false;
        // A bare "+5" means five hours, i.e. 300 minutes.
        var signed = (hours * 60 + rest) * (match.Groups[1].Value == "-" ? -1 : 1);
        if (signed < int.MinValue || signed > int.MaxValue) return false;
        minutes = (int)signed;
        return true;
    }
}
