/*
 * Reads and writes zoneless local date-times as yyyy-MM-ddTHH:mm:ss text, both directly and
 * through a JSON converter, and both parse paths yield values of unspecified kind.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JalneTix.Wpf.Core.Formatting;
/// <summary>Zone-less local date-times exchanged as yyyy-MM-ddTHH:mm:ss.</summary>
public static class LocalDateTime
{
    public const string Pattern = "yyyy-MM-dd'T'HH:mm:ss";

    /// <summary>
    /// Fractional seconds and the kind are not written, so 14:05:30.5 formats as ...T14:05:30.
    /// </summary>
    public static string Format(DateTime value) => value.ToString(Pattern, CultureInfo.InvariantCulture);

    public static bool TryParse(string? text, out DateTime value)
    {
        // Only the exact pattern passes, so fractions or a trailing offset make this return false.
        if (!DateTime.TryParseExact(text, Pattern, CultureInfo.InvariantCulture, DateTimeStyles.None, out value)) return false;
        value = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
        return true;
    }
}

public class LocalDateTimeJsonConverter : JsonConverter<DateTime>
{
    public override DateTime Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
    {
        // Reading accepts the fractional seconds that TryParse rejects, and writing drops them
        // again.
        if (DateTime.TryParseExact(
                reader.GetString(),
                ["yyyy-MM-dd'T'HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF"],
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out var value))
        {
            return DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
        }

        throw new JsonException("Expected a zoneless date-time in yyyy-MM-ddTHH:mm:ss format.");
    }

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options) =>
        writer.WriteStringValue(LocalDateTime.Format(value));
}
