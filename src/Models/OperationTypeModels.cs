/*
 * Holds activity type reference data. OperationType is the stored record and adds a display label,
 * while OperationTypeDto is the write body. In the write body, ClearColour is a separate flag
 * beside the nullable Colour.
 */
namespace JalneTix.Wpf.Core.Models;

/// <summary>Reference data owner for activity labels, descriptions and event colours.</summary>
public class OperationType
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string? Colour { get; set; }
    public string Status { get; set; } = "ACTIVE";
    public DateTimeOffset? CreationDate { get; set; }
    public DateTimeOffset? ModificationDate { get; set; }
    /// <summary>
    /// Name, then a spaced dash, then Description. An empty Name shows the description alone, and a
    /// null Description becomes empty text, so Name "MX" with no description gives "MX - ".
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public string DisplayLabel => string.IsNullOrEmpty(Name)
        ? (Description ?? "")
        : Name + " - " + (Description ?? "");
}

public class OperationTypeDto
{
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string? Colour { get; set; }
    public string Status { get; set; } = "ACTIVE";
    public bool ClearColour { get; set; }
}
