/*
 * Maps a UI record object to an audit entity from its runtime type name, using reflection to read
 * an identifier and a label. Unknown types and records without a usable id give null.
 */
namespace JalneTix.Wpf.Core.Models;

public static class AuditTargets {
  /// <summary>
  /// Keys are simple type names without namespace, and several row types share one entity code; for
  /// example, GanttFlight, FlightDetails and ScheduledFlight all map to FLIGHT.
  /// </summary>
  public static readonly Dictionary<string, string> Types = new() {
    ["Country"]="COUNTRY", ["City"]="CITY", ["Airport"]="AIRPORT", ["DstRule"]="DST", ["Airline"]="AIRLINE", ["AircraftType"]="AIRCRAFT_TYPE", ["AircraftTypesVersion"]="AIRCRAFT_TYPE_VERSION", ["AircraftTypeVersion"]="AIRCRAFT_TYPE_VERSION", ["Aircraft"]="AIRCRAFT", ["AircraftVersion"]="AIRCRAFT_VERSION", ["OperationType"]="OPERATION_TYPE", ["Period"]="PERIOD", ["Frequency"]="FREQUENCY", ["RouteLeg"]="ROUTE_LEG", ["FlightSchedule"]="FLIGHT_SCHEDULE", ["FlightScheduleLeg"]="FLIGHT_SCHEDULE_LEG", ["GanttFlight"]="FLIGHT", ["FlightDetails"]="FLIGHT", ["AircraftEvent"]="AIRCRAFT_EVENT", ["GanttAircraftEvent"]="AIRCRAFT_EVENT", ["ExcessAircraft"]="AIRCRAFT", ["Plan"]="PLAN", ["RuleSetting"]="RULE", ["RuleViewModel"]="RULE", ["ScheduledFlight"]="FLIGHT", ["AdministrationUser"]="USER", ["AdministrationRole"]="ROLE", ["FlightBrowserRegular"]="FLIGHT_SCHEDULE",
    ["RuleEditRow"]="RULE", ["ViolationRule"]="RULE", ["FlightBrowserAdhoc"]="FLIGHT",
  };

  public static AuditEntity? For(object? record) {
    if (record is null) return null;
    var type = record.GetType();
    if (!Types.TryGetValue(type.Name, out var entityType)) return null;
    object? Value(string name) => type.GetProperty(name)?.GetValue(record);
    // RULE entities take their identity from the Rule property. Other entities try Id, FlightId,
    // ScheduleId, then AircraftId, and the first non-null value wins.
    var value = entityType == "RULE" ? Value("Rule") : Value("Id") ?? Value("FlightId") ?? Value("ScheduleId") ?? Value("AircraftId");
    // Empty text or "0" counts as no identity.
    if (value is null || value.ToString() is "" or "0") return null;
    var label = Value("EntityKey") ?? Value("Name") ?? Value("Tail") ?? Value("Username") ?? Value("Rule");
    // The numeric id is set only when the text parses as long. The label falls back to the id
    // text, so a record with Id 42 and none of the label properties gets id 42 and label "42".
    return new AuditEntity(entityType, long.TryParse(value.ToString(), out var id) ? id : null, label?.ToString() ?? value.ToString()!, "SUBJECT");
  }
}
