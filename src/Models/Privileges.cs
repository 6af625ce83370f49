using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using JalneTix.Wpf.Core.Api;
using JalneTix.Wpf.Core.Formatting;

namespace JalneTix.Wpf.Core.Models;

// A role together with the privileges it holds that matched a search.
public sealed class PrivilegeRoleMatch
{
    public AdministrationRole Role { get; set; } = new();

    // Every privilege the role holds that matched the query.
    public List<string> Matched { get; set; } = new();
}

// Changes to many groups or users at once.
public sealed class RolesBulkRequest
{
    public List<long> RoleIds { get; set; } = new();
    public List<string>? AddPrivileges { get; set; }
    public List<string>? RemovePrivileges { get; set; }
    public string? Status { get; set; }

    // false makes the change; by default a request is only a preview.
    public bool DryRun { get; set; } = true;
}

public sealed class UsersBulkRequest
{
    public List<long> UserIds { get; set; } = new();
    public List<long>? AssignRoleIds { get; set; }
    public List<long>? RevokeRoleIds { get; set; }
    public string? Status { get; set; }
    public bool? ResetPassword { get; set; }
    public bool DryRun { get; set; } = true;
}

public sealed class BulkRoleChange
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public List<string> Changes { get; set; } = new();
    public string? Skipped { get; set; }
}

public sealed class BulkUserChange : UserPrivilegeChange
{
    public long Id { get; set; }
    public string? TemporaryPassword { get; set; }
    public List<string> Changes { get; set; } = new();
}

public sealed class RolesBulkResult
{
    public bool DryRun { get; set; }
    public bool Applied { get; set; }
    public List<BulkRoleChange> Roles { get; set; } = new();

    // The users whose effective privileges the change affects.
    public List<UserPrivilegeChange> Users { get; set; } = new();
}

public sealed class UsersBulkResult
{
    public bool DryRun { get; set; }
    public bool Applied { get; set; }
    public List<BulkUserChange> Users { get; set; } = new();

    // The new passwords are only ever in this one copy. Once the operator
    // has taken them there is nothing here to read again, and a second call
    // yields nothing.
    public string TakePasswordsOnce()
    {
        // Lines are collected before the passwords are cleared. Reversing these two steps would
        // return an empty string.
        var lines = Users
            .Where(user => user.TemporaryPassword is not null)
            .Select(user => $"{user.Username}\t{user.TemporaryPassword}")
            .ToArray();
        // Clearing every entry, not just the ones that had a password, is what makes a second call
        // return an empty string.
        foreach (var user in Users)
        {
            user.TemporaryPassword = null;
        }
        return string.Join(System.Environment.NewLine, lines);
    }
}

// One account that could use many privileges and uses few. UsageHolder is
// shared with the report's UnusedHolders: both ask who could be using a
// privilege, whether that is a person or a group.
public sealed class PrivilegeUsageUser : UsageHolder
{
    public long Uses { get; set; }
    public DateTime? FirstUse { get; set; }
    public DateTime? LastUse { get; set; }
    public Dictionary<string, long> ByPrivilege { get; set; } = new();
}

public sealed class PrivilegeRefusal
{
    public string Username { get; set; } = "";
    public long Count { get; set; }
    public DateTime? LastAttempt { get; set; }
}

public sealed class PrivilegeDailyTotal
{
    public DateOnly Day { get; set; }
    public long Uses { get; set; }
}

// A preview remembers the request it was computed for, so a later request
// can be checked against it and the previewed request taken back unchanged.
public sealed class BulkPreview<TRequest, TResult> where TRequest : class
{
    readonly string _snapshot;
    public TResult Result { get; }

    /// <summary>
    /// The request is serialized immediately, so changes made to the same request object afterwards
    /// do not alter the snapshot.
    /// </summary>
    public BulkPreview(TRequest request, TResult result)
    {
        _snapshot = System.Text.Json.JsonSerializer.Serialize(request);
        Result = result;
    }

    /// <summary>
    /// Equality is by JSON text, so two requests match only if every serialized property is equal,
    /// in the same list order.
    /// </summary>
    public bool Matches(TRequest request) =>
        System.Text.Json.JsonSerializer.Serialize(request) == _snapshot;

    /// <summary>
    /// Each call deserializes a new copy, so editing the returned request cannot change what later
    /// Matches calls compare against.
    /// </summary>
    public TRequest TakeRequest() =>
        System.Text.Json.JsonSerializer.Deserialize<TRequest>(_snapshot)!;
}

// The records-of-use report: how privileges are actually used, rather than
// who is entitled to them. Tracking began on some date, so the report says
// so — a quiet privilege must not read as an unused one if it has only been
// watched for a day.
public sealed class PrivilegeUsageReport
{
    public List<string> Privileges { get; set; } = new();
    public DateOnly? TrackingSince { get; set; }
    public DateOnly From { get; set; }
    public DateOnly To { get; set; }
    public List<PrivilegeUsageUser> Users { get; set; } = new();
    public List<UsageHolder> UnusedHolders { get; set; } = new();
    public List<PrivilegeRefusal>? Refusals { get; set; }
    public List<PrivilegeDailyTotal> Daily { get; set; } = new();

    /// <summary>
    /// The note adds "Earlier days have no data." only when the report starts before tracking
    /// began. A range starting on or after that date gets the first sentence alone.
    /// </summary>
    public string TrackingNote => TrackingSince is null
        ? "No usage has been recorded yet."
        : $"Usage recorded since {AviationDate.Format(TrackingSince.Value)}." +
            (From < TrackingSince.Value ? " Earlier days have no data." : "");
}

// CSV export. UTF-8 with a BOM, so an importer that would otherwise assume
// another encoding still reads accented names correctly.
public static class PrivilegeCsv
{
    public static byte[] Encode(
        IEnumerable<string> columns, IEnumerable<IEnumerable<object?>> rows)
    {
        // The header row and the data rows are quoted the same way, and the lines are joined with
        // CRLF.
        var lines = new[] { string.Join(",", columns.Select(Cell)) }
            .Concat(rows.Select(row => string.Join(",", row.Select(Cell))));
        // Passing true to UTF8Encoding only makes GetPreamble return the BOM. GetBytes does not
        // emit it, so the preamble is prepended by hand.
        var encoding = new System.Text.UTF8Encoding(true);
        return encoding.GetPreamble()
            .Concat(encoding.GetBytes(string.Join("\r\n", lines)))
            .ToArray();
    }

    /// <summary>
    /// Every cell is quoted and inner quotes are doubled, so commas and line breaks stay inside the
    /// cell. For example, a"b becomes "a""b". Null gives an empty quoted cell.
    /// </summary>
    internal static string Cell(object? value) =>
        "\"" + (value?.ToString() ?? "").Replace("\"", "\"\"") + "\"";
}

public sealed class AdministrationRole
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
}

// A person or a group that could use a privilege; Kind is USER or ROLE.
public class UsageHolder
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public string Kind { get; set; } = "";
}

// A user whose effective privileges a change affects.
public class UserPrivilegeChange
{
    public string Username { get; set; } = "";
    public List<string> Gained { get; set; } = new();
    public List<string> Lost { get; set; } = new();
}
