/*
 * Holds named validity periods as reference data. Period is the stored record with id, status and
 * audit dates, and PeriodDto is its write body. In both, Effective and Discontinue are nullable
 * date-times read and written through LocalDateTimeJsonConverter, so either bound may be absent.
 */
using System.Text.Json.Serialization;
using JalneTix.Wpf.Core.Formatting;

namespace JalneTix.Wpf.Core.Models;

/// <summary>Reference data owner for named seasonal validity periods.</summary>
public class Period
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public string? Description { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime? Effective { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime? Discontinue { get; set; }
    public string Status { get; set; } = "ACTIVE";
    public DateTimeOffset? CreationDate { get; set; }
    public DateTimeOffset? ModificationDate { get; set; }
}

public class PeriodDto
{
    public string Name { get; set; } = "";
    public string? Description { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime? Effective { get; set; }
    [JsonConverter(typeof(LocalDateTimeJsonConverter))]
    public DateTime? Discontinue { get; set; }
    public string Status { get; set; } = "ACTIVE";
}
