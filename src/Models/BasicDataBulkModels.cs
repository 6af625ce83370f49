/*
 * Records for a bulk edit of basic data: field descriptions, per-row before/after changes
 * identified by id and label, and per-row failure messages.
 */
namespace JalneTix.Wpf.Core.Models;

public sealed record BasicDataBulkField(string Name, string Type, string References, bool Nullable);
public sealed record BasicDataBulkChange(string Field, string Before, string After);
public sealed record BasicDataBulkRow(long Id, string Label, List<BasicDataBulkChange> Changes);
public sealed record BasicDataBulkError(long Id, string Label, string Message);
