using System.Text.Json;
using JalneTix.Wpf.Core.Models;
using JalneTix.Wpf.Core.Presentation;
using JalneTix.Wpf.Core.Session;

namespace JalneTix.Wpf.Core.Tests;

public class PresentationTests
{
    static readonly DateTime Origin = new(2026, 10, 25);
    static double Measure(string text) => text.Length * 7;

    /// <summary>One day of a plan as the server sends it: one pixel a minute from midnight.</summary>
    static GanttData Gantt() => JsonSerializer.Deserialize<GanttData>("""
        {"fromUtc":"2026-10-25T00:00:00","toUtc":"2026-10-26T00:00:00","plan":{"id":1,"name":"MainPlan","type":"MAIN"},
         "groups":[
          {"aircraftTypeId":3,"aircraftTypeName":"A320","iataCode":"320","rows":[
            {"aircraftId":10,"seq":1,"tail":"D-AIAA","airlineId":1,"airlineCode":"LH","hasNotes":true,"hasProblems":true,"flights":[
              {"id":100,"scheduleId":7,"airlineCode":"LH","flightDesignator":"LH400","stc":"J","version":"320V2","departureStation":"FRA","arrivalStation":"LHR",
               "aircraftTypeId":3,"tail":"D-AIAA","departureUtc":"2026-10-25T06:00:00","arrivalUtc":"2026-10-25T07:30:00","departureLocal":"2026-10-25T07:00:00",
               "arrivalLocal":"2026-10-25T07:30:00","blockMinutes":90,"colour":"#1565C0","tailLocked":true,"violations":["OVERLAP"]},
              {"id":101,"airlineCode":"LH","flightDesignator":"LH401","departureStation":"LHR","arrivalStation":"FRA","aircraftTypeId":3,
               "departureUtc":"2026-10-25T08:30:00","arrivalUtc":"2026-10-25T10:00:00","blockMinutes":90,"groundMinutesBefore":60},
              {"id":102,"airlineCode":"LH","flightDesignator":"LH402","departureStation":"FRA","arrivalStation":"MUC","aircraftTypeId":3,"tail":"D-AIAA",
               "departureUtc":"2026-10-25T09:00:00","arrivalUtc":"2026-10-25T10:00:00","blockMinutes":60,"cancelled":true,"remark":"Strike"}],
             "events":[
              {"id":5,"category":"AOG","code":"AOG1","type":"OFF","location":"FRA","remarks":"Engine","startUtc":"2026-10-25T11:00:00","endUtc":"2026-10-25T13:00:00"},
              {"id":6,"category":"NOTE","code":"NTE","type":"ON","location":"MUC","remarks":"Check tyres","colour":"blue","startUtc":"2026-10-25T14:00:00","endUtc":"2026-10-25T15:00:00"}]},
            {"aircraftId":11,"seq":2,"tail":"D-AIAB","airlineId":1,"airlineCode":"LH","flights":[
              {"id":103,"airlineCode":"LH","flightDesignator":"LH410","departureStation":"FRA","arrivalStation":"CDG","aircraftTypeId":3,
               "departureUtc":"2026-10-25T07:00:00","arrivalUtc":"2026-10-25T08:30:00","blockMinutes":90,"groundMinutesBefore":-10}]}]},
          {"aircraftTypeId":4,"aircraftTypeName":"B737","iataCode":"73H","rows":[{"aircraftId":20,"seq":1,"tail":"OK-TVA","airlineId":2,"airlineCode":"QS"}]},
          {"aircraftTypeId":6,"aircraftTypeName":"E190","rows":[]}],
         "unassigned":[
          {"id":104,"airlineCode":"LH","flightDesignator":"LH500","departureStation":"FRA","arrivalStation":"VIE","aircraftTypeId":5,
           "departureUtc":"2026-10-25T12:00:00","arrivalUtc":"2026-10-25T13:30:00","blockMinutes":90,"cancelled":true},
          {"id":105,"airlineCode":"LH","flightDesignator":"LH501","departureStation":"FRA","arrivalStation":"VIE",
           "departureUtc":"2026-10-25T16:00:00","arrivalUtc":"2026-10-25T17:00:00","blockMinutes":60}]}
        """, new JsonSerializerOptions(JsonSerializerDefaults.Web))!;

    static GanttFlight Flight(GanttData data, long id) =>
        data.Groups.SelectMany(group => group.Rows).SelectMany(row => row.Flights).Concat(data.Unassigned).First(flight => flight.Id == id);

    static SessionContext Session(string username, params string[] privileges)
    {
        var session = new SessionContext();
        session.UpdateAccess(new AccessMe { Username = username, Privileges = [.. privileges] });
        return session;
    }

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

    [Fact]
    public void P1_AccessPolicy_PlansAndPrivileges()
    {
        var session = Session("anna", "PLAN_WRITE_SIMULATION", "GANTT_VIEW");
        var main = new Plan { Name = "MainPlan", Type = "MAIN" };
        var own = new Plan { Name = "Try", Type = "SIMULATION", CreatedBy = "ANNA" };
        var other = new Plan { Name = "Theirs", Type = "SIMULATION", CreatedBy = "bert" };

        Assert.Equal("Choose a plan before making changes", AccessPolicy.PlanReadOnlyReason(session, null));
        Assert.Equal("Needs PLAN_WRITE_MAIN", AccessPolicy.PlanReadOnlyReason(session, main));
        Assert.Null(AccessPolicy.PlanReadOnlyReason(session, own));
        Assert.Equal("Simulation Theirs belongs to bert; needs SIMULATION_MANAGE_ANY", AccessPolicy.PlanReadOnlyReason(session, other));
        Assert.Null(AccessPolicy.PlanReadOnlyReason(Session("anna", "PLAN_WRITE_SIMULATION", "SIMULATION_MANAGE_ANY"), other));
        Assert.Equal("Choose a simulation", AccessPolicy.SimulationOwnerDenial(session, main));
        Assert.Equal("Simulation Theirs belongs to bert; needs SIMULATION_MANAGE_ANY", AccessPolicy.SimulationOwnerDenial(session, other));
        Assert.Equal("Needs PLAN_PROMOTE", AccessPolicy.SimulationActionDenial(session, "PLAN_PROMOTE", own));
        Assert.Null(AccessPolicy.SimulationActionDenial(session, "GANTT_VIEW", own));
        Assert.Equal(["GANTT_VIEW", "GANTT_VIEW", "SCHEDULE_VIEW", "FLIGHT_BROWSER_VIEW", "PROBLEM_VIEW", "BASIC_DATA_VIEW"],
            new[] { "Gantt", "AircraftEvents", "FlightSchedules", "FlightBrowser", "ProblemAlert", "Airports" }.Select(AccessPolicy.ScreenPrivilege));
    }

    [Theory]
    [InlineData("ADMIN & GANTT_VIEW | PLAN_WRITE_SIMULATION", false, null)]
    [InlineData("ADMIN&GANTT_VIEW|SCHEDULE_VIEW", false, "Needs ADMIN and GANTT_VIEW or SCHEDULE_VIEW")]
    [InlineData(" | ", false, null)]
    [InlineData("GANTT_VIEW", true, "Needs PLAN_WRITE_MAIN")]
    [InlineData("ADMIN", true, "Needs ADMIN")]
    public void P1_AccessPolicy_DenialGroupsAndSessionPlan(string privileges, bool writesPlan, string? expected)
    {
        var session = Session("anna", "PLAN_WRITE_SIMULATION", "GANTT_VIEW");
        session.SetPlan(new Plan { Name = "MainPlan", Type = "MAIN" });
        Assert.Equal(expected, AccessPolicy.Denial(session, privileges, writesPlan: writesPlan));
        Assert.Null(AccessPolicy.Denial(session, "GANTT_VIEW", new Plan { Type = "SIMULATION", CreatedBy = "anna" }, writesPlan: true));
    }

    [Fact]
    public void P2_AdhocTrip_LegsRouteAndMessages()
    {
        GanttFlight Leg(long id, int? legNo, string from, string to, int hour) => new()
        {
            Id = id, Adhoc = true, LegNo = legNo, AirlineCode = "LH", FlightDesignator = "9000", OperatingDate = new DateOnly(2026, 10, 25),
            DepartureStation = from, ArrivalStation = to, DepartureUtc = Origin.AddHours(hour),
        };
        var second = Leg(1, 2, "BBB", "CCC", 10);
        var first = Leg(2, null, "AAA", "BBB", 8);
        var scheduled = Leg(3, 1, "AAA", "BBB", 8);
        scheduled.ScheduleId = 7;

        Assert.True(AdhocTrip.CanEditLegs(first));
        Assert.False(AdhocTrip.CanEditLegs(scheduled));
        Assert.False(AdhocTrip.CanEditLegs(new GanttFlight()));
        Assert.True(AdhocTrip.SameFlight(first, second));
        Assert.False(AdhocTrip.SameFlight(first, scheduled));
        Assert.True(AdhocTrip.SameFlight(scheduled, scheduled));
        first.OperatingDate = null;
        Assert.False(AdhocTrip.SameFlight(first, second));

        Assert.Equal("AAA-BBB-CCC", AdhocTrip.Route([second, first]));
        Assert.Equal("", AdhocTrip.Route([]));
        Assert.Equal("Leg 2 of 2 (AAA-BBB-CCC)", AdhocTrip.Hint(second, [second, first]));
        Assert.Equal("", AdhocTrip.Hint(second, [second]));
        Assert.Equal("Delete 9000 on 25OCT26 with its 2 legs (AAA-BBB-CCC)?", AdhocTrip.DeleteMessage(first, [first, second]));
        Assert.Equal("Delete ad hoc flight LH 9000?", AdhocTrip.DeleteMessage(first, [first]));

        Assert.Equal(30, AdhocTrip.MinimumGround(new AircraftType { GroundD2D = 45, GroundI2I = 30, GroundD2I = 0, GroundI2D = -5 }));
        Assert.Null(AdhocTrip.MinimumGround(new AircraftType { GroundD2D = 0 }));
        Assert.Null(AdhocTrip.MinimumGround(null));
    }

    [Theory]
    [InlineData(2, 0, 0, null)]
    [InlineData(2, 0, -60, null)]
    [InlineData(2, 1, 0, "Leg 2: must depart where leg 1 arrives.")]
    [InlineData(2, 0, -61, "Leg 2: departs before leg 1 lands.")]
    [InlineData(1, 0, 61, "Leg 1: arrival must not precede departure.")]
    [InlineData(0, 0, 0, "Enter 1 to 9 legs.")]
    [InlineData(10, 0, 0, "Enter 1 to 9 legs.")]
    public void P2_AdhocTrip_Validate(int count, long lastFromShift, int lastDepartureShift, string? expected)
    {
        var legs = Enumerable.Range(0, count).Select(index => new AdhocLegDto
        {
            DepartureAirportId = index, ArrivalAirportId = index + 1,
            DepartureUtc = Origin.AddHours(2 * index), ArrivalUtc = Origin.AddHours(2 * index + 1),
        }).ToList();
        if (count > 0)
        {
            legs[^1].DepartureAirportId += lastFromShift;
            legs[^1].DepartureUtc = legs[^1].DepartureUtc.AddMinutes(lastDepartureShift);
        }
        Assert.Equal(expected, AdhocTrip.Validate(legs));
    }

    [Fact]
    public void P3_AircraftEventLayout_BarsHitsColoursAndLabels()
    {
        var rows = GanttLayout.Rows(Gantt());
        var row = rows[0];
        var (aog, note) = (row.Row.Events[0], row.Row.Events[1]);

        Assert.Equal(new ChartRect(660, 29, 120, 15), AircraftEventLayout.Bar(aog, Origin, 1, 0));
        Assert.Equal(new ChartRect(840, 77, 60, 9), AircraftEventLayout.Bar(note, Origin, 1, 48));
        Assert.Same(aog, AircraftEventLayout.Hit(row, 700, 40, Origin, 1));
        Assert.Null(AircraftEventLayout.Hit(row, 700, 20, Origin, 1));
        Assert.Equal(("#D32F2F", "#FBC02D", "#A1b2C3", "#FBC02D"), (AircraftEventLayout.Colour(aog), AircraftEventLayout.Colour(note),
            AircraftEventLayout.Colour(new AircraftEvent { Colour = "#A1b2C3" }), AircraftEventLayout.Colour(new AircraftEvent { Category = "OTHER", Colour = "#12345G" })));
        Assert.Equal("AOG1/D-AIAA FRA SUN/25OCT26 11:00Z SUN/25OCT26 13:00Z | Engine", AircraftEventLayout.Status(aog, "D-AIAA"));
        Assert.Equal("NTE/D-AIAA MUC SUN/25OCT26 14:00Z SUN/25OCT26 15:00Z | Check tyres", AircraftEventLayout.Notes(row.Row));
        Assert.Equal([new EventLabel(5, "AOG1/D-AIAA", new ChartRect(662, 29, 77, 16))], AircraftEventLayout.Labels(row, Origin, 1, 1440, [], Measure));
        Assert.Empty(AircraftEventLayout.Labels(row, Origin, 1, 1440, [new FlightLabel(1, 1, "x", new ChartRect(700, 30, 10, 10))], Measure));
    }

    [Fact]
    public void P5_BasicDataPage_Paging()
    {
        var page = new BasicDataPage(1, 20, 41, 20);
        Assert.Equal((3, 21, 40, true, true, "21–40 of 41"), (page.Pages, page.First, page.Last, page.CanPrevious, page.CanNext, page.Range));
        Assert.Equal((2, 0), (page.Clamp(5), page.Clamp(-1)));
        var last = new BasicDataPage(2, 20, 41, 1);
        Assert.Equal((41, 41, false), (last.First, last.Last, last.CanNext));
        var all = new BasicDataPage(3, 20, 41, 41, All: true);
        Assert.Equal((1, 41, false, false), (all.First, all.Last, all.CanPrevious, all.CanNext));
        var empty = new BasicDataPage(0, 20, 0, 0);
        Assert.Equal((0, 0, 0, false, false, 0), (empty.Pages, empty.First, empty.Last, empty.CanPrevious, empty.CanNext, empty.Clamp(3)));
    }

    [Fact]
    public void P6_BrowserPeriods_SelectAndWriteParts()
    {
        var parts = new List<FlightBrowserPart>
        {
            new() { ScheduleId = 11, Effective = new(2026, 10, 1), Discontinue = new(2026, 10, 31) },
            new() { ScheduleId = 12, Effective = new(2026, 11, 1), Discontinue = new(2026, 12, 31) },
        };
        var row = new FlightBrowserRegular { Parts = parts };
        Assert.Equal([parts[1]], BrowserPeriods.SelectParts(row, 12, false));
        Assert.Equal(parts, BrowserPeriods.SelectParts(row, 12, true));
        Assert.Empty(BrowserPeriods.SelectParts(row, null, false));

        var saved = new FlightSchedule { Version = 4, Effective = new DateTime(2026, 10, 1), Discontinue = new DateTime(2026, 12, 31), FlightScheduleLegs = [new() { LegNo = 1, Version = 2 }] };
        var changes = new FlightScheduleDto { PlanId = 2, Effective = new DateTime(2026, 10, 1), Version = 4, FlightScheduleLegs = [new() { LegNo = 1 }, new() { LegNo = 2 }] };
        var days = new WeekDays { Mon = true };

        var write = BrowserPeriods.Write(parts[1], saved, changes, days, forceSplit: false);
        Assert.Equal((4, true, 4, new DateOnly(2026, 11, 1), new DateOnly(2026, 12, 31)), (write.Version, write.Split, write.Request.Version, write.Request.From, write.Request.To));
        Assert.Same(days, write.Request.WeekDays);
        Assert.Equal(((long?)null, (DateTime?)null, (int?)null), (write.Request.Changes!.PlanId, write.Request.Changes.Effective, write.Request.Changes.Version));
        Assert.Equal([2, null], write.Request.Changes.FlightScheduleLegs!.Select(leg => leg.Version));
        Assert.Equal((2L, (int?)null), (changes.PlanId!.Value, changes.FlightScheduleLegs[0].Version));

        var whole = new FlightBrowserPart { ScheduleId = 7, Effective = new(2026, 10, 1), Discontinue = new(2026, 12, 31) };
        Assert.False(BrowserPeriods.Write(whole, saved, changes, days, forceSplit: false).Split);
        Assert.True(BrowserPeriods.Write(whole, saved, changes, days, forceSplit: true).Split);
    }

    [Theory]
    [InlineData(" ", null)]
    [InlineData("FRA-LHR,,muc|CDG-*", null)]
    [InlineData("FRA", "Route 1 needs at least two positions (origin and destination).")]
    [InlineData("FRA-LHR,FRA- -LHR", "Route 2: a station position cannot be empty.")]
    [InlineData("F*A-LHR", "Route 1: * cannot be mixed with airport codes.")]
    [InlineData("FRA-LHR|", "Route 1: use airport codes of 3–4 letters or digits, separated by |.")]
    [InlineData("FRA-LONDON", "Route 1: use airport codes of 3–4 letters or digits, separated by |.")]
    public void P7_BrowserRoutes_Validate(string text, string? expected) => Assert.Equal(expected, BrowserRoutes.Validate(text));

    [Fact]
    public void P7_BrowserRoutes_BuildAndHeading()
    {
        Assert.Equal(new RouteBuildResult("AMS|LHR-*-JFK,JFK-*-AMS|LHR", "AMS or LHR to JFK, with any number of stops; also the return route", null),
            BrowserRoutes.Build(["ams", " AMS", "lhr"], false, ["JFK"], false, "Any stops", [], true));
        Assert.Equal(new RouteBuildResult("FRA-*", "Anything leaving FRA; Any uses *, so it can include intermediate stations", null),
            BrowserRoutes.Build(["FRA"], false, [], true, "Nonstop only", [], false));
        Assert.Equal(new RouteBuildResult("*-*", "Any route; Any uses *, so it can include intermediate stations", null),
            BrowserRoutes.Build([], true, [], true, "Nonstop only", [], false));
        Assert.Equal(new RouteBuildResult("FRA-LHR-DUB|SNN-JFK", "FRA to JFK, via LHR, then DUB or SNN", null),
            BrowserRoutes.Build(["FRA"], false, ["JFK"], false, "Specific stations", [["LHR"], ["DUB", "SNN"]], false));
        Assert.Equal(new RouteBuildResult("", "Choose at least one via position.", "Choose at least one via position."),
            BrowserRoutes.Build(["FRA"], false, ["JFK"], false, "Specific stations", [], false));
        Assert.Equal(new RouteBuildResult("-JFK", "Choose airports for every required position, or Any.", "Route 1: a station position cannot be empty."),
            BrowserRoutes.Build([], false, ["JFK"], false, "Nonstop only", [], false));

        Assert.Equal("LH 400", BrowserRoutes.Heading("LH", "400", "QS", "1", "", null, null));
        Assert.Equal("400", BrowserRoutes.Heading(null, "400", "", "", "", null, null));
        Assert.Equal("LH · Flight 400 · Routes FRA-* · 25OCT26–27MAR27", BrowserRoutes.Heading(null, " ", "LH", "400", "FRA-*", new(2026, 10, 25), new(2027, 3, 27)));
        Assert.Equal("From 25OCT26", BrowserRoutes.Heading(null, null, "", "", "", new(2026, 10, 25), null));
        Assert.Equal("To 27MAR27", BrowserRoutes.Heading(null, null, "", "", "", null, new(2027, 3, 27)));
        Assert.Equal("All flights", BrowserRoutes.Heading(null, null, " ", "", "", null, null));
    }
}
