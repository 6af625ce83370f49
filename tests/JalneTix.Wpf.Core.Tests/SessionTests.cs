using JalneTix.Wpf.Core.Models;
using JalneTix.Wpf.Core.Session;

namespace JalneTix.Wpf.Core.Tests;

public sealed class SessionTests : IDisposable
{
    readonly string _directory = Path.Combine(Path.GetTempPath(), "jalnetix-tests-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(_directory)) Directory.Delete(_directory, recursive: true);
    }

    static LoginResponse Login(string username) => new()
    {
        Token = "access-" + username, RefreshToken = "refresh-" + username, ExpiresInSeconds = 3600,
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
        second.SignIn(Login("ANNA"));
        Assert.Equal(("UTC", 4L, true, false), (second.BrowserTimeView, second.GanttStepFrequencyId, second.UseCancelLines, second.ShowEmptyCancelLines));

        second.SignIn(Login("bert"));
        Assert.Equal(("LOCAL", (long?)null, false), (second.BrowserTimeView, second.GanttStepFrequencyId, second.UseCancelLines));
    }
}
