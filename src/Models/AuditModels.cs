namespace JalneTix.Wpf.Core.Models;

using System.Text.Json;

/// <summary>One operation (or other object) a record was about.</summary>
/// <param name="Role">How it was involved: CHANGED, REFERENCED, MERGED_FROM, MERGED_INTO, SURVIVOR or DELETED.</param>
public sealed record AuditEntity(string EntityType, long? EntityId, string? EntityKey, string Role)
{
    /// <summary>How a revision-capable object is identified; RULE has no numeric id.</summary>
    public string HistoryId => EntityType == "RULE"
        ? EntityKey ?? ""
        : EntityId?.ToString() ?? EntityKey ?? "";
}

/// <summary>A history record: who did what to what, and a short plain-language line about it.</summary>
public sealed class AuditEntry
{
    public long Id { get; set; }
    /// <summary>
    /// The stored offset never reaches the label, because TimeLabel converts to UTC before
    /// formatting the date and the time. For example, 14:30 at +02:00 ends in "1230Z". Two records
    /// written at the same instant from different offsets therefore show the same label.
    /// </summary>
    public DateTimeOffset When { get; set; }

    /// <summary>The record's date and time, formatted in UTC with a Z.</summary>
    public string TimeLabel => JalneTix.Wpf.Core.Formatting.AviationDate.Format(When.UtcDateTime)
        + " " + When.UtcDateTime.ToString("HHmm") + "Z";
    /// <summary>
    /// This can be null, so anything that shows or filters by user has to handle a record with no
    /// name.
    /// </summary>
    public string? Username { get; set; }

    /// <summary>The operation this record concerned, as the server identifies it.</summary>
    public string? OperationId { get; set; }
    /// <summary>The same operation, for display.</summary>
    public string? Operation { get; set; }
    /// <summary>The action this record is for (LOGIN, OPERATION_CREATE, ...).</summary>
    public string? Action { get; set; }
    /// <summary>All the actions grouped into this row, comma joined, when one row folds several.</summary>
    public string? Actions { get; set; }
    /// <summary>The change this row describes, where one was recorded.</summary>
    public string? Change { get; set; }
    /// <summary>Authentication, operation, rule, system or import.</summary>
    public string? Category { get; set; }
    /// <summary>The kind of object this record is about.</summary>
    public string? EntityType { get; set; }
    /// <summary>The object's numeric id, when it has one.</summary>
    public long? EntityId { get; set; }
    /// <summary>The object's name where it has no numeric id (a rule, a layer).</summary>
    public string? EntityKey { get; set; }
    /// <summary>Every kind of object involved, comma joined, only when more than one matched.</summary>
    public string? EntityTypes { get; set; }
    /// <summary>The operation the record concerned, when it belonged to one.</summary>
    public long? PlanId { get; set; }
    /// <summary>That operation's name, kept on file.</summary>
    public string? PlanName { get; set; }
    /// <summary>SUCCESS or FAILURE.</summary>
    public string? Outcome { get; set; }
    /// <summary>Every outcome in the row, comma joined, when they differed.</summary>
    public string? Outcomes { get; set; }
    /// <summary>The fields an edit changed, comma separated.</summary>
    public string? ChangedFields { get; set; }
    /// <summary>The count the recorder attached, where it has one.</summary>
    public int Affected { get; set; }
    /// <summary>How many rule records this row stands for, when it folds a cascade; zero for a row
    /// that is a single record.</summary>
    public int Records { get; set; }
    /// <summary>The change set the record was made under, where it is part of one.</summary>
    public long? ChangeSetId { get; set; }
    /// <summary>A line a person can read: "Planner edited 'Joint exercise''s name".</summary>
    public string? Summary { get; set; }
}

/// <summary>One record's full detail: the row, the old and new values, and the objects involved.</summary>
/// <param name="Details">The recorder's JSON for what happened, round-tripped as JSON so the view reads whichever
/// keys a given event carries.</param>
public sealed record AuditDetail(AuditEntry Record, JsonElement Details, List<AuditEntity> Entities,
    List<AuditFieldDelta> Fields);

/// <summary>One field the audit search can filter on: its type, the operators it accepts and the values
/// it offers.</summary>
public sealed record AuditField(string Name, string Label, string Type, string[] Operators, string[] Values,
    string Hint);

/// <summary>What the audit search posts: the filter tree, where to start, how many a page, what to sort
/// by.</summary>
public sealed record AuditSearch(AuditNode Query, int Page = 0, int Size = 100, string Sort = "when",
    string Direction = "DESC", bool GroupByOperation = false);

/// <summary>One page of an AuditSearch answer.</summary>
public sealed record AuditPage<T>(List<T> Content, int Page, int Size, long TotalElements, int TotalPages);

/// <summary>One node of the filter tree: a group joins its children with Op (AND or OR); a leaf
/// compares Field by Operator with Value.</summary>
public sealed record AuditNode(string? Op = null, List<AuditNode>? Children = null, string? Field = null,
    string? Operator = null, string? Value = null);
