using System.Text.Json.Serialization;
using JalneTix.Wpf.Core.Formatting;

namespace JalneTix.Wpf.Core.Models;

public class AircraftEvent
{
    /// <summary>Independent VOID/UNVOID action time and actor, null until voided (see api-event-void.md §3).</summary>
    public DateTime? VoidedUtc { get; set; }
    public long Id { get; set; }
    public long AircraftId { get; set; }
    public string? Tail { get; set; }
    public string? AircraftTypeCode { get; set; }
    public int LockVersion { get; set; }
    public string Category { get; set; } = "";
    public string Code { get; set; } = "";
    /// <summary>STORED activity class — Service Status ON or OFF; independent of Category (see data-financial-periods-and-adhoc-flight-plan.md §1.1).</summary>
    public string Type { get; set; } = "";
    public string Remarks { get; set; } = "";
    public string Subtype { get; set; } = "";
    /// <summary>User who created, used for report-filter, colour and remark-author lookups.</summary>
    public string Username { get; set; } = "";
    public string StartLocal { get; set; } = "";
    public string EndLocal { get; set; } = "";
    /// <summary>Requested validity window boundaries; the stored rows overlap it by up to seven days.</summary>
    public DateOnly? FromDate { get; set; }
    public DateOnly? ToDate { get; set; }
    public string AirlineCode { get; set; } = "";
    /// <summary>
    /// A new event defaults to the ON state.
    /// </summary>
    public string AircraftStateCode { get; set; } = "ON";
    public string Location { get; set; } = "";
    public string StartStation { get; set; } = "";
    public string EndStation { get; set; } = "";
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime StartUtc { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime EndUtc { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime StartLocalTime { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime EndLocalTime { get; set; }
    public string Status { get; set; } = "";
    /// <summary>"ON"/"OFF" from the UI, human-readable for reports and summaries.</summary>
    [JsonIgnore]
    public string DisplayType => Type == "OFF" ? "OFF" : "ON";
    public string? Colour { get; set; }
    [JsonIgnore]
    public string Station => Location;
    /// <summary>A NOTE event's text is its remarks.</summary>
    [JsonIgnore]
    public string Description => Remarks;
    /// <summary>An OFF event takes the aircraft out of service.</summary>
    [JsonIgnore]
    public bool Blocking => Type == "OFF";
}
