using JalneTix.Wpf.Core.Models;

namespace JalneTix.Wpf.Core.Tests;

public class ModelsTests
{
    [Fact]
    public void M6_FlightBrowserRow_RouteDayOffsetsAndParts()
    {
        var row = new FlightBrowserRegular
        {
            DstNote = "Europe changes 25OCT26",
            Legs =
            [
                new() { LegNo = 1, DepartureStation = "NRT", DepartureTime = new(16, 0), DeparturePlusDay = -1, ArrivalStation = "FRA", ArrivalTime = new(4, 30), PlusDay = 0, Stc = "J" },
                new() { LegNo = 2, DepartureStation = "FRA", DepartureTime = new(23, 30), ArrivalStation = "JFK", ArrivalTime = new(1, 10), PlusDay = 1, Stc = "J" },
            ],
            Parts =
            [
                new() { ScheduleId = 11, Effective = new(2026, 10, 25), Discontinue = new(2026, 11, 30) },
                new() { ScheduleId = 12, Effective = new(2026, 12, 1), Discontinue = new(2027, 3, 27) },
            ],
        };

        Assert.Equal("1 NRT 16:00 -1–FRA 04:30 J · 2 FRA 23:30–JFK 01:10 +1 J", row.Route);
        Assert.Equal("DST", row.DstMarker);
        Assert.Equal("2", row.SchedulesText);
        Assert.Equal("Schedule #11: 25OCT26 – 30NOV26\nSchedule #12: 01DEC26 – 27MAR27", row.PartsTooltip);

        var single = new FlightBrowserRegular { DstNote = " ", Parts = [row.Parts[0]] };
        Assert.Equal(("", "", ""), (single.DstMarker, single.SchedulesText, single.Route));
    }
}
