/*
 * Plain data classes for reference records (cities, countries, airports, airlines, aircraft types
 * and versions) and a few request, paging and error shapes, bound to JSON through
 * System.Text.Json. Nested objects such as City, Country and AircraftType are embedded whole, and
 * Status strings default to "ACTIVE". Offset-free DateTime values go through
 * LocalDateTimeJsonConverter, while audit stamps use DateTimeOffset.
 */
using System.Text.Json.Serialization;

namespace JalneTix.Wpf.Core.Models;

/// <summary>
/// Inherits Id, Name, Code, Offset and Country from LookupRef, and adds only an IATA code and audit
/// stamps.
/// </summary>
public class City : LookupRef
{
    public string? IataCode { get; set; }

    public DateTimeOffset? CreationDate { get; set; }

    public DateTimeOffset? ModificationDate { get; set; }
}

public class Country
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;

    public string? TwoLetterCode { get; set; }

    public string? ThreeLetterCode { get; set; }

    public string? IcaoPrefix { get; set; }

    public string Status { get; set; } = "ACTIVE";

    public DateTimeOffset? CreationDate { get; set; }

    public DateTimeOffset? ModificationDate { get; set; }
}

public class DstRule
{
    public long Id { get; set; }

    public City? City { get; set; }

    public int Adjustment { get; set; }

    /// <summary>
    /// Both bounds are nullable, and the converter controls how these offset-free DateTime values
    /// are written and read.
    /// </summary>
    [JsonConverter(typeof(Formatting.LocalDateTimeJsonConverter))]
    public DateTime? Effective { get; set; }

    [JsonConverter(typeof(Formatting.LocalDateTimeJsonConverter))]
    public DateTime? Discontinue { get; set; }

    public string Status { get; set; } = "ACTIVE";

    public DateTimeOffset? CreationDate { get; set; }

    public DateTimeOffset? ModificationDate { get; set; }
}

/// <summary>
/// Refers to its city by CityId alone, where DstRule embeds the whole City. It has no Id and no
/// audit stamps.
/// </summary>
public class DstDto
{
    public long CityId { get; set; }

    public int Adjustment { get; set; }

    [JsonConverter(typeof(Formatting.LocalDateTimeJsonConverter))]
    public DateTime? Effective { get; set; }

    [JsonConverter(typeof(Formatting.LocalDateTimeJsonConverter))]
    public DateTime? Discontinue { get; set; }

    public string Status { get; set; } = "ACTIVE";
}

public class ExcessAircraftRequest
{
    public long AirlineId { get; set; }
    public long AircraftTypeId { get; set; }
}

public class ExcessAircraft
{
    public long AircraftId { get; set; }
    public string Tail { get; set; } = "";
    public long AirlineId { get; set; }
    public string AirlineCode { get; set; } = "";
    public long AircraftTypeId { get; set; }
    public string AircraftTypeCode { get; set; } = "";
    public long Flights { get; set; }
    public string Username { get; set; } = "";
    public DateTime? Created { get; set; }
}

/// <summary>
/// Every field is nullable, so an error body that lacks any of them still deserializes.
/// </summary>
public class ProblemDetail
{
    public string? Title { get; set; }
    public string? Detail { get; set; }
    public int? Status { get; set; }
}

/// <summary>
/// Shared shape of a looked-up place; Offset is minutes east of UTC.
/// </summary>
public class LookupRef
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public string? Code { get; set; }
    /// <summary>
    /// Nullable, so an unknown offset stays apart from 0 (UTC). For example, 330 is UTC+05:30.
    /// </summary>
    public int? Offset { get; set; }
    public Country? Country { get; set; }
}

public class Airport
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public string? IataCode { get; set; }
    public string? IcaoCode { get; set; }
    public City? City { get; set; }
}

public class Airline
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public string? IataCode { get; set; }
}

/// <summary>
/// The eight ground times are minimum turnarounds in minutes, by domestic/international and
/// transit.
/// </summary>
public class AircraftType
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public string? IataCode { get; set; }
    public string? IcaoCode { get; set; }
    /// <summary>
    /// Each ground time is nullable, so an unset value is kept apart from a real 0.
    /// </summary>
    public int? GroundD2D { get; set; }
    public int? GroundD2DTransit { get; set; }
    public int? GroundD2I { get; set; }
    public int? GroundD2ITransit { get; set; }
    public int? GroundI2D { get; set; }
    public int? GroundI2DTransit { get; set; }
    public int? GroundI2I { get; set; }
    public int? GroundI2ITransit { get; set; }
}

public class AircraftTypeVersion
{
    public long Id { get; set; }
    public AircraftType? AircraftType { get; set; }
    public int TypeVersion { get; set; }
    public int Capacity { get; set; }
    public string Status { get; set; } = "ACTIVE";

    /// <summary>
    /// Recomputed on each read from the type's IATA and ICAO codes and TypeVersion. When
    /// AircraftType is null, both codes are passed as null. JsonIgnore keeps the label out of JSON
    /// in both directions.
    /// </summary>
    [JsonIgnore]
    public string VersionLabel =>
        Formatting.AircraftVersionLabel.Format(AircraftType?.IataCode, AircraftType?.IcaoCode, TypeVersion);
}

public class Aircraft
{
    public long Id { get; set; }
    public string Tail { get; set; } = "";
}

/// <summary>
/// An aircraft's assignment to a type version; a missing date leaves that side open.
/// </summary>
public class AircraftVersion
{
    public long Id { get; set; }
    public AircraftTypeVersion? AircraftTypeVersion { get; set; }
    /// <summary>
    /// DateOnly bounds carry no time of day, unlike the DateTime bounds on DstRule.
    /// </summary>
    public DateOnly? Effective { get; set; }
    public DateOnly? Discontinue { get; set; }
    public string Status { get; set; } = "ACTIVE";
}

/// <summary>
/// Content defaults to an empty list, so a body without content still yields a usable list.
/// TotalElements is stored separately and is not derived from Content.
/// </summary>
public class PagedResult<T>
{
    public List<T> Content { get; set; } = [];
    public long TotalElements { get; set; }
}
