using System.Text.Json.Serialization;
using JalneTix.Wpf.Core.Formatting;

namespace JalneTix.Wpf.Core.Models;

/// <summary>Fields shared by an event create (POST .../events) and edit (PUT .../events/{id}).</summary>
public abstract class AircraftEventDtoBase
{
    public string Category { get; set; } = "";
    public string Code { get; set; } = "";
    public string Type { get; set; } = "";
    public string Remarks { get; set; } = "";
    public string Status { get; set; } = "";
    /// <summary>Service Status refinement OUT_OF_SERVICE or MAINTENANCE (see data-service-status.md).</summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Subtype { get; set; }
    public string Username { get; set; } = "";
    public string StartLocal { get; set; } = "";
    public string EndLocal { get; set; } = "";
    public string AirlineCode { get; set; } = "";
    public string AircraftStateCode { get; set; } = "";
    public string Location { get; set; } = "";
    /// <summary>FROM_LOCATION or SCHEDULED, mutually exclusive with Location; blank clears both.</summary>
    public string StartStation { get; set; } = "";
    /// <summary>TO_LOCATION or SCHEDULED, mutually exclusive with Location; blank clears both.</summary>
    public string EndStation { get; set; } = "";
}
