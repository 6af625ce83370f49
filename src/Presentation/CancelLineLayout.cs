/*
 * Builds a display copy of Gantt data where cancelled flights leave their aircraft rows and gather
 * in band rows, one per type and airline, appended to each type group. Project gathers cancelled
 * flights into entries, adds groups for missing types, copies real rows without cancelled flights,
 * then appends bands with negative ids, which CanDrag and CanDrop use to keep them out of drag and
 * drop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTix.Wpf.Core.Models;

namespace JalneTix.Wpf.Core.Presentation;

/// <summary>Pure display transform for a virtual per-type cancelled-flight band.</summary>
public static class CancelLineLayout {
  public const string Background = "#F8D7DA";
  public const string SeparatorColour = "#1F3A5F";

  /// <summary>
  /// An empty selection gives false, as does any cancelled flight in it.
  /// </summary>
  public static bool CanDrag(IEnumerable<GanttFlight> flights) =>
      flights.Any() && flights.All(flight => !flight.Cancelled);

  /// <summary>
  /// Band rows have negative ids and the cancel flag, so both checks reject them; a null row or
  /// null Row also gives false.
  /// </summary>
  public static bool CanDrop(ChartRow? row) => row?.Row is { IsCancelLine: false, AircraftId: > 0 };

  public static List<double> TypeSeparators(IReadOnlyList<ChartRow> rows) =>
      rows.Skip(1).Where((row, index) => !ReferenceEquals(row.Group, rows[index].Group) && row.Group.AircraftTypeId > 0)
          .Select(row => row.Top - 4).ToList();

  public static GanttData Project(
      GanttData data, bool showEmpty, DateTime? from = null, DateTime? to = null) {
    // Assigned flights take the flight's type, else the group's; unassigned ones need a positive
    // type and take the id of the first row with their airline code, else 0. Only flights
    // overlapping the optional window are kept.
    var entries = data.Groups.SelectMany(group => group.Rows.SelectMany(row =>
              row.Flights.Where(flight => flight.Cancelled)
            .Select(flight => new Entry(
                  flight, flight.AircraftTypeId ?? group.AircraftTypeId, row.AirlineId,
                  string.IsNullOrEmpty(flight.AirlineCode) ? row.AirlineCode : flight.AirlineCode))))
        .Concat(data.Unassigned
            .Where(flight => flight.Cancelled && flight.AircraftTypeId is > 0)
            .Select(flight => new Entry(
                flight, flight.AircraftTypeId!.Value,
                data.Groups.SelectMany(group => group.Rows).FirstOrDefault(row => row.AirlineCode == flight.AirlineCode)?.AirlineId ?? 0,
                flight.AirlineCode)))
        .Where(entry => (from is null || entry.Flight.ArrivalUtc > from)
            && (to is null || entry.Flight.DepartureUtc < to))
        .ToList();
    var groups = data.Groups.ToList();
    // A type with cancelled flights but no group gets one appended, named by its id, e.g. "Type
    // 7".
    foreach (var type in entries.Where(entry => entry.TypeId > 0).GroupBy(entry => entry.TypeId))
      if (groups.All(group => group.AircraftTypeId != type.Key))
        groups.Add(new GanttGroup { AircraftTypeId = type.Key, AircraftTypeName = $"Type {type.Key}" });

    var result = new GanttData {
      Plan = data.Plan, FromUtc = data.FromUtc, ToUtc = data.ToUtc,
      Unassigned = data.Unassigned.Where(flight => !flight.Cancelled || flight.AircraftTypeId is null or <= 0).ToList(),
    };
    // Shared by all groups, so band ids run -1, -2, ... without repeats.
    var virtualId = -1L;
    foreach (var group in groups) {
      var copy = new GanttGroup {
        AircraftTypeId = group.AircraftTypeId, AircraftTypeName = group.AircraftTypeName,
        IataCode = group.IataCode, IcaoCode = group.IcaoCode,
      };
      copy.Rows.AddRange(group.Rows.Select(row => Copy(row, row.Flights.Where(flight => !flight.Cancelled).ToList())));
      var typeEntries = entries.Where(entry => entry.TypeId == group.AircraftTypeId).ToList();
      // Airlines come from the type's real rows and its entries, sorted by code ordinally, then
      // id.
      foreach (var airline in group.Rows.Select(row => (row.AirlineId, row.AirlineCode))
          .Concat(typeEntries.Select(entry => (entry.AirlineId, entry.AirlineCode)))
          .Distinct().OrderBy(airline => airline.AirlineCode, StringComparer.Ordinal).ThenBy(airline => airline.AirlineId)) {
        var flights = typeEntries.Where(entry => entry.AirlineId == airline.AirlineId && entry.AirlineCode == airline.AirlineCode)
            .Select(entry => entry.Flight).DistinctBy(flight => flight.Id).OrderBy(flight => flight.DepartureUtc).ThenBy(flight => flight.Id).ToList();
        // With showEmpty, an airline with no cancelled flights still gets an empty band.
        if (flights.Count == 0 && !showEmpty) continue;
        copy.Rows.Add(new GanttRow {
          AircraftId = virtualId--, Tail = "Cancel", IsCancelLine = true, AirlineId = airline.AirlineId,
          AirlineCode = airline.AirlineCode, Flights = flights, InServiceWholeWindow = true,
        });
      }
      result.Groups.Add(copy);
    }
    return result;
  }

  static GanttRow Copy(GanttRow row, List<GanttFlight> flights) => new() {
    AircraftId = row.AircraftId, Seq = row.Seq, Tail = row.Tail, Registration = row.Registration,
    AirlineId = row.AirlineId, AirlineCode = row.AirlineCode, Spare = row.Spare,
    InServiceWholeWindow = row.InServiceWholeWindow, ValidFrom = row.ValidFrom, ValidTo = row.ValidTo,
    Flights = flights, Events = row.Events, HasNotes = row.HasNotes, HasProblems = row.HasProblems,
  };

  /// <summary>Transient cancelled-band projection input.</summary>
  private record Entry(GanttFlight Flight, long TypeId, long AirlineId, string AirlineCode);
}
