/*
 * Builds bulk-edit requests for basic-data lists and turns typed text into the values they send.
 * Filter reduces a list query to its filter terms, Value parses an entered field by its type and
 * list, and PreviewValue shows minute counts as durations. The result records hold the outcome of
 * a bulk edit or CSV import.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JalneTix.Wpf.Core.Api;
using JalneTix.Wpf.Core.Formatting;
using System.Linq;
using System.Text.Json.Serialization;

namespace JalneTix.Wpf.Core.Models;

/// <summary>
/// Null Filter, Ids and ExpectedCount are left out of the JSON; DryRun defaults to true, so a
/// request only previews unless it is set false.
/// </summary>
public sealed record BasicDataBulkRequest(
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] string? Filter,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] long[]? Ids,
    Dictionary<string, object?> Changes,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] int? ExpectedCount = null,
    bool DryRun = true);

public sealed record BasicDataBulkResult(
    bool DryRun,
    bool Applied,
    int Matched,
    int Changed,
    int Unchanged,
    List<BasicDataBulkRow> Sample,
    List<BasicDataBulkError> Errors);

public static class BasicDataBulk
{
    public static readonly string[] Lists = ["routeLegs", "airports", "cities", "countries", "aircraftTypes", "aircraft", "airlines", "dst"];

    /// <summary>
    /// Only non-negative whole minutes are shown as durations. Any other text is returned as typed.
    /// </summary>
    public static string PreviewValue(string field, string value) =>
        (field is "flightDuration" or "tolerance") && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var minutes) && minutes >= 0
            ? Duration.Format(minutes)
            : value;

    /// <summary>
    /// Keeps every query pair except paging and sorting, so "q=x&amp;page=2&amp;size=50" becomes
    /// "q=x".
    /// </summary>
    public static string Filter(BasicDataQuery query) => string.Join('&', query.QueryString().Split('&')
        .Where(pair => pair.Split('=')[0] is not ("page" or "size" or "sortField" or "direction")));

    public static object? Value(
        string list,
        BasicDataBulkField field,
        string text,
        long? referenceId,
        bool generic)
    {
        if (field.Type == "REFERENCE")
        {
            // A generic route leg may leave its aircraft type empty, so null is sent instead of a
            // reference.
            if (list == "routeLegs" && field.Name == "aircraftTypeId" && generic) return null;
            // Any other reference field without a chosen id fails with a message naming the field.
            return referenceId ?? throw new FormatException($"Choose {field.Name}.");
        }
        // Parsing and reformatting lets only exact yyyy-MM-dd dates through; other text throws
        // FormatException.
        if (field.Type == "DATE") return DateOnly.ParseExact(
            text,
            "yyyy-MM-dd",
            CultureInfo.InvariantCulture).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        // Types other than REFERENCE, DATE and INTEGER pass the text through unchanged.
        if (field.Type != "INTEGER") return text;
        var duration = (list == "routeLegs" && field.Name is "flightDuration" or "tolerance")
            || (list == "aircraftTypes" && field.Name.StartsWith("ground", StringComparison.Ordinal));
        var offset = list == "cities" && field.Name == "offset"
            || list == "dst" && field.Name == "adjustment";
        // All three parsers write to the same number variable, so the result is always a whole
        // number.
        var parsed = duration ? Duration.TryParse(text, out var number)
            : offset ? UtcOffset.TryParse(text, out number)
            : int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
        // The format hint is added to the error, e.g. "Enter a valid tolerance (H:MM)."
        var format = duration ? " (H:MM)" : offset ? " (+h:mm)" : " number";
        if (!parsed) throw new FormatException($"Enter a valid {field.Name}{format}.");
        return number;
    }
}

public sealed record CsvImportResult(
    bool DryRun, bool Applied, int Rows, int Created, int Updated, int Deleted,
    int Unchanged, int Errors, List<CsvImportRow> Results);

public sealed record CsvImportRow(long Row, string Key, string Action, string Message,
    List<BasicDataBulkChange> Changes)
{
    /// <summary>
    /// Null Changes give an empty string rather than an exception.
    /// </summary>
    public string ChangeText => string.Join("; ", (Changes ?? []).Select(change => $"{change.Field}: {change.Before} → {change.After}"));
}
