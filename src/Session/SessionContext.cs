using System.Collections.ObjectModel;
using System.Threading;
using JalneTix.Wpf.Core.Models;
using JalneTix.Wpf.Core.Presentation;

namespace JalneTix.Wpf.Core.Session;

/// <summary>
/// Per-user session state for the desktop client. Token fields live in one immutable snapshot;
/// identity, plan, range and view settings are plain properties written by the session methods.
/// </summary>
public class SessionContext
{
    private readonly TimeProvider _clock;
    private readonly ViewOptionsStore? _viewStore;
    private readonly SynchronizationContext? _notifications;
    public Plan? CurrentPlan { get; private set; }

    public Dictionary<string, int> BasicDataPageSizes => ViewOptions.PageSizes;

    public void SaveViewOptions()
    {
        if (Username != null) _viewStore?.Save(Username, ViewOptions);
    }

    public string BrowserTimeView
    {
        get => ViewOptions.BrowserClock;
        set
        {
            ViewOptions.BrowserClock = value;
            SaveViewOptions();
        }
    }

    public ViewOptions ViewOptions { get; private set; } = new();
    public ObservableCollection<string> BrowserRouteHistory { get; } = new();
    public WorkingRange? WorkingRange { get; private set; }
    public Dictionary<string, GanttData> GanttCache { get; } = [];

    public event EventHandler? WorkingRangeChanged;

    /// <summary>
    /// Any cached Gantt data was built for the old range, so the cache is emptied before listeners
    /// hear of the change and reload.
    /// </summary>
    public void SetWorkingRange(WorkingRange? range)
    {
        WorkingRange = range;
        GanttCache.Clear();
        WorkingRangeChanged?.Invoke(this, EventArgs.Empty);
    }

    public long? GanttStepFrequencyId
    {
        get => ViewOptions.StepFrequencyId;
        set
        {
            ViewOptions.StepFrequencyId = value;
            SaveViewOptions();
        }
    }

    public bool ShowEmptyCancelLines
    {
        get => ViewOptions.ShowEmptyCancelLines;
        set
        {
            ViewOptions.ShowEmptyCancelLines = value;
            SaveViewOptions();
        }
    }

    public bool UseCancelLines
    {
        get => ViewOptions.UseCancelLines;
        set
        {
            ViewOptions.UseCancelLines = value;
            SaveViewOptions();
        }
    }

    public double ServerClockOffsetMs { get; set; }

    public event EventHandler? PlanChanged;

    /// <summary>
    /// The cache is cleared before the plan is swapped so a handler reacting to PlanChanged never
    /// reads Gantt data from the previous plan.
    /// </summary>
    public void SetPlan(Plan? plan)
    {
        GanttCache.Clear();
        CurrentPlan = plan;
        PlanChanged?.Invoke(this, EventArgs.Empty);
    }
    public IReadOnlyList<string> Roles { get; private set; } = [];
    public IReadOnlyList<AccessRole> AccessRoles { get; private set; } = [];
    public IReadOnlySet<string> Privileges { get; private set; } =
        new HashSet<string>(StringComparer.Ordinal);

    public SessionContext(
        TimeProvider? clock = null,
        SynchronizationContext? notifications = null,
        ViewOptionsStore? viewStore = null)
    {
        _clock = clock ?? TimeProvider.System;
        _viewStore = viewStore;
        _notifications = notifications;
    }

    /// <summary>
    /// When a notification context was supplied and the caller is on another thread, the event is
    /// posted there; otherwise it fires inline on the calling thread.
    /// </summary>
    private void NotifyAccessChanged()
    {
        if (_notifications is not null && SynchronizationContext.Current != _notifications)
            _notifications.Post(_ => AccessChanged?.Invoke(this, EventArgs.Empty), null);
        else
            AccessChanged?.Invoke(this, EventArgs.Empty);
    }

    // Immutable snapshot swapped as a whole, so every accessor — reads AND the writes
    // SignIn/ReplaceAfterRefresh/SignOut make — goes through Interlocked/Volatile; token and
    // expiry can never be observed from different generations.
    internal sealed record TokenState(
        string? Access, string? Refresh,
        DateTimeOffset? AccessExpiry, DateTimeOffset? RefreshExpiry,
        TimeSpan Lifetime,
        long Received)
    {
        internal static readonly TokenState Empty =
            new(null, null, null, null, TimeSpan.Zero, 0);
    }

    private TokenState _tokens = TokenState.Empty;
    internal TokenState Tokens => Volatile.Read(ref _tokens);

    public string? Token => Tokens.Access;
    public string? RefreshToken => Tokens.Refresh;
    public DateTimeOffset? AccessExpiresAt => Tokens.AccessExpiry;
    public DateTimeOffset? RefreshExpiresAt => Tokens.RefreshExpiry;

    /// Lead time before the access-token expiry at which the client should refresh — 10%
    /// of the session's own lifetime, capped at two minutes.
    public TimeSpan RefreshAhead
    {
        get
        {
            var lifetime = Tokens.Lifetime;
            // Example: a 3600 s lifetime gives min(120, 360) = 120 s; a 300 s lifetime gives 30 s;
            // a zero lifetime gives zero.
            return TimeSpan.FromSeconds(Math.Min(120, lifetime.TotalSeconds * 0.1));
        }
    }

    /// True once the session is within its refresh lead time. Always false while there is
    /// no refresh token. Measured on the monotonic clock so a wall-clock jump cannot
    /// suppress refresh.
    public bool NeedsRefresh
    {
        get
        {
            // One snapshot read, so the refresh token, lifetime and receive timestamp all come
            // from the same generation.
            var tokens = Tokens;
            // Same formula as RefreshAhead, applied to this snapshot rather than a second read of
            // the field.
            var ahead = TimeSpan.FromSeconds(Math.Min(120, tokens.Lifetime.TotalSeconds * 0.1));
            return tokens.Refresh is not null &&
                   _clock.GetElapsedTime(tokens.Received) >= tokens.Lifetime - ahead;
        }
    }

    public event EventHandler? SessionEnded;

    /// Drops the session because refresh lost; listeners learn of it through SessionEnded.
    public void EndSession()
    {
        // Exchange makes only one concurrent caller see the live tokens, so SessionEnded fires at
        // most once per session.
        var previous = Interlocked.Exchange(ref _tokens, TokenState.Empty);
        if (previous.Access is null) return; // already signed out; deduplicate
        SessionEnded?.Invoke(this, EventArgs.Empty);
    }

    /// Ends the session only if its tokens are still the snapshot a refresh started from.
    internal void EndSession(TokenState expected)
    {
        if (Interlocked.CompareExchange(ref _tokens, TokenState.Empty, expected) != expected
            || expected.Access is null) return;
        SessionEnded?.Invoke(this, EventArgs.Empty);
    }

    public string? Username { get; private set; }
    public string? FullName { get; private set; }
    public string? Role { get; private set; }
    public bool MustChangePassword { get; private set; }

    /// Fired when the signed-in user's access (roles, privileges) arrives or changes.
    public event EventHandler? AccessChanged;

    public bool HasPrivilege(string code) => Privileges.Contains(code);

    public bool HasAnyPrivilege(params string[] codes) =>
        codes.Any(HasPrivilege);

    /// <summary>
    /// Roles and privileges are copied into new collections, and the set uses ordinal comparison,
    /// so privilege codes are case-sensitive.
    /// </summary>
    public void UpdateAccess(AccessMe access)
    {
        Username = access.Username;
        FullName = access.FullName;
        AccessRoles = access.Roles.ToArray();
        Roles = access.Roles.Select(role => role.Name).ToArray();
        Privileges = new HashSet<string>(access.Privileges, StringComparer.Ordinal);
        MustChangePassword = access.MustChangePassword;
        // Cached Gantt data may have been filtered by the previous privileges, so it is dropped
        // before AccessChanged fires.
        GanttCache.Clear();
        NotifyAccessChanged();
    }

    // Returning true doesn't mean you're authenticated — the token could be expired.
    public bool IsAuthenticated => !String.IsNullOrEmpty(Token);

    /// Bumps on every sign-in and sign-out; a load compares it to discard a completed fetch
    /// for the session that started it.
    public long AuthenticationGeneration { get; private set; }

    private TokenState CreateTokens(LoginResponse response)
    {
        // Access expiry is wall-clock for display; the monotonic timestamp recorded alongside it
        // is what NeedsRefresh measures against.
        var lifetime = TimeSpan.FromSeconds(response.ExpiresInSeconds);
        return new TokenState(
            response.Token,
            response.RefreshToken,
            _clock.GetUtcNow() + lifetime,
            response.RefreshExpiresAt is { } refreshExpiresAt
                ? new DateTimeOffset(DateTime.SpecifyKind(refreshExpiresAt, DateTimeKind.Utc))
                : null,
            lifetime,
            _clock.GetTimestamp());
    }

    public void SignIn(LoginResponse response)
    {
        // View settings are loaded before the new tokens are published, so listeners of the
        // sign-in see the new user's options.
        ViewOptions = _viewStore?.Load(response.Username) ?? new ViewOptions();
        AuthenticationGeneration++; // discards tokens+identity published by the previous session
        Volatile.Write(ref _tokens, CreateTokens(response));
        ApplyIdentity(response);
    }

    /// Publishes a refresh result. The tokens and the expiry that gate
    /// <see cref="NeedsRefresh"/> travel as one snapshot swap, so no reader can pair
    /// the new token with the old deadline. Fresh user/privileges — only when identity
    /// actually changed, which rebuilds navigation; a routine refresh keeps the menus.
    /// No-op if the session ended or was replaced while the refresh was in flight.
    internal void ReplaceAfterRefresh(TokenState expected, LoginResponse response)
    {
        // Publishes only if the snapshot is still the one the refresh started from; a sign-out,
        // end or newer sign-in in between makes this a no-op.
        if (Interlocked.CompareExchange(ref _tokens, CreateTokens(response), expected)
                != expected) return;
        if (!HasSameAccess(response)) ApplyIdentity(response);
    }

    /// <summary>
    /// Role comparison ignores order and duplicates; a different MustChangePassword also counts as
    /// an identity change.
    /// </summary>
    private bool HasSameAccess(LoginResponse response) =>
        String.Equals(Username, response.Username, StringComparison.Ordinal) &&
        new HashSet<string>(Roles, StringComparer.Ordinal).SetEquals(response.Roles) &&
        Privileges.SetEquals(response.Privileges) &&
        MustChangePassword == response.MustChangePassword;

    private void ApplyIdentity(LoginResponse response)
    {
        Username = response.Username;
        FullName = response.FullName;
        Role = response.Role;
        UpdateAccess(new AccessMe
        {
            Username = response.Username,
            FullName = response.FullName,
            Roles = response.Roles.Select(name =>
                AccessRoles.FirstOrDefault(role => role.Name == name) ??
                new AccessRole { Name = name }).ToList(),
            Privileges = response.Privileges,
            MustChangePassword = response.MustChangePassword
        });
    }

    public void SignOut()
    {
        // Also raises WorkingRangeChanged and clears the cache before the plan and identity are
        // reset.
        SetWorkingRange(null);
        GanttCache.Clear();
        CurrentPlan = null;
        PlanChanged?.Invoke(this, EventArgs.Empty);
        ViewOptions = new ViewOptions();
        BrowserRouteHistory.Clear();
        AuthenticationGeneration++; // forget the departing account's tokens+identity
        // Tokens are emptied without firing SessionEnded; that event belongs to EndSession only.
        Volatile.Write(ref _tokens, TokenState.Empty);
        Username = null;
        FullName = null;
        Role = null;
        Roles = [];
        AccessRoles = [];
        Privileges = new HashSet<string>(StringComparer.Ordinal);
        MustChangePassword = false;
        NotifyAccessChanged();
    }
}
