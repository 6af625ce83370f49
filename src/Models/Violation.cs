/*
 * Models the violation report for a plan over a time window: totals, counts by rule and by
 * severity, and the list of violations, each with an optional acknowledgement. It also holds the
 * editable warning rules and the update sent back for one. Time fields are read through
 * LocalDateTimeJsonConverter, and the JsonIgnore properties are computed for display only, so they
 * never go back to the server.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using JalneTix.Wpf.Core.Formatting;

namespace JalneTix.Wpf.Core.Models;

public class ViolationReport
{
    public PlanRef Plan { get; set; } = new();
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime FromUtc { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime ToUtc { get; set; }
    public int Total { get; set; }
    public int Acknowledged { get; set; }
    public Dictionary<string, int> ByRule { get; set; } = new();
    public Dictionary<string, int> BySeverity { get; set; } = new();
    public List<Violation> Violations { get; set; } = new();
}

public class Violation
{
    // Stable identity of the violation across plan recomputations.
    public string Fingerprint { get; set; } = "";
    public string Rule { get; set; } = "";
    public string Severity { get; set; } = "";
    public long AircraftId { get; set; }
    public string Tail { get; set; } = "";
    public List<long> FlightIds { get; set; } = new();
    public long? EventId { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime TimeUtc { get; set; }
    public int? GroundMinutes { get; set; }
    public int? MinimumGroundMinutes { get; set; }
    public string Message { get; set; } = "";
    public ViolationAcknowledgement? Acknowledgement { get; set; }

    /// <summary>
    /// The raw Message is kept as received, and formatting is left to WarningMessagePresentation.
    /// </summary>
    [JsonIgnore]
    public string DisplayMessage => WarningMessagePresentation.Format(Message);

    /// <summary>
    /// Acknowledged status depends only on whether an acknowledgement object is present. Its fields
    /// are not checked.
    /// </summary>
    [JsonIgnore]
    public bool IsAcknowledged => Acknowledgement is not null;
}

public class ViolationAcknowledgement
{
    public string Fingerprint { get; set; } = "";
    public string Username { get; set; } = "";
    public string? Note { get; set; }
    public DateTimeOffset? AcknowledgedAt { get; set; }

    /// <summary>
    /// The time is shown in UTC: the aviation date, a space, then a four-digit clock and Z. For
    /// example, 14:05 UTC gives the date followed by " 1405Z". Invariant culture keeps the digits
    /// fixed. Without a timestamp the result is empty.
    /// </summary>
    [JsonIgnore]
    public string DisplayTime => AcknowledgedAt is { } time
        ? AviationDate.Format(time.UtcDateTime) + " " +
          time.UtcDateTime.ToString("HHmm",
              System.Globalization.CultureInfo.InvariantCulture) + "Z"
        : "";
}

// The editable warning rules. Enabled and Severity are plain switches the
// operator sets; Parameter is the one numeric knob, and what it means depends
// on the rule — ParameterMeaning says which. Version is the optimistic
// concurrency token sent back with an update.
public class ViolationRule
{
    public string Rule { get; set; } = "";
    public string Description { get; set; } = "";
    public string Severity { get; set; } = "";
    public string DefaultSeverity { get; set; } = "";
    public bool Enabled { get; set; }
    public int? Parameter { get; set; }
    public string? ParameterMeaning { get; set; }
    public bool Customised { get; set; }
    public int? Version { get; set; }
    public string? ModifiedBy { get; set; }
    public DateTimeOffset? ModificationDate { get; set; }
}

/// <summary>
/// Fields are nullable so an update can carry only what it sets. Version echoes the concurrency
/// token read from ViolationRule.Version.
/// </summary>
public class ViolationRuleUpdate
{
    public bool? Enabled { get; set; }
    public string? Severity { get; set; }
    public int? Parameter { get; set; }
    public int? Version { get; set; }
}
