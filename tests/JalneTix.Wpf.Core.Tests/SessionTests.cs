/*
 * Tests for the session context. They cover sign-in and sign-out state, case-sensitive privilege
 * checks, access updates that replace roles and empty the Gantt cache, and refresh timing driven
 * by a fake clock. They also check that the session ends only once, that view options are saved
 * per user through a store in a temporary directory, and that plan and range events fire after the
 * cache is cleared. Each test builds its own contexts; only the view options test shares stored
 * state between two of them.
 */
using JalneTix.Wpf.Core.Models;
using JalneTix.Wpf.Core.Presentation;
using JalneTix.Wpf.Core.Session;
using Microsoft.Extensions.Time.Testing;

namespace JalneTix.Wpf.Core.Tests;

public sealed class SessionTests : IDisposable
{
    /// <summary>
    /// The random suffix gives each test instance its own folder, and Dispose deletes it, so saved
    /// view options never leak between tests.
    /// </summary>
    readonly string _directory = Path.Combine(Path.GetTempPath(), "jalnetix-tests-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(_directory)) Directory.Delete(_directory, recursive: true);
    }

    /// <summary>
    /// A token is built from the username so tests can check which login is active; passing refresh
    /// false leaves RefreshToken null.
    /// </summary>
    static LoginResponse Login(string username, long seconds = 3600, bool refresh = true) => new()
    {
        Token = "access-" + username, RefreshToken = refresh ? "refresh-" + username : null, ExpiresInSeconds = seconds,
        Username = username, Roles = ["PLANNER"], Privileges = ["GANTT_VIEW"],
    };

    [Fact]
    public void S3_ViewOptions_SavedOnChangeAndLoadedAtSignIn()
    {
        var first = new SessionContext(viewStore: new ViewOptionsStore(_directory));
        first.SignIn(Login("anna"));
        first.BrowserTimeView = "UTC";
        first.GanttStepFrequencyId = 4;
        first.UseCancelLines = true;

        var second = new SessionContext(viewStore: new ViewOptionsStore(_directory));
        // Signing in as "ANNA" reloads what "anna" saved, so the stored options are matched
        // without regard to case.
        second.SignIn(Login("ANNA"));
        Assert.Equal(("UTC", 4L, true, false), (second.BrowserTimeView, second.GanttStepFrequencyId, second.UseCancelLines, second.ShowEmptyCancelLines));

        // Signing in as a different user on the same context swaps in that user's options, here
        // the defaults.
        second.SignIn(Login("bert"));
        Assert.Equal(("LOCAL", (long?)null, false), (second.BrowserTimeView, second.GanttStepFrequencyId, second.UseCancelLines));
    }

    [Fact]
    public void S1_SignInAccessAndSignOut()
    {
        var session = new SessionContext();
        var events = new List<string>();
        session.AccessChanged += (_, _) => events.Add("access");
        session.SessionEnded += (_, _) => events.Add("ended");

        session.SignIn(Login("anna"));
        var generation = session.AuthenticationGeneration;
        Assert.Equal(("anna", "access-anna", true), (session.Username, session.Token, session.IsAuthenticated));
        Assert.Equal(["PLANNER"], session.Roles);
        Assert.True(session.HasPrivilege("GANTT_VIEW"));
        // Privilege names are matched case-sensitively.
        Assert.False(session.HasPrivilege("gantt_view"));
        Assert.True(session.HasAnyPrivilege("ADMIN", "GANTT_VIEW"));
        // With no names given, HasAnyPrivilege returns false.
        Assert.False(session.HasAnyPrivilege());

        session.GanttCache["week"] = new GanttData();
        session.UpdateAccess(new AccessMe { Username = "anna", Roles = [new() { Id = 4, Name = "ADMIN" }], Privileges = ["ADMIN"], MustChangePassword = true });
        Assert.False(session.HasPrivilege("GANTT_VIEW"));
        Assert.Equal((4L, true), (session.AccessRoles[0].Id, session.MustChangePassword));
        Assert.Empty(session.GanttCache);

        session.SignOut();
        // Sign-in, the access update and sign-out each raise AccessChanged once; sign-out does not
        // raise SessionEnded.
        Assert.Equal(["access", "access", "access"], events);
        // The access update leaves the generation unchanged, and sign-out raises it by exactly
        // one.
        Assert.Equal(generation + 1, session.AuthenticationGeneration);
        Assert.Equal((null, null, false), (session.Username, session.Token, session.IsAuthenticated));
        Assert.Empty(session.Privileges);
        session.EndSession();
        // Ending a session that is already signed out raises nothing.
        Assert.DoesNotContain("ended", events);
    }

    [Fact]
    public void S2_RefreshTimingAndSessionEnd()
    {
        var clock = new FakeTimeProvider();
        var session = new SessionContext(clock);
        Assert.Equal(TimeSpan.Zero, session.RefreshAhead);
        session.SignIn(Login("anna"));
        // A 3600-second token gets a two-minute lead, so refresh is due at 3600 - 120 = 3480
        // seconds, as the next steps check.
        Assert.Equal(TimeSpan.FromMinutes(2), session.RefreshAhead);
        Assert.Equal(clock.GetUtcNow().AddHours(1), session.AccessExpiresAt);

        clock.Advance(TimeSpan.FromSeconds(3479));
        Assert.False(session.NeedsRefresh);
        clock.Advance(TimeSpan.FromSeconds(1));
        Assert.True(session.NeedsRefresh);

        session.SignIn(Login("anna", 300));
        // A 300-second token gets a 30-second lead, so refresh is due after 270 seconds.
        Assert.Equal(TimeSpan.FromSeconds(30), session.RefreshAhead);
        clock.Advance(TimeSpan.FromSeconds(270));
        Assert.True(session.NeedsRefresh);
        session.SignIn(Login("anna", refresh: false));
        clock.Advance(TimeSpan.FromDays(1));
        // Without a refresh token, a refresh is never reported as needed, even long after expiry.
        Assert.False(session.NeedsRefresh);

        var ended = 0;
        session.SessionEnded += (_, _) => ended++;
        session.EndSession();
        // The second call finds the session already ended and raises no event.
        session.EndSession();
        Assert.Equal(1, ended);
        Assert.Null(session.Token);
    }

    [Fact]
    public void S4_PlanRangeAndCache()
    {
        var session = new SessionContext();
        var heard = new List<string>();
        session.PlanChanged += (_, _) => heard.Add($"plan {session.CurrentPlan?.Name} cache {session.GanttCache.Count}");
        session.WorkingRangeChanged += (_, _) => heard.Add($"range {session.WorkingRange?.Days} cache {session.GanttCache.Count}");

        session.GanttCache["a"] = new GanttData();
        session.SetPlan(new Plan { Name = "Winter" });
        session.GanttCache["b"] = new GanttData();
        session.SetWorkingRange(new WorkingRange(new DateOnly(2026, 11, 1), new DateOnly(2026, 11, 30), []));
        session.GanttCache["c"] = new GanttData();
        session.SignOut();

        // Every handler sees a count of 0, so the cache is emptied before each event fires. The
        // range of November 1 to 30 counts as 30 days. Sign-out raises the range event before the
        // plan event, both with null values.
        Assert.Equal(["plan Winter cache 0", "range 30 cache 0", "range  cache 0", "plan  cache 0"], heard);
        Assert.Null(session.CurrentPlan);
    }
}
