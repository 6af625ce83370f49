/*
 * Fixes the text shapes the client uses for aviation dates, clock times, ISO local date-times,
 * durations and UTC offsets. It also covers the JSON converters, the masked date and time entry,
 * and the picker labels built on these shapes. Each test sends sample text or values through the
 * parse and format helpers and checks both the accepted and the rejected shapes. Several rejection
 * cases also confirm that a failed parse leaves its out value at zero or null.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using JalneTix.Wpf.Core.Formatting;
using JalneTix.Wpf.Core.Models;

namespace JalneTix.Wpf.Core.Tests;

public class FormattingTests
{
    [Fact]
    public void F1_AviationDate_FormatsAndParses()
    {
        // Months are upper-case three-letter abbreviations. The DateOnly case is written with a
        // two-digit year and the DateTime case with a four-digit year. FlightDate puts the
        // three-letter weekday and a slash in front of the date.
        Assert.Equal("25OCT26", AviationDate.Format(new DateOnly(2026, 10, 25)));
        Assert.Equal("25OCT1999", AviationDate.Format(new DateTime(1999, 10, 25)));
        Assert.Equal("SUN/25OCT26", AviationDate.FlightDate(new DateTime(2026, 10, 25, 8, 0, 0)));
        // TryParse trims the text and ignores case. It accepts either year width and rejects a day
        // of 32.
        Assert.True(AviationDate.TryParse(" 25oct26 ", out var date));
        Assert.Equal(new DateOnly(2026, 10, 25), date);
        Assert.True(AviationDate.TryParse("25OCT1999", out date));
        Assert.Equal(1999, date.Year);
        Assert.False(AviationDate.TryParse("32OCT26", out _));
        // Time leaves out the seconds when they are zero. It shows one fraction digit when
        // milliseconds are present: 08:05, 08:05:09, 08:05:09.5.
        Assert.Equal("08:05", AviationDate.Time(new DateTime(2026, 10, 25, 8, 5, 0)));
        Assert.Equal("08:05:09", AviationDate.Time(new DateTime(2026, 10, 25, 8, 5, 9)));
        Assert.Equal("08:05:09.5", AviationDate.Time(new DateTime(2026, 10, 25, 8, 5, 9, 500)));

        // TryToIso joins the date with an optional time. When the time is included, a blank time
        // means midnight; when it is not, only the date is returned. A blank date together with a
        // blank time succeeds with a null result, meaning nothing was entered rather than an
        // error.
        Assert.True(AviationDate.TryToIso("25OCT26", "08:30", true, out var iso));
        Assert.Equal("2026-10-25T08:30:00", iso);
        Assert.True(AviationDate.TryToIso("25OCT26", null, false, out iso));
        Assert.Equal("2026-10-25", iso);
        Assert.True(AviationDate.TryToIso("25OCT26", " ", true, out iso));
        Assert.Equal("2026-10-25T00:00:00", iso);
        Assert.True(AviationDate.TryToIso(" ", "", true, out iso));
        Assert.Null(iso);
    }

    [Theory]
    [InlineData("", "08:00", true)]
    [InlineData("25XYZ26", "", false)]
    [InlineData("25OCT26", "08:00:00.5", true)]
    [InlineData("25OCT26", "24:00", true)]
    public void F1_AviationDate_TryToIsoRejects(string date, string time, bool includeTime)
    {
        // A missing date with a time, an unknown month, fractional seconds and hour 24 are each
        // rejected, and in every case iso is reset to null.
        Assert.False(AviationDate.TryToIso(date, time, includeTime, out var iso));
        Assert.Null(iso);
    }

    /// <summary>
    /// This class only attaches the two custom converters to properties, so the serializer goes
    /// through them.
    /// </summary>
    sealed class Times
    {
        [JsonConverter(typeof(ClockTimeJsonConverter))]
        public TimeOnly Clock { get; set; }
        [JsonConverter(typeof(LocalDateTimeJsonConverter))]
        public DateTime Stamp { get; set; }
    }

    [Fact]
    public void F2_ClockAndLocalDateTime_PlainAndJson()
    {
        Assert.True(ClockTime.TryParse("07:45", out var clock));
        Assert.Equal("07:45", ClockTime.Format(clock));
        // ClockTime requires a two-digit hour, so 7:45 fails.
        Assert.False(ClockTime.TryParse("7:45", out _));
        Assert.True(LocalDateTime.TryParse("2026-10-25T08:30:00", out var stamp));
        Assert.Equal(DateTimeKind.Unspecified, stamp.Kind);
        Assert.Equal("2026-10-25T08:30:00", LocalDateTime.Format(stamp));
        // The plain LocalDateTime parser rejects fractional seconds, although the JSON converter
        // below accepts milliseconds.
        Assert.False(LocalDateTime.TryParse("2026-10-25T08:30:00.5", out _));
        Assert.Equal("2026-10-25", PlainDate.Format(new DateOnly(2026, 10, 25)));
        Assert.Null(PlainDate.Format(null));
        // TryParseOptional treats blank text as a successful parse of null and rejects a day that
        // does not exist in its month.
        Assert.True(PlainDate.TryParseOptional(" ", out var none) && none is null);
        Assert.True(PlainDate.TryParseOptional("2026-10-25", out var day) && day == new DateOnly(2026, 10, 25));
        Assert.False(PlainDate.TryParseOptional("2026-02-30", out _));
        // A null start leaves the period open at the start, and both bounds are inclusive. A day
        // after the end is outside, while a day equal to both start and end is inside.
        Assert.True(PlainDate.IsOutsideInclusivePeriod(new(2026, 11, 1), null, new(2026, 10, 31)));
        Assert.False(PlainDate.IsOutsideInclusivePeriod(new(2026, 10, 31), new(2026, 10, 31), new(2026, 10, 31)));

        var read = JsonSerializer.Deserialize<Times>("""{"Clock":"08:30:15","Stamp":"2026-10-25T08:30:00.250"}""")!;
        Assert.Equal(new TimeOnly(8, 30, 15), read.Clock);
        // The converter reads the .250 fraction as 250 milliseconds and keeps Kind Unspecified.
        Assert.Equal(new DateTime(2026, 10, 25, 8, 30, 0, 250), read.Stamp);
        Assert.Equal(DateTimeKind.Unspecified, read.Stamp.Kind);
        // On writing, the clock time drops its seconds (08:30:15 becomes 08:30) and the stamp
        // drops its milliseconds.
        Assert.Equal("""{"Clock":"08:30","Stamp":"2026-10-25T08:30:00"}""", JsonSerializer.Serialize(read));
    }

    /// <summary>
    /// Each of these must throw: null for a non-nullable time, a single-digit hour, a zoned stamp
    /// with Z, and a date without a time.
    /// </summary>
    [Theory]
    [InlineData("""{"Clock":null}""")]
    [InlineData("""{"Clock":"8:30"}""")]
    [InlineData("""{"Stamp":"2026-10-25T08:30:00Z"}""")]
    [InlineData("""{"Stamp":"2026-10-25"}""")]
    public void F2_JsonConverters_RejectZonedOrMalformed(string json) =>
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<Times>(json));

    [Fact]
    public void F3_DurationAndOffset_FormatAndParse()
    {
        // Duration writes a signed minute count as H:MM: 125 gives 2:05 and -90 gives -1:30.
        Assert.Equal(["2:05", "0:00", "-1:30"], new[] { 125, 0, -90 }.Select(Duration.Format));
        Assert.True(Duration.TryParse("2:05", out var minutes));
        Assert.Equal(125, minutes);
        // Besides H:MM, TryParse accepts a bare minute count with surrounding spaces.
        Assert.True(Duration.TryParse(" 90 ", out minutes));
        Assert.Equal(90, minutes);
        // UtcOffset puts + before positive offsets and no sign before zero. A bare hour such as +5
        // parses as 300 minutes.
        Assert.Equal(["+5:30", "0:00", "-1:30"], new[] { 330, 0, -90 }.Select(UtcOffset.Format));
        Assert.True(UtcOffset.TryParse("+5", out minutes));
        Assert.Equal(300, minutes);
        Assert.True(UtcOffset.TryParse("-1:30", out minutes));
        Assert.Equal(-90, minutes);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("-5")]
    [InlineData("1:75")]
    [InlineData("1:5")]
    [InlineData("99999999:00")]
    public void F3_Duration_Rejects(string? text)
    {
        // Null, negative values, minutes of 60 or more, single-digit minutes and an hour count too
        // large to hold all fail, and each leaves minutes at 0.
        Assert.False(Duration.TryParse(text, out var minutes));
        Assert.Equal(0, minutes);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("+1:60")]
    [InlineData("5h")]
    [InlineData("99999999:00")]
    public void F3_UtcOffset_Rejects(string? text) => Assert.False(UtcOffset.TryParse(text, out _));

    [Fact]
    public void F4_DateTimeEntry_TypesErasesAndValidates()
    {
        // Typing into an empty date field upper-cases the input and pads it with underscores to
        // the seven-character mask. The caret ends after the typed characters and the flag is
        // true.
        var typed = DateTimeEntry.Type("", 0, 0, "25o", DateTimeEntryKind.Date);
        Assert.Equal(new EntryEdit("25O____", 3, true), typed);
        // A digit typed where a month letter belongs leaves the text and caret unchanged, and the
        // flag comes back false.
        Assert.Equal(new EntryEdit("25O____", 3, false), DateTimeEntry.Type("25O____", 3, 0, "1", DateTimeEntryKind.Date));
        // For a time, typing two digits moves the caret past the colon, to 3.
        Assert.Equal(new EntryEdit("12:__", 3, true), DateTimeEntry.Type("", 0, 0, "12", DateTimeEntryKind.Time));
        // Pasting trims whitespace, and a date pasted with a four-digit year is kept as pasted.
        Assert.Equal(new EntryEdit("12:30", 5, true), DateTimeEntry.Type("", 0, 0, " 12:30 ", DateTimeEntryKind.Time, paste: true));
        Assert.Equal("25OCT2026", DateTimeEntry.Type("", 0, 0, "25OCT2026", DateTimeEntryKind.Date, paste: true).Text);

        // Backspace just after the colon skips back over it, blanks the second hour digit and
        // leaves the caret at 1. Delete at the colon skips forward, blanks the first minute digit
        // and leaves the caret at 3.
        Assert.Equal(new EntryEdit("1_:30", 1, true), DateTimeEntry.Erase("12:30", 3, 0, backspace: true, DateTimeEntryKind.Time));
        Assert.Equal(new EntryEdit("12:_0", 3, true), DateTimeEntry.Erase("12:30", 2, 0, backspace: false, DateTimeEntryKind.Time));
        // When only mask characters would remain, the text collapses to empty. Erasing a selection
        // of the whole text also clears it.
        Assert.Equal(new EntryEdit("", 0, true), DateTimeEntry.Erase("1_:__", 1, 0, backspace: true, DateTimeEntryKind.Time));
        Assert.Equal(new EntryEdit("", 0, true), DateTimeEntry.Erase("25OCT26", 0, 7, backspace: true, DateTimeEntryKind.Date));

        // Error returns null for valid or blank input and a format hint for a partial date or an
        // out-of-range hour.
        Assert.Null(DateTimeEntry.Error("25OCT26", DateTimeEntryKind.Date));
        Assert.Null(DateTimeEntry.Error(" ", DateTimeEntryKind.Time));
        Assert.Equal("Enter a valid date as ddMMMyy, for example 25OCT26.", DateTimeEntry.Error("25O____", DateTimeEntryKind.Date));
        Assert.Equal("Enter a valid time as HH:mm (00:00 to 23:59).", DateTimeEntry.Error("24:00", DateTimeEntryKind.Time));
    }

    [Fact]
    public void F5_WarningMessages_ShowAviationDates()
    {
        // Format rewrites ISO date-time tokens into aviation date, weekday and HH:mm, and ISO
        // dates into aviation date and weekday. A token directly preceded by other digits and a
        // day that does not exist are both left as written.
        const string message = "Overlap 2026-10-25T08:00 after 2026-10-26; ref 12026-10-25 and 2026-02-30";
        const string shown = "Overlap 25OCT26-SUN 08:00 after 26OCT26-MON; ref 12026-10-25 and 2026-02-30";
        Assert.Equal(shown, WarningMessagePresentation.Format(message));
        // Warnings and violations show the same rewrite through DisplayMessage, and a null message
        // formats as empty.
        Assert.Equal(shown, new FlightEditWarning { Message = message }.DisplayMessage);
        Assert.Equal(shown, new Violation { Message = message }.DisplayMessage);
        Assert.Equal("", WarningMessagePresentation.Format(null));
    }

    [Fact]
    public void F6_PickerText_LabelsAndRanks()
    {
        var airport = new Airport { Name = "Frankfurt Airport", IataCode = "FRA", IcaoCode = "EDDF", City = new City { Name = "Frankfurt", Code = "FRA" } };
        var version = new AircraftTypeVersion { AircraftType = new AircraftType { IataCode = " ", IcaoCode = "A320" }, TypeVersion = 2, Capacity = 180 };
        var airline = new Airline { IataCode = "LH", Name = "Lufthansa" };

        // A fully filled airport shows IATA(ICAO) - City(code) - Name. Parts that are missing are
        // dropped, leaving IATA - Name.
        Assert.Equal("FRA(EDDF) - Frankfurt(FRA) - Frankfurt Airport", PickerText.Label(airport));
        Assert.Equal("LHR - Heathrow", PickerText.Label(new Airport { IataCode = "LHR", Name = "Heathrow" }));
        // A blank IATA type code falls back to the ICAO code, followed by V, the type version, a
        // slash and the capacity. With nothing set, only V remains.
        Assert.Equal("A320V2 / 180", PickerText.Label(version));
        Assert.Equal("V", AircraftVersionLabel.Format(null, "", null));
        Assert.Equal("LH - Lufthansa", PickerText.Label(airline));
        Assert.Equal("OPS - Operations", PickerText.Label(new OperationType { Name = "OPS", Description = "Operations" }));
        // A country is labelled by its name alone, and a null item gives an empty label.
        Assert.Equal("Germany", PickerText.Label(new Country { Name = "Germany", TwoLetterCode = "DE" }));
        Assert.Equal("D-AIAB", PickerText.Label(new Aircraft { Tail = "D-AIAB" }));
        Assert.Equal("", PickerText.Label(null));

        // Rank is 0 for a case-insensitive match on a code, 1 for a name prefix and 2 for a
        // substring. No match and a blank query both give int.MaxValue.
        Assert.Equal(0, PickerText.Rank(airport, "fra"));
        Assert.Equal(1, PickerText.Rank(airport, "Frank"));
        Assert.Equal(2, PickerText.Rank(airport, "furt"));
        Assert.Equal(0, PickerText.Rank(version, "a320v2"));
        Assert.Equal(int.MaxValue, PickerText.Rank(airline, "xyz"));
        Assert.Equal(int.MaxValue, PickerText.Rank(airline, "  "));
    }
}
