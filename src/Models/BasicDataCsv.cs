/*
 * Builds query strings for CSV export and bulk calls, writes downloaded bytes to disk, and counts
 * the data rows in a CSV payload.
 */
using System.IO;
using System.Linq;
using System.Text;
using JalneTix.Wpf.Core.Api;

namespace JalneTix.Wpf.Core.Models;

public static class BasicDataCsv
{
    /// <summary>
    /// Drops the page and size pairs by exact key. For example, "q=a&amp;page=2&amp;size=50"
    /// becomes "q=a".
    /// </summary>
    public static string ExportQuery(BasicDataQuery query)
    {
        return string.Join('&', query.QueryString()
            .Split('&')
            .Where(pair => pair.Split('=')[0] is not "page" and not "size"));
    }

    public static string BulkQuery(BasicDataBulkRequest request)
    {
        // Non-empty Ids take precedence over Filter. For example, [5,7] gives "id=5&id=7" plus one
        // status pair for each of the four statuses. Otherwise the result is Filter, or "" when
        // Filter is null.
        if (request.Ids is { Length: > 0 })
        {
            return string.Join('&', request.Ids.Select(id => $"id={id}")
                .Concat(new[] { "ACTIVE", "INACTIVE", "PENDING", "DELETED" }.Select(status => $"status={status}")));
        }

        return request.Filter ?? "";
    }

    public static Task SaveAsync(string path, byte[] bytes)
        => File.WriteAllBytesAsync(path, bytes);

    /// <summary>
    /// Counts the records after the header. Quoted newlines and doubled quotes stay inside a field,
    /// CRLF ends a single record, blank lines are skipped, and a final line with no line break
    /// still counts. For example, "h\r\na\r\nb" gives 2, and empty input gives 0.
    /// </summary>
    public static int CountRows(byte[] bytes)
    {
        string text = Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        bool quoted = false;
        int records = 0;
        bool hasData = false;
        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            if (ch == '"')
            {
                if (quoted && i + 1 < text.Length && text[i + 1] == '"')
                {
                    i++;
                }
                else
                {
                    quoted = !quoted;
                }

                hasData = true;
            }
            else if (!quoted && (ch == '\n' || ch == '\r'))
            {
                if (hasData)
                {
                    records++;
                }

                hasData = false;
                if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                {
                    i++;
                }
            }
            else
            {
                hasData = true;
            }
        }

        return Math.Max(0, records + (hasData ? 1 : 0) - 1);
    }
}
