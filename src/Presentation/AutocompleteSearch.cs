/*
 * Runs debounced, cancellable searches for a text box and keeps the latest results, error and
 * status for binding. Each UpdateAsync call bumps a revision and cancels the previous request, so
 * only the newest call may publish results; Cancel does the same without querying. Changed fires
 * when state resets and again when a current query finishes.
 */
namespace JalneTix.Wpf.Core.Presentation;

using JalneTix.Wpf.Core.Api;
using JalneTix.Wpf.Core.Models;
using System.Net.Http;
using System.Text.Json;

public sealed class AutocompleteSearch<T> : IDisposable
{
    private readonly int _minimum;
    private readonly Func<
        string, CancellationToken, Task<PagedResult<T>>> _query;
    private readonly Func<string?>? _error;
    private CancellationTokenSource? _request;
    private long _revision;

    public AutocompleteSearch(Func<string, CancellationToken, Task<PagedResult<T>>> query, int minimum, Func<string?>? error = null)
    {
        _query = query;
        _minimum = minimum;
        _error = error;
    }

    public IReadOnlyList<T> Items { get; private set; } = Array.Empty<T>();
    public long Total { get; private set; }
    /// <summary>
    /// Matches the 20-item cap applied in UpdateAsync.
    /// </summary>
    public string Footer => Total <= 20 ? "" : $"20 of {Total} — type more";
    public string? Error { get; private set; }
    public string? CompletedText { get; private set; }
    public bool IsSearching { get; private set; }
    public bool IsCurrent(string text) =>
        !IsSearching && CompletedText == text;

    public event EventHandler? Changed;

    public async Task UpdateAsync(string text, bool immediate = false)
    {
        var revision = ++_revision;
        _request?.Cancel();
        _request?.Dispose();
        _request = new CancellationTokenSource();
        var token = _request.Token;

        Items = Array.Empty<T>();
        Total = 0;
        Error = _error?.Invoke();
        CompletedText = null;
        // An error from the supplied callback, or trimmed text shorter than the minimum, skips the
        // query and completes at once.
        IsSearching = Error is null && text.Trim().Length >= _minimum;
        Changed?.Invoke(this, EventArgs.Empty);

        if (!IsSearching)
        {
            CompletedText = text;
            return;
        }

        try
        {
            if (!immediate)
            {
                // Debounce: a newer keystroke cancels this delay before any request is sent.
                await Task.Delay(250, token);
            }
            var page = await _query(text, token);
            if (revision != _revision || token.IsCancellationRequested)
            {
                return;
            }
            Items = page.Content.Take(20).ToArray();
            Total = page.TotalElements;
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            // Cancellation through this request's own token is expected and stays silent; other
            // cancellations are shown as errors while still current.
            return;
        }
        catch (OperationCanceledException error)
        {
            if (revision != _revision)
            {
                return;
            }
            Error = error.Message;
        }
        catch (Exception error) when (
            error is ApiException or HttpRequestException or JsonException)
        {
            if (revision != _revision)
            {
                return;
            }
            Error = error.Message;
        }
        CompletedText = text;
        IsSearching = false;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    public void Cancel()
    {
        // Bumping the revision makes any in-flight query discard its result; Changed is not raised
        // here.
        _revision++;
        _request?.Cancel();
        _request?.Dispose();
        _request = null;
        CompletedText = null;
        IsSearching = false;
    }

    public void Dispose() => Cancel();
}
