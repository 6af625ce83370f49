using System.Text.Json;

namespace JalneTix.Wpf.Core.Models;

/// <summary>
/// A History search's answer: the query that was run together with its page of matching changes.
/// </summary>
/// <param name="Query">The query node the filters described.</param>
/// <param name="Results">The matching changes as a page.</param>
public sealed record AuditHistory(AuditNode Query, AuditPage<AuditEntry> Results);

/// <summary>
/// One field's before and after values in a change.
/// </summary>
/// <param name="EntityType">The kind of entity the change applies to.</param>
/// <param name="EntityId">The entity the change revised, or null.</param>
/// <param name="Field">The field the delta names, or null.</param>
/// <param name="Before">The value before, or null.</param>
/// <param name="After">The value after, or null.</param>
public sealed record AuditFieldDelta(string EntityType, long? EntityId, string? Field, string? Before, string? After);

/// <summary>
/// One saved history query.
/// </summary>
/// <param name="Id">The row's identifier.</param>
/// <param name="Name">The display name chosen at save.</param>
/// <param name="Description">The free-text description chosen at save.</param>
/// <param name="Owner">The account that saved the row.</param>
/// <param name="Shared">True when every user sees the row.</param>
/// <param name="Mine">True when the signed-in account is the owner.</param>
/// <param name="Definition">The saved query.</param>
public sealed record AuditSaved(
    long Id,
    string Name,
    string Description,
    string Owner,
    bool Shared,
    bool Mine,
    AuditSearch Definition)
{
    /// <summary>
    /// The label shown in lists: the name, the owner and, for a shared row, a "(shared)" suffix.
    /// </summary>
    public string Label => Name + " — " + Owner + (Shared ? " (shared)" : "");
}

/// <summary>
/// The request a save or an overwrite sends; the owner is not part of it.
/// </summary>
/// <param name="Name">The display name.</param>
/// <param name="Description">The free-text description.</param>
/// <param name="Shared">Whether every user sees the row.</param>
/// <param name="Definition">The saved query.</param>
public sealed record AuditSavedRequest(string Name, string Description, bool Shared, AuditSearch Definition);

/// <summary>
/// One field's values shown side by side.
/// </summary>
/// <param name="Field">The field name.</param>
/// <param name="Before">The value before.</param>
/// <param name="After">The value after.</param>
/// <param name="Changed">True when the value changed.</param>
public sealed record AuditValueRow(string Field, string Before, string After, bool Changed);

/// <summary>
/// One summary line of a history entry for display.
/// </summary>
/// <param name="Entity">The entity the line refers to.</param>
/// <param name="Change">The kind of change.</param>
/// <param name="Action">The entry's action.</param>
/// <param name="ChangedFields">The names of the changed fields.</param>
/// <param name="Data">The line's raw <c>data</c> JSON.</param>
public sealed record AuditSummaryRow(
    string Entity,
    string Change,
    string Action,
    string ChangedFields,
    JsonElement Data);
