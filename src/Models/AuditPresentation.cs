/*
 * Turns JSON audit detail payloads into display rows. Values lines up the "before" and "after"
 * objects field by field, and SummaryRows flattens a "records" array. Both rely on Text to render
 * any element as a string and on Property to read a member without throwing on non-objects.
 */
using System.Text.Json;

namespace JalneTix.Wpf.Core.Models;

public static class AuditPresentation {
  public static readonly string[] Sorts = new[] { "when", "id", "user", "operation", "action", "category", "entityType", "entityKey", "planName", "outcome", "privilege", "affected" };
  public static readonly Dictionary<string, string> Lists = new() { ["COUNTRY"] = "countries", ["CITY"] = "cities", ["AIRPORT"] = "airports", ["DST"] = "dst", ["AIRLINE"] = "airlines", ["AIRCRAFT_TYPE"] = "aircraftTypes", ["AIRCRAFT"] = "aircraft", ["OPERATION_TYPE"] = "operationTypes", ["PERIOD"] = "periods", ["FREQUENCY"] = "frequencies", ["ROUTE_LEG"] = "routeLegs" };
  /// <summary>
  /// Null or undefined renders as "". An object with a "key" member renders as that member,
  /// recursively, so {"key":"LHR","name":"Heathrow"} shows "LHR". Strings come back unquoted, and
  /// any other kind uses ToString.
  /// </summary>
  public static string Text(JsonElement value) => value.ValueKind is JsonValueKind.Null or JsonValueKind.Undefined ? "" : value.ValueKind == JsonValueKind.Object && value.TryGetProperty("key", out var key) ? Text(key) : value.ValueKind == JsonValueKind.String ? value.GetString() ?? "" : value.ToString();
  /// <summary>
  /// Returns a default element of Undefined kind when the value is not an object or lacks the
  /// member, so chained lookups stay safe and Text yields "".
  /// </summary>
  public static JsonElement Property(JsonElement value, string name) => value.ValueKind == JsonValueKind.Object && value.TryGetProperty(name, out var property) ? property : default;

  public static List<AuditValueRow> Values(JsonElement details) {
    IEnumerable<string> Names(JsonElement value) => value.ValueKind == JsonValueKind.Object ? value.EnumerateObject().Select(property => property.Name) : Array.Empty<string>();
    var before = Property(details, "before");
    var after = Property(details, "after");
    // Field names from both sides are unioned and sorted, and a side that lacks a field shows "".
    // For example, before {a:1} and after {a:2,b:null} give rows a("1","2",changed) and
    // b("","",unchanged).
    return Names(before).Union(Names(after)).Order().Select(name => {
      var beforeText = Text(Property(before, name));
      var afterText = Text(Property(after, name));
      return new AuditValueRow(name, beforeText, afterText, beforeText != afterText);
    }).ToList();
  }

  public static List<AuditSummaryRow> SummaryRows(JsonElement details) {
    var records = Property(details, "records");
    // A missing or non-array "records" member gives an empty list.
    if (records.ValueKind != JsonValueKind.Array) return new List<AuditSummaryRow>();
    return records.EnumerateArray().Select(row => {
      var changes = Property(row, "changes");
      // Joins each change's "field" with ", ", so [{field:"name"},{field:"code"}] becomes "name,
      // code".
      var changeText = changes.ValueKind == JsonValueKind.Array ? string.Join(", ", changes.EnumerateArray().Select(change => Text(Property(change, "field")))) : "";
      // Clone lets the kept row outlive the JsonDocument that owns details.
      return new AuditSummaryRow(Text(Property(row, "entity")), Text(Property(row, "change")), Text(Property(row, "action")), changeText, row.Clone());
    }).ToList();
  }
}
