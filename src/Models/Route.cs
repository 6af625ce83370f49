using System;

namespace JalneTix.Wpf.Core.Models;

// A leg in the flight-plan library.
public class RouteLeg
{
    public long Id { get; set; }
    public Airline? Airline { get; set; }
    public Airport? DepartureAirport { get; set; }
    public Airport? ArrivalAirport { get; set; }
    public AircraftType? AircraftType { get; set; }
    public int FlightDuration { get; set; }
    public int? Tolerance { get; set; }
    public int? Mileage { get; set; }
    /// <summary>
    /// A leg built without a status counts as ACTIVE.
    /// </summary>
    public string Status { get; set; } = "ACTIVE";
    public DateTimeOffset? CreationDate { get; set; }
    public DateTimeOffset? ModificationDate { get; set; }
}

// The fields a leg is saved with. Everything is an ID rather than a code, so
// several airports sharing an IATA code cannot be confused.
public class RouteLegDto
{
    public long AirlineId { get; set; }
    public long DepartureAirportId { get; set; }
    public long ArrivalAirportId { get; set; }
    /// <summary>
    /// This is nullable, unlike the other IDs, so a leg may be saved with no aircraft type.
    /// </summary>
    public long? AircraftTypeId { get; set; }
    public int FlightDuration { get; set; }
    public int? Tolerance { get; set; }
    public int? Mileage { get; set; }
    /// <summary>
    /// The default matches RouteLeg.Status, so a DTO built without a status still saves as ACTIVE.
    /// </summary>
    public string Status { get; set; } = "ACTIVE";
}
