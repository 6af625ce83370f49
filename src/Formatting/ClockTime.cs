/*
 * Keeps local times as strict HH:mm text. ClockTime parses and formats that text, and the
 * converter lets JSON read HH:mm, HH:mm:ss or fractional seconds but writes through
 * ClockTime.Format.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JalneTix.Wpf.Core.Formatting;
/// <summary>Validates the zoneless local wall-clock time contract.</summary>
public static class ClockTime
{
    public static bool TryParse(string? text, out TimeOnly time) =>
        TimeOnly.TryParseExact(text, "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out time);

    public static string Format(TimeOnly time) => time.ToString(@"HH\:mm", CultureInfo.InvariantCulture);
}

public class ClockTimeJsonConverter : JsonConverter<TimeOnly>
{
    public override TimeOnly Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
    {
        if (TimeOnly.TryParseExact(
                reader.GetString(),
                ["HH:mm", "HH:mm:ss", "HH:mm:ss.FFFFFFF"],
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out var time))
        {
            return time;
        }

        // A null or non-matching string ends here.
        throw new JsonException("Expected a zoneless clock time.");
    }

    /// <summary>
    /// Seconds are dropped on write, so a value read as 08:30:15 is written back as 08:30.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, TimeOnly value, JsonSerializerOptions options) =>
        writer.WriteStringValue(ClockTime.Format(value));
}
