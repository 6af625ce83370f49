using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Globalization;
using JalneTix.Wpf.Core.Models;
using JalneTix.Wpf.Core.Session;

namespace JalneTix.Wpf.Core.Api;
/// <summary>
/// Carries the server's HTTP status alongside the message.
/// </summary>
public class ApiException(string message, int statusCode) : Exception(message)
{
    public int StatusCode { get; } = statusCode;
}
public class ApiFailureHandler : DelegatingHandler
{
    public event EventHandler? RequestFailed;

    /// <summary>
    /// Only transport failures and cancellations raise RequestFailed; HTTP error responses still
    /// return normally.
    /// </summary>
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        try { return await base.SendAsync(request, ct).ConfigureAwait(false); }
        catch (Exception ex) when (ex is HttpRequestException or OperationCanceledException)
        {
            // Ping failures are excluded so connectivity probes do not trigger failure reporting.
            if (request.RequestUri?.AbsolutePath != "/api/v1/system/ping")
                RequestFailed?.Invoke(this, EventArgs.Empty);
            throw;
        }
    }
}
/// <summary>Paging, search, sort and filter parameters for basic data lists.</summary>
public sealed record BasicDataQuery(
    string List,
    int Page = 0,
    int Size = 100,
    string? Q = null,
    string? SortField = null,
    string Direction = "ASC",
    IReadOnlyList<KeyValuePair<string, string>>? Filters = null)
{
    /// <summary>Builds the escaped query string; filters with empty values are skipped.</summary>
    public string QueryString()
    {
        var values = new List<KeyValuePair<string, string>>
        {
            new("page", Page.ToString(CultureInfo.InvariantCulture)),
            new("size", Size.ToString(CultureInfo.InvariantCulture))
        };

        if (!string.IsNullOrWhiteSpace(Q))
        {
            values.Add(new("q", Q.Trim()));
        }

        // Direction is sent only when a sort field is set.
        if (SortField is not null)
        {
            values.Add(new("sortField", SortField));
            values.Add(new("direction", Direction));
        }

        if (Filters is not null) values.AddRange(Filters.Where(pair => !string.IsNullOrWhiteSpace(pair.Value)));

        // Keys and values are escaped, so filters containing "&" or "=" cannot split parameters.
        return string.Join("&", values.Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value)));
    }
}

/// <summary>
/// Calls the server for one session; the HttpClient's base address points at the server.
/// </summary>
public sealed class JalneTixApiClient(HttpClient http, SessionContext session)
{
    private static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);

    /// <summary>
    /// Exchanges the refresh token for new tokens. False when there is no refresh token, or when
    /// the server refuses it (401 or 403), which ends the session; other error statuses throw.
    /// </summary>
    public async Task<bool> RefreshAsync(CancellationToken cancellationToken = default)
    {
        // One snapshot: a sign-out or sign-in during the call makes the publish a no-op.
        var expected = session.Tokens;
        if (expected.Refresh is null) return false;
        using var response = await http.PostAsJsonAsync(
            "api/v1/auth/refresh", new { refreshToken = expected.Refresh }, Web, cancellationToken).ConfigureAwait(false);
        if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            session.EndSession(expected);
            return false;
        }
        if (!response.IsSuccessStatusCode)
            throw new ApiException(response.ReasonPhrase ?? "", (int)response.StatusCode);
        var login = await response.Content.ReadFromJsonAsync<LoginResponse>(Web, cancellationToken).ConfigureAwait(false);
        session.ReplaceAfterRefresh(expected, login!);
        return true;
    }
}
