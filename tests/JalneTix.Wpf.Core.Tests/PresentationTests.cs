using JalneTix.Wpf.Core.Models;
using JalneTix.Wpf.Core.Presentation;

namespace JalneTix.Wpf.Core.Tests;

public class PresentationTests
{
    [Fact]
    public async Task P4_AutocompleteSearch_RunsQueryAboveMinimumOnly()
    {
        var queries = new List<string>();
        var search = new AutocompleteSearch<string>((text, _) =>
        {
            queries.Add(text);
            var all = Enumerable.Range(1, 25).Select(i => text + i).ToList();
            return Task.FromResult(new PagedResult<string> { Content = all, TotalElements = all.Count });
        }, minimum: 2);

        await search.UpdateAsync("FR", immediate: true);
        Assert.Equal(["FR"], queries);
        Assert.Equal(20, search.Items.Count);
        Assert.Equal("FR1", search.Items[0]);
        Assert.Equal("20 of 25 — type more", search.Footer);
        Assert.True(search.IsCurrent("FR"));

        await search.UpdateAsync(" F ", immediate: true);
        Assert.Single(queries);
        Assert.Empty(search.Items);
        Assert.True(search.IsCurrent(" F "));
    }

    [Fact]
    public void P6_BrowserPeriods_ClampToWorkingRange()
    {
        var schedule = new FlightSchedule { Effective = new DateTime(2026, 10, 1), Discontinue = new DateTime(2026, 12, 31) };
        var range = new WorkingRange(new DateOnly(2026, 11, 1), new DateOnly(2026, 11, 30), []);
        var part = new FlightBrowserPart { ScheduleId = 7, Effective = new DateOnly(2026, 10, 15), Discontinue = new DateOnly(2026, 12, 15) };

        var clamped = BrowserPeriods.ClampToWorkingRange(part, schedule, range, today: new DateOnly(2026, 11, 5));
        Assert.NotNull(clamped);
        Assert.Equal((7L, new DateOnly(2026, 11, 5), new DateOnly(2026, 11, 30)), (clamped.ScheduleId, clamped.Effective, clamped.Discontinue));

        Assert.Null(BrowserPeriods.ClampToWorkingRange(part, schedule, range, today: new DateOnly(2026, 12, 1)));
    }
}
