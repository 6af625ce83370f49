using System.Text.Json;
using JalneTix.Wpf.Core.Models;
using JalneTix.Wpf.Core.Presentation;
using JalneTix.Wpf.Core.Session;

namespace JalneTix.Wpf.Core.Tests;

public class PresentationTests
{
    /// <summary>
    /// Midnight of the fixture day. At scale 1, chart x equals minutes since this point.
    /// </summary>
    static readonly DateTime Origin = new(2026, 10, 25);
    /// <summary>
    /// A fixed 7 px per character keeps label widths predictable, e.g. "LH402" is 35 px.
    /// </summary>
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

    /// <summary>
    /// Searches all rows and the unassigned list; a missing id throws.
    /// </summary>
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
        // Only the first 20 of the 25 results are shown; the footer tells the user to narrow the
        // search.
        Assert.Equal(20, search.Items.Count);
        Assert.Equal("FR1", search.Items[0]);
        Assert.Equal("20 of 25 — type more", search.Footer);
        Assert.True(search.IsCurrent("FR"));

        // Trimmed, " F " is one character, below the minimum of 2. No query runs and the items
        // clear, while IsCurrent still compares the untrimmed text.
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

        // The start is the latest of part start, range start and today, giving the 5th. The end is
        // the earliest of part end and range end.
        var clamped = BrowserPeriods.ClampToWorkingRange(part, schedule, range, today: new DateOnly(2026, 11, 5));
        Assert.NotNull(clamped);
        Assert.Equal((7L, new DateOnly(2026, 11, 5), new DateOnly(2026, 11, 30)), (clamped.ScheduleId, clamped.Effective, clamped.Discontinue));

        // Once today is past the range end nothing is left, so the result is null.
        Assert.Null(BrowserPeriods.ClampToWorkingRange(part, schedule, range, today: new DateOnly(2026, 12, 1)));
    }

    [Fact]
    public void P1_AccessPolicy_PlansAndPrivileges()
    {
        var session = Session("anna", "PLAN_WRITE_SIMULATION", "GANTT_VIEW");
        var main = new Plan { Name = "MainPlan", Type = "MAIN" };
        // CreatedBy differs in case from the username, yet the plan still counts as the user's
        // own.
        var own = new Plan { Name = "Try", Type = "SIMULATION", CreatedBy = "ANNA" };
        var other = new Plan { Name = "Theirs", Type = "SIMULATION", CreatedBy = "bert" };

        Assert.Equal("Choose a plan before making changes", AccessPolicy.PlanReadOnlyReason(session, null));
        Assert.Equal("Needs PLAN_WRITE_MAIN", AccessPolicy.PlanReadOnlyReason(session, main));
        Assert.Null(AccessPolicy.PlanReadOnlyReason(session, own));
        Assert.Equal("Simulation Theirs belongs to bert; needs SIMULATION_MANAGE_ANY", AccessPolicy.PlanReadOnlyReason(session, other));
        Assert.Null(AccessPolicy.PlanReadOnlyReason(Session("anna", "PLAN_WRITE_SIMULATION", "SIMULATION_MANAGE_ANY"), other));
        Assert.Equal("Choose a simulation", AccessPolicy.SimulationOwnerDenial(session, main));
        Assert.Equal("Simulation Theirs belongs to bert; needs SIMULATION_MANAGE_ANY", AccessPolicy.SimulationOwnerDenial(session, other));
        // The action privilege is required even on the user's own simulation.
        Assert.Equal("Needs PLAN_PROMOTE", AccessPolicy.SimulationActionDenial(session, "PLAN_PROMOTE", own));
        Assert.Null(AccessPolicy.SimulationActionDenial(session, "GANTT_VIEW", own));
        Assert.Equal(["GANTT_VIEW", "GANTT_VIEW", "SCHEDULE_VIEW", "FLIGHT_BROWSER_VIEW", "PROBLEM_VIEW", "BASIC_DATA_VIEW"],
            new[] { "Gantt", "AircraftEvents", "FlightSchedules", "FlightBrowser", "ProblemAlert", "Airports" }.Select(AccessPolicy.ScreenPrivilege));
    }

    /// <summary>
    /// Alternatives are separated by | and each holds &amp;-joined privileges. Spaces are optional
    /// and an empty expression denies nothing. A privilege denial is reported before the plan-write
    /// denial.
    /// </summary>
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
        // An explicit plan takes precedence over the session's main plan.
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
        // Ad hoc legs match on airline, designator and operating date. A scheduled flight never
        // matches an ad hoc one, and any flight matches itself.
        Assert.True(AdhocTrip.SameFlight(first, second));
        Assert.False(AdhocTrip.SameFlight(first, scheduled));
        Assert.True(AdhocTrip.SameFlight(scheduled, scheduled));
        first.OperatingDate = null;
        Assert.False(AdhocTrip.SameFlight(first, second));

        // Legs given out of order still yield the route in flight order.
        Assert.Equal("AAA-BBB-CCC", AdhocTrip.Route([second, first]));
        Assert.Equal("", AdhocTrip.Route([]));
        Assert.Equal("Leg 2 of 2 (AAA-BBB-CCC)", AdhocTrip.Hint(second, [second, first]));
        Assert.Equal("", AdhocTrip.Hint(second, [second]));
        Assert.Equal("Delete 9000 on 25OCT26 with its 2 legs (AAA-BBB-CCC)?", AdhocTrip.DeleteMessage(first, [first, second]));
        Assert.Equal("Delete ad hoc flight LH 9000?", AdhocTrip.DeleteMessage(first, [first]));

        // The minimum is the smallest positive ground time, here 30. Zero and negative values are
        // skipped, and none positive gives null.
        Assert.Equal(30, AdhocTrip.MinimumGround(new AircraftType { GroundD2D = 45, GroundI2I = 30, GroundD2I = 0, GroundI2D = -5 }));
        Assert.Null(AdhocTrip.MinimumGround(new AircraftType { GroundD2D = 0 }));
        Assert.Null(AdhocTrip.MinimumGround(null));
    }

    /// <summary>
    /// Legs last 1 h and start 2 h apart. Shifting the last departure back 60 minutes meets the
    /// previous arrival exactly, which passes; 61 minutes fails. A single leg departing 61 minutes
    /// late starts after its own arrival.
    /// </summary>
    [Theory]
    [InlineData(2, 0, 0, null)]
    [InlineData(2, 0, -60, null)]
    [InlineData(2, 1, 0, "Leg 2: must depart where leg 1 arrives.")]
    [InlineData(2, 0, -61, "Leg 2: departs before leg 1 lands.")]
    [InlineData(1, 0, 61, "Leg 1: arrival must not precede departure.")]
    [InlineData(0, 0, 0, "Enter 1 to 9 legs.")]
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

        // At 1 px a minute from midnight, an 11:00 start is x 660 and two hours is 120 px wide.
        Assert.Equal(new ChartRect(660, 29, 120, 15), AircraftEventLayout.Bar(aog, Origin, 1, 0));
        // Bars sit 29 px below the row top. AOG bars are 15 px tall and other categories 9 px, so
        // the NOTE bar at row top 48 starts at y 77.
        Assert.Equal(new ChartRect(840, 77, 60, 9), AircraftEventLayout.Bar(note, Origin, 1, 48));
        Assert.Same(aog, AircraftEventLayout.Hit(row, 700, 40, Origin, 1));
        Assert.Null(AircraftEventLayout.Hit(row, 700, 20, Origin, 1));
        Assert.Equal(("#D32F2F", "#FBC02D", "#A1b2C3", "#FBC02D"), (AircraftEventLayout.Colour(aog), AircraftEventLayout.Colour(note),
            AircraftEventLayout.Colour(new AircraftEvent { Colour = "#A1b2C3" }), AircraftEventLayout.Colour(new AircraftEvent { Category = "OTHER", Colour = "#12345G" })));
        Assert.Equal("AOG1/D-AIAA FRA SUN/25OCT26 11:00Z SUN/25OCT26 13:00Z | Engine", AircraftEventLayout.Status(aog, "D-AIAA"));
        Assert.Equal("NTE/D-AIAA MUC SUN/25OCT26 14:00Z SUN/25OCT26 15:00Z | Check tyres", AircraftEventLayout.Notes(row.Row));
        // The label is 11 characters × 7 = 77 px wide and starts 2 px inside the bar.
        Assert.Equal([new EventLabel(5, "AOG1/D-AIAA", new ChartRect(662, 29, 77, 16))], AircraftEventLayout.Labels(row, Origin, 1, 1440, [], Measure));
        // A flight label already covering x 700 keeps the event label from being placed.
        Assert.Empty(AircraftEventLayout.Labels(row, Origin, 1, 1440, [new FlightLabel(1, 1, "x", new ChartRect(700, 30, 10, 10))], Measure));
    }

    [Fact]
    public void P5_BasicDataPage_Paging()
    {
        var page = new BasicDataPage(1, 20, 41, 20);
        // 41 items at 20 a page make 3 pages. Page index 1 is zero-based and shows items 21–40.
        Assert.Equal((3, 21, 40, true, true, "21–40 of 41"), (page.Pages, page.First, page.Last, page.CanPrevious, page.CanNext, page.Range));
        // Clamp keeps a page index within 0..Pages − 1.
        Assert.Equal((2, 0), (page.Clamp(5), page.Clamp(-1)));
        var last = new BasicDataPage(2, 20, 41, 1);
        Assert.Equal((41, 41, false), (last.First, last.Last, last.CanNext));
        var all = new BasicDataPage(3, 20, 41, 41, All: true);
        Assert.Equal((1, 41, false, false), (all.First, all.Last, all.CanPrevious, all.CanNext));
        var empty = new BasicDataPage(0, 20, 0, 0);
        // With no items there are zero pages, and Clamp returns 0.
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
        // The part covers only part of the saved schedule, so the write splits. The request uses
        // the saved version and the part's dates.
        Assert.Equal((4, true, 4, new DateOnly(2026, 11, 1), new DateOnly(2026, 12, 31)), (write.Version, write.Split, write.Request.Version, write.Request.From, write.Request.To));
        Assert.Same(days, write.Request.WeekDays);
        // The copied changes drop plan, effective date and version. Legs pick up the saved version
        // by leg number, and a leg with no saved counterpart keeps null.
        Assert.Equal(((long?)null, (DateTime?)null, (int?)null), (write.Request.Changes!.PlanId, write.Request.Changes.Effective, write.Request.Changes.Version));
        Assert.Equal([2, null], write.Request.Changes.FlightScheduleLegs!.Select(leg => leg.Version));
        // Write works on a copy; the caller's changes keep their plan and unversioned legs.
        Assert.Equal((2L, (int?)null), (changes.PlanId!.Value, changes.FlightScheduleLegs[0].Version));

        var whole = new FlightBrowserPart { ScheduleId = 7, Effective = new(2026, 10, 1), Discontinue = new(2026, 12, 31) };
        // A part matching the saved period exactly splits only when forced.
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
        // Origins are trimmed, uppercased and de-duplicated. "Any stops" adds a * position, and
        // the return flag appends the reversed route.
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
        // A missing origin still yields the partial route. The validation error comes from
        // Validate.
        Assert.Equal(new RouteBuildResult("-JFK", "Choose airports for every required position, or Any.", "Route 1: a station position cannot be empty."),
            BrowserRoutes.Build([], false, ["JFK"], false, "Nonstop only", [], false));

        Assert.Equal("LH 400", BrowserRoutes.Heading("LH", "400", "QS", "1", "", null, null));
        Assert.Equal("400", BrowserRoutes.Heading(null, "400", "", "", "", null, null));
        // A blank flight number falls back to the filter fields, routes and period.
        Assert.Equal("LH · Flight 400 · Routes FRA-* · 25OCT26–27MAR27", BrowserRoutes.Heading(null, " ", "LH", "400", "FRA-*", new(2026, 10, 25), new(2027, 3, 27)));
        Assert.Equal("From 25OCT26", BrowserRoutes.Heading(null, null, "", "", "", new(2026, 10, 25), null));
        Assert.Equal("To 27MAR27", BrowserRoutes.Heading(null, null, "", "", "", null, new(2027, 3, 27)));
        Assert.Equal("All flights", BrowserRoutes.Heading(null, null, " ", "", "", null, null));
    }

    [Fact]
    public void P8_CancelLines_ProjectedRowsSeparatorsAndDrag()
    {
        var data = Gantt();
        var rows = GanttLayout.Rows(data, useCancelLines: true);

        // Rows are 48 px with an 8 px gap between type groups. The A320 cancel line sits inside
        // its group at 96, and OK-TVA starts at 96 + 48 + 8 = 152. The unassigned cancelled flight
        // of type 5 gets a synthetic group at 208. E190 has no rows and takes no space.
        Assert.Equal([("D-AIAA", 0d), ("D-AIAB", 48d), ("Cancel", 96d), ("OK-TVA", 152d), ("Cancel", 208d), ("Unassigned", 264d)], rows.Select(row => (row.Row.Tail, row.Top)));
        Assert.Equal([100L, 101L], rows[0].Row.Flights.Select(flight => flight.Id));
        Assert.Equal((true, -1L, 1L, 102L), (rows[2].Row.IsCancelLine, rows[2].Row.AircraftId, rows[2].Row.AirlineId, rows[2].Row.Flights.Single().Id));
        // Synthetic rows use negative aircraft ids (−1, −2) so they cannot collide with real
        // aircraft.
        Assert.Equal(("Type 5", 5L, -2L, 1L, 104L), (rows[4].Group.AircraftTypeName, rows[4].Group.AircraftTypeId, rows[4].Row.AircraftId, rows[4].Row.AirlineId, rows[4].Row.Flights.Single().Id));
        Assert.Equal([105L], rows[5].Row.Flights.Select(flight => flight.Id));
        // Projecting cancel lines leaves the source data untouched; D-AIAA still holds its
        // cancelled flight.
        Assert.Equal(3, data.Groups[0].Rows[0].Flights.Count);
        // Separators fall in the middle of each 8 px gap between type groups: 144..152 gives 148
        // and 200..208 gives 204.
        Assert.Equal([148d, 204d], CancelLineLayout.TypeSeparators(rows));

        Assert.Equal(["D-AIAA", "D-AIAB", "Cancel", "OK-TVA", "Cancel", "Cancel", "Unassigned"], GanttLayout.Rows(data, true, showEmptyCancelLines: true).Select(row => row.Row.Tail));
        // From 10:00 the cancelled 09:00–10:00 flight is outside the window, so A320 gets no
        // cancel line.
        var late = CancelLineLayout.Project(data, false, from: Origin.AddHours(10));
        Assert.Equal(["D-AIAA", "D-AIAB"], late.Groups[0].Rows.Select(row => row.Tail));
        Assert.Equal([104L], late.Groups.Single(group => group.AircraftTypeId == 5).Rows.Single().Flights.Select(flight => flight.Id));
        // With the window ending at 09:00, a flight departing exactly then does not count.
        Assert.DoesNotContain(CancelLineLayout.Project(data, false, to: Origin.AddHours(9)).Groups[0].Rows, row => row.IsCancelLine);

        Assert.True(CancelLineLayout.CanDrag([Flight(data, 100), Flight(data, 101)]));
        Assert.False(CancelLineLayout.CanDrag([Flight(data, 100), Flight(data, 102)]));
        Assert.False(CancelLineLayout.CanDrag([]));
        Assert.True(CancelLineLayout.CanDrop(rows[0]));
        Assert.False(CancelLineLayout.CanDrop(rows[2]));
        Assert.False(CancelLineLayout.CanDrop(rows[5]));
        Assert.False(CancelLineLayout.CanDrop(null));
    }

    [Fact]
    public void P9_CancelledFlights_PackedIntoLanes()
    {
        var data = Gantt();
        var rows = GanttLayout.Rows(data);
        var packed = CancelledFlightPacking.Pack(rows, Origin, 1, 1440, false, Measure);

        // D-AIAA needs a second lane for its cancelled flight, so it becomes 2 × 48 = 96 tall.
        // Every later row shifts down by 48.
        Assert.Equal([(0d, 96d, 2), (96d, 48d, 1), (152d, 48d, 1), (208d, 48d, 1)], packed.Select(row => (row.Top, row.Height, row.Levels)));
        Assert.Equal((0d, 0d, 48d), (packed[0].FlightTop(100), packed[0].FlightTop(101), packed[0].FlightTop(102)));
        Assert.Equal(208d, packed[3].FlightTop(104));
        var zoomed = CancelledFlightPacking.Pack(rows, Origin, 1, 1440, false, Measure, rowZoom: 1.5);
        // Each lane grows to 48 × 1.5 = 72 and the bar is centred in it: (72 − 48) / 2 = 12, and
        // the second lane starts at 72 + 12 = 84.
        Assert.Equal((144d, 72d, 12d, 84d), (zoomed[0].Height, zoomed[0].LaneHeight, zoomed[0].FlightTop(100), zoomed[0].FlightTop(102)));
        // Lane height is capped: 48 × 9 would be 432, but the row comes out at 120.
        Assert.Equal(120d, CancelledFlightPacking.Pack(rows, Origin, 1, 1440, false, Measure, rowZoom: 9)[1].Height);

        // The span is 104 px although the block is only 60 minutes long.
        Assert.Equal(new ChartRect(540, 0, 104, 48), CancelledFlightPacking.Span(Flight(data, 102), Origin, 1, false, Measure));
        Assert.Equal(("FRA LH402 MUC", "0700 1:30 0730"), (CancelledFlightPacking.Heading(Flight(data, 102)), CancelledFlightPacking.Times(Flight(data, 100), local: true)));
        var labels = CancelledFlightPacking.Labels(packed[0], Origin, 1, 1440, false, Measure, 16);
        Assert.Equal(["LH402", "0900", "1000"], labels.Select(label => label.Text));
        // The label is centred on the 540..600 bar: 570 − 35 / 2 = 552.5. It sits 3 px below the
        // second lane top at 48.
        Assert.Equal(new FlightLabel(102, 1, "LH402", new ChartRect(552.5, 51, 35, 16)), labels[0]);

        var doubled = CancelledFlightPacking.Pack(rows, Origin, 1, 1440, false, Measure, rowZoom: 2);
        Assert.Equal(24d, CancelledFlightPacking.ZoomOffset(packed, doubled, 24, 0, 500));
        Assert.Equal(20d, CancelledFlightPacking.ZoomOffset(packed, doubled, 1000, 30, 20));
    }

    [Fact]
    public void P10_DocumentTabsAndUnsavedEdits()
    {
        var workspace = new DocumentWorkspace<string>();
        var created = 0;
        var gantt = workspace.Open("gantt", "Gantt", () => $"view {++created}");
        // Opening an existing key returns the open document without calling the factory or
        // changing the title.
        Assert.Same(gantt, workspace.Open("gantt", "Other", () => $"view {++created}"));
        var browser = workspace.Open("browser", "Flight browser", () => $"view {++created}");
        Assert.Equal((2, "Gantt", "view 1", "view 2"), (created, gantt.Title, gantt.Content, browser.Content));
        Assert.True(workspace.Close(gantt));
        Assert.False(workspace.Close(gantt));
        Assert.Equal([browser], workspace.Documents);

        var snapshot = new EditSnapshot();
        // Before any snapshot is accepted, every value counts as a change.
        Assert.True(snapshot.HasChanges(new Dictionary<string, object?> { ["name"] = "A" }));
        snapshot.Accept(new Dictionary<string, object?> { ["name"] = "A", ["seats"] = 180 });
        // Key order does not matter. A missing key or a different key does count as a change.
        Assert.False(snapshot.HasChanges(new Dictionary<string, object?> { ["seats"] = 180, ["name"] = "A" }));
        Assert.True(snapshot.HasChanges(new Dictionary<string, object?> { ["name"] = "B", ["seats"] = 180 }));
        Assert.True(snapshot.HasChanges(new Dictionary<string, object?> { ["name"] = "A" }));
        Assert.True(snapshot.HasChanges(new Dictionary<string, object?> { ["name"] = "A", ["code"] = 180 }));
    }

    static SystemPing Ping(string status = "UP", string database = "UP", PingSession? session = null) => new()
    {
        ServerEpochMs = 1_000_000, ProcessingMs = 20, Status = status, Database = new() { Status = database, LatencyMs = 3 },
        Application = new() { Version = "1.2", UptimeSeconds = 60 }, Session = session, ServerZone = "Europe/Berlin", ServerUtcOffsetMinutes = 60, ClientAddress = "127.0.0.1",
    };

    [Fact]
    public void P11_Connectivity_LightTooltipAndSession()
    {
        var state = new ConnectivityState();
        Assert.Equal(ConnectivityLight.Checking, state.Light);
        // Latency is RTT minus server processing, 200 − 20 = 180. Clock offset is server time
        // minus the midpoint of send and receive, 1_000_000 − 999_100 = 900.
        state.Observe(Ping(session: new() { Valid = true, ExpiresInSeconds = 60 }), 999_000, 999_200, 200);
        Assert.Equal((ConnectivityLight.Green, 180d, 900d), (state.Light, state.LatencyMs!.Value, state.ClockOffsetMs));
        Assert.Equal("Last 1 samples\nLatency avg 180.0 ms; min 180.0; max 180.0; jitter 0.0 ms\n1: RTT 200.0 ms; latency 180.0 ms\nDatabase: UP, 3 ms" +
            "\nServer: 1.2; uptime 60 s\nClock offset: +0.900 s\nServer zone: Europe/Berlin (60 minutes)\nClient address: 127.0.0.1", state.Tooltip);
        // Expiry in local time is server time plus 60 s minus the 900 ms offset, 1_059_100. At
        // 999_200 that leaves 59.9 s, shown as 60.
        Assert.Equal(60, state.SessionSecondsRemaining(999_200));
        // One ApiFailed is tolerated; the second in a row turns the light amber.
        Assert.False(state.SessionExpired(999_200));
        // The session counts as expired already at the exact local expiry instant.
        Assert.True(state.SessionExpired(1_059_100));

        state.ApiFailed();
        Assert.Equal(ConnectivityLight.Green, state.Light);
        state.ApiFailed();
        Assert.Equal(ConnectivityLight.Amber, state.Light);
        state.Observe(Ping(), 999_000, 999_700, 700);
        // A successful ping resets the failure count. A ping without a session clears the session
        // timing.
        Assert.Equal((ConnectivityLight.Amber, 0, (long?)null, false), (state.Light, state.ConsecutiveFailures, state.SessionSecondsRemaining(999_200), state.SessionExpired(999_200)));
        state.Failed(1000);
        Assert.Equal((ConnectivityLight.Red, (double?)null), (state.Light, state.LatencyMs));
        Assert.EndsWith("3: RTT 1000.0 ms; latency failed ms\nDatabase: UP, 3 ms", state.Tooltip.Split("\nServer:")[0]);
        for (var i = 0; i < 10; i++) state.Failed(1000);
        // The sample history keeps only the last 10 entries.
        Assert.Equal(10, state.Samples.Count);
        Assert.Contains("No successful latency samples", state.Tooltip);
        // Jitter is the mean absolute step between consecutive samples: (|14 − 10| + |11 − 14|) /
        // 2 = 3.5. A single sample has no step and gives 0.
        Assert.Equal(3.5, ConnectivityState.Jitter([10, 14, 11]));
        Assert.Equal(0, ConnectivityState.Jitter([5]));
    }

    /// <summary>
    /// A database reported DOWN gives red even when other signals would only give amber. An RTT of
    /// 700 ms is slow enough for amber.
    /// </summary>
    [Theory]
    [InlineData("UP", "UP", 0, ConnectivityLight.Green)]
    [InlineData("DEGRADED", "UP", 0, ConnectivityLight.Amber)]
    [InlineData("UP", "UP", 600, ConnectivityLight.Amber)]
    [InlineData("DEGRADED", "DOWN", 600, ConnectivityLight.Red)]
    public void P11_Connectivity_RedBeforeAmber(string status, string database, int extraRoundTrip, ConnectivityLight expected)
    {
        var state = new ConnectivityState();
        state.Observe(Ping(status, database, new() { Valid = false }), 0, 0, 100 + extraRoundTrip);
        Assert.Equal(expected, state.Light);
        // A session reported invalid counts as expired at once.
        Assert.True(state.SessionExpired(0));
    }

    [Fact]
    public void P12_CrossTypeEquipment_CandidatesAndLabels()
    {
        AircraftTypeVersion Version(long id, long typeId, int number, string status = "ACTIVE") =>
            new() { Id = id, AircraftType = new() { Id = typeId, IataCode = typeId == 3 ? "320" : null, IcaoCode = "A320", Name = "Airbus" }, TypeVersion = number, Status = status };
        var (v1, v2, v3, v4) = (Version(1, 3, 2), Version(2, 3, 1), Version(3, 4, 1), Version(4, 3, 3, "INACTIVE"));
        var assignments = new[]
        {
            new AircraftVersion { AircraftTypeVersion = v1, Effective = new(2026, 10, 1), Discontinue = new(2026, 10, 31) },
            new AircraftVersion { AircraftTypeVersion = v4 },
            new AircraftVersion { AircraftTypeVersion = v2, Status = "INACTIVE" },
        };

        Assert.False(CrossTypeEquipment.NeedsConfirmation(3, 3));
        Assert.True(CrossTypeEquipment.NeedsConfirmation(null, 3));
        Assert.True(CrossTypeEquipment.NeedsConfirmation(4, 3));
        Assert.Equal([v1], CrossTypeEquipment.Candidates(3, [new(2026, 10, 15), new(2026, 10, 20)], assignments, [v1, v2, v3, v4]));
        Assert.Equal([v2, v1], CrossTypeEquipment.Candidates(3, [new(2026, 10, 15), new(2026, 11, 15)], assignments, [v1, v2, v3, v4]));
        Assert.Empty(CrossTypeEquipment.Candidates(4, [new(2026, 10, 15)], assignments, [v1, v2, v3, v4]));

        // The label prefers the IATA code, then the ICAO code, and without a type shows only V
        // plus the number.
        Assert.Equal(("320V2", "A320V1", "V3"), (CrossTypeEquipment.Label(v1), CrossTypeEquipment.Label(v3), CrossTypeEquipment.Label(new AircraftTypeVersion { TypeVersion = 3 })));
        Assert.True(CrossTypeEquipment.IsSavedVersion(v1, 3, "320V2"));
        Assert.False(CrossTypeEquipment.IsSavedVersion(v1, 4, "320V2"));
        Assert.False(CrossTypeEquipment.IsSavedVersion(v1, 3, "320V3"));
        Assert.False(CrossTypeEquipment.IsSavedVersion(v1, 3, "320"));
        Assert.False(CrossTypeEquipment.IsSavedVersion(v1, 3, "320VX"));
        Assert.Equal(1L, CrossTypeEquipment.ExplicitVersionId([v1, v2], v1));
        // An explicit version id is returned only when there is more than one candidate to choose
        // from.
        Assert.Null(CrossTypeEquipment.ExplicitVersionId([v1], v1));
    }

    [Fact]
    public void P13_ExcessAircraftRows()
    {
        var spare = new GanttRow { AircraftId = 20, Spare = true, Tail = "EXC1", Seq = 4 };
        var cancel = new GanttRow { IsCancelLine = true, Spare = true, Tail = "Cancel" };
        // Sequence numbers are zero-padded to three digits; a row with neither tail nor sequence
        // shows a dash.
        Assert.Equal(["CNL", "EXC1", "007", "—"], new[] { cancel, spare, new GanttRow { Seq = 7 }, new GanttRow() }.Select(ExcessAircraftPresentation.FirstColumn));
        Assert.Equal(["Cancel", "Excess", "D-AIAA"], new[] { cancel, spare, new GanttRow { Tail = "D-AIAA" } }.Select(ExcessAircraftPresentation.Registration));

        var registered = new[] { new ExcessAircraft { AircraftId = 20 } };
        Assert.Equal(ExcessRemovalState.Empty, ExcessAircraftPresentation.Removal(spare, registered, false));
        Assert.Equal(ExcessRemovalState.InUse, ExcessAircraftPresentation.Removal(spare, registered, true));
        Assert.Equal(ExcessRemovalState.InUse, ExcessAircraftPresentation.Removal(spare, [new ExcessAircraft { AircraftId = 20, Flights = 2 }], false));
        Assert.Equal(ExcessRemovalState.InUse, ExcessAircraftPresentation.Removal(new GanttRow { AircraftId = 20, Spare = true, Flights = [new()] }, registered, false));
        Assert.Equal(ExcessRemovalState.NotRegistered, ExcessAircraftPresentation.Removal(new GanttRow { AircraftId = 20 }, registered, false));
        Assert.Equal(ExcessRemovalState.NotRegistered, ExcessAircraftPresentation.Removal(spare, [new ExcessAircraft { AircraftId = 21 }], false));
    }

    [Fact]
    public void P14_FlightDrop_Actions()
    {
        var data = Gantt();
        var rows = GanttLayout.Rows(data, useCancelLines: true);
        var (aircraft, cancelLine, unassigned) = (rows[0], rows[2], rows[5]);
        GanttFlight[] active = [Flight(data, 103)], cancelled = [Flight(data, 102)];

        Assert.Equal(FlightDropAction.Cancel, FlightDrop.Action(active, cancelLine));
        // The airline comparison with the cancel line ignores case.
        Assert.Equal(FlightDropAction.Cancel, FlightDrop.Action([new GanttFlight { AircraftTypeId = 3, AirlineCode = "lh" }], cancelLine));
        Assert.Equal(FlightDropAction.None, FlightDrop.Action([Flight(data, 105)], cancelLine));
        Assert.Equal(FlightDropAction.None, FlightDrop.Action([new GanttFlight { AircraftTypeId = 3, AirlineCode = "QS" }], cancelLine));
        Assert.Equal(FlightDropAction.None, FlightDrop.Action(cancelled, cancelLine));
        Assert.Equal(FlightDropAction.Move, FlightDrop.Action(active, aircraft));
        Assert.Equal(FlightDropAction.ReinstateAndMove, FlightDrop.Action(cancelled, aircraft));
        // Mixing active and cancelled flights in one drop gives no action.
        Assert.Equal(FlightDropAction.None, FlightDrop.Action([.. active, .. cancelled], aircraft));
        Assert.Equal(FlightDropAction.None, FlightDrop.Action(active, unassigned));
        Assert.Equal(FlightDropAction.None, FlightDrop.Action(active, null));
        Assert.False(FlightDrop.CanStart([]));
    }

    [Fact]
    public void P15_FlightTypeDefault_ByCountries()
    {
        Airport At(long country) => new() { City = new City { Country = new Country { Id = country } } };
        var (frankfurt, munich, paris) = (At(49), At(49), At(33));
        Assert.Equal("DOMESTIC", FlightTypeDefault.ForLegs([(frankfurt, munich)]));
        Assert.Equal("INTERNATIONAL", FlightTypeDefault.ForLegs([(frankfurt, munich), (munich, paris)]));
        // An airport with no country, or country id 0, is not taken as crossing a border.
        Assert.Equal("DOMESTIC", FlightTypeDefault.ForLegs([(frankfurt, new Airport()), (At(0), paris)]));
        Assert.Equal("DOMESTIC", FlightTypeDefault.ForLegs([]));
    }

    [Fact]
    public void P16_FlightWorkflow_UndoRedoAndSplit()
    {
        FlightChangeSet[] history = [new() { Username = "anna" }, new() { Username = "bert", Undone = true, Redoable = true }];
        Assert.True(FlightWorkflow.CanUndo(history, "anna"));
        // A user cannot undo a change that is already undone.
        Assert.False(FlightWorkflow.CanUndo(history, "bert"));
        Assert.True(FlightWorkflow.CanRedo(history));
        Assert.False(FlightWorkflow.CanRedo(history[..1]));

        // The split covers the earliest to latest operating day. It uses OperatingDate when set
        // and the UTC departure date otherwise.
        Assert.Equal((new DateOnly(2026, 10, 24), new DateOnly(2026, 10, 26)), FlightWorkflow.SplitDates(
            [new() { OperatingDate = new(2026, 10, 26), DepartureUtc = Origin }, new() { DepartureUtc = new DateTime(2026, 10, 24, 23, 0, 0) }]));
        Assert.Throws<InvalidOperationException>(() => FlightWorkflow.SplitDates([]));

        var header = new FlightScheduleDto { PlanId = 1, PeriodId = 2, ClearPeriod = true, Effective = Origin, Discontinue = Origin, WeekDays = new(), Version = 3, FlightDesignator = "400" };
        List<FlightScheduleLegDto> legs = [new() { LegNo = 1 }];
        // SplitChanges clears the header fields in place, keeps the designator and attaches the
        // given legs.
        Assert.Same(header, FlightWorkflow.SplitChanges(header, legs));
        Assert.Equal((null, null, null, null, null, null, null, "400"), (header.PlanId, header.PeriodId, header.ClearPeriod, header.Effective, header.Discontinue, header.WeekDays, header.Version, header.FlightDesignator));
        Assert.Same(legs, header.FlightScheduleLegs);
    }

    [Fact]
    public void P17_GanttLayout_RowsBarsAndRequests()
    {
        var data = Gantt();
        var rows = GanttLayout.Rows(data);
        Assert.Equal([("D-AIAA", 0d), ("D-AIAB", 48d), ("OK-TVA", 104d), ("Unassigned", 160d)], rows.Select(row => (row.Row.Tail, row.Top)));
        Assert.Equal("Unassigned", rows[3].Group.AircraftTypeName);
        Assert.Equal([104L, 105L], rows[3].Row.Flights.Select(flight => flight.Id));
        // Row tops are inclusive. y 100 lies in the 8 px gap between groups and hits no row.
        Assert.Equal(("D-AIAA", null, "OK-TVA"), (GanttLayout.RowAt(rows, 47.9)?.Row.Tail, GanttLayout.RowAt(rows, 100)?.Row.Tail, GanttLayout.RowAt(rows, 104)?.Row.Tail));

        Assert.Equal(new ChartRect(360, 20, 90, 8), GanttLayout.Bar(Flight(data, 100), Origin, 1, 0));
        Assert.Equal(new ChartRect(420, 72, 90, 8), GanttLayout.Bar(Flight(data, 103), Origin, 1, 48));
        // An arrival before departure still draws a 1 px bar.
        Assert.Equal(1, GanttLayout.Bar(new GanttFlight { DepartureUtc = Origin.AddHours(1), ArrivalUtc = Origin }, Origin, 1, 0).Width);
        // The hit test reaches a little past the 360..450 × 20..28 bar: x 452 and y 28.5 still hit
        // it.
        Assert.Equal(100L, GanttLayout.Hit(rows[0], 452, 28.5, Origin, 1)?.Id);
        // x 453 is already outside the horizontal slack.
        Assert.Null(GanttLayout.Hit(rows[0], 453, 24, Origin, 1));

        // Negative ground time is an overlap. 0 to 180 minutes draws dotted, and above 180 only
        // the duration is shown.
        Assert.Equal([GroundConnector.None, GroundConnector.Overlap, GroundConnector.Dotted, GroundConnector.Dotted, GroundConnector.DurationOnly],
            new int?[] { null, -5, 0, 180, 181 }.Select(GanttLayout.Connector));
        // The hour grid widens as pixels per hour fall: 40 or more gives every hour, below 40
        // every 2, below 20 every 4.
        Assert.Equal([1, 2, 2, 4], new[] { 40, 39.9, 20, 19.9 }.Select(GanttLayout.HourInterval));
        var tabs = GanttLayout.WeekTabs(new DateTime(2026, 10, 28, 15, 0, 0), DayOfWeek.Monday);
        // Tab 4 is the week start containing the date, and tab 0 is four weeks earlier.
        Assert.Equal((31, new DateTime(2026, 9, 28), new DateTime(2026, 10, 26)), (tabs.Count, tabs[0], tabs[4]));
        Assert.Equal(new DateTime(2026, 10, 25), GanttLayout.WeekTabs(new DateTime(2026, 10, 28), DayOfWeek.Sunday)[4]);
        // Requests cover at most about a month each. The range is padded by a day on both sides,
        // and each chunk starts one day before the previous one ends.
        Assert.Equal([(new DateTime(2026, 9, 30), new DateTime(2026, 10, 31)), (new DateTime(2026, 10, 30), new DateTime(2026, 11, 30)), (new DateTime(2026, 11, 29), new DateTime(2026, 12, 9))],
            GanttLayout.Requests(new DateTime(2026, 10, 1), new DateTime(2026, 12, 8)));
        Assert.Equal([(new DateTime(2026, 9, 30), new DateTime(2026, 10, 3))], GanttLayout.Requests(new DateTime(2026, 10, 1), new DateTime(2026, 10, 2)));

        // Cancelled flights are grey, and a negative ground time shows red over the flight's own
        // colour. Flights without a colour get the default grey.
        Assert.Equal(["#B0B0B0", "#C62828", "#1565C0", "#757575"], new long[] { 102, 103, 100, 101 }.Select(id => GanttLayout.FlightColour(Flight(data, id))));
        // Text is black on light fills and white on dark ones; anything that is not a valid
        // #RRGGBB gets black.
        Assert.Equal(["#000000", "#FFFFFF", "#FFFFFF", "#000000", "#000000", "#000000", "#000000"], new[] { "#FFFFFF", "#000000", "#1565C0", "#FBC02D", "red", "#00000 ", "#  0000" }.Select(GanttLayout.TextColour));

        Assert.Equal("LH400/25OCT26 FRA0600 LHR0730 J 320V2 D-AIAA Z [Tail locked] | OVERLAP", GanttLayout.Status(Flight(data, 100), "D-AIAA", local: false));
        Assert.Equal("LH400/25OCT26 FRA0700 LHR0730 J 320V2 D-AIAA Local [Tail locked] | OVERLAP", GanttLayout.Status(Flight(data, 100), "D-AIAA", local: true));
        Assert.Equal("LH402/25OCT26 FRA0900 MUC1000   Cancel Z — Winter [Cancelled, was on D-AIAA] — Strike", GanttLayout.Status(Flight(data, 102), "Cancel", false, "Winter"));
    }

    [Fact]
    public void P17_GanttLayout_LabelsAndMerge()
    {
        var data = Gantt();
        var flights = data.Groups[0].Rows[0].Flights;
        var labels = GanttLayout.Labels(flights, Origin, 1, 0, 1440, false, Measure);
        Assert.Equal(["LH400", "LH401", "FRA", "LHR", "LHR", "FRA", "0600", "0730", "0830", "1000", "1:30", "1:30", "1:00"], labels.Select(label => label.Text));
        // The ground-time label is centred in the 450..510 gap between arrival and next departure:
        // 480 − 28 / 2 = 466.
        Assert.Equal(new FlightLabel(101, 5, "1:00", new ChartRect(466, 29, 28, 16)), labels[^1]);
        Assert.Equal(["LH401", "LHR", "FRA", "0830", "1000", "1:30", "1:00"],
            GanttLayout.Labels(flights, Origin, 1, 0, 1440, false, Measure, reserved: [new ChartRect(380, 0, 10, 10)]).Select(label => label.Text));
        // With only minutes 460..500 visible, just the ground-time label in the gap remains.
        Assert.Equal(["1:00"], GanttLayout.Labels(flights, Origin.AddMinutes(460), 1, 0, 40, false, Measure).Select(label => label.Text));

        var first = Gantt();
        Flight(first, 101).GroundMinutesBefore = null;
        var second = Gantt();
        second.FromUtc = Origin.AddDays(1);
        second.ToUtc = Origin.AddDays(2);
        var row = second.Groups[0].Rows[0];
        row.InServiceWholeWindow = true;
        row.HasNotes = false;
        row.Flights.Add(new GanttFlight { Id = 106, DepartureUtc = Origin.AddDays(1) });
        Flight(second, 101).GroundMinutesBefore = 45;
        row.Events[0].LockVersion = 2;
        row.Events[0].Code = "AOG2";

        var merged = GanttLayout.Merge([first, second]);
        var mergedRow = merged.Groups[0].Rows[0];
        // The merged window spans both inputs, and groups and rows are matched rather than
        // duplicated.
        Assert.Equal((Origin, Origin.AddDays(2), 3, 2), (merged.FromUtc, merged.ToUtc, merged.Groups.Count, merged.Groups[0].Rows.Count));
        Assert.Equal([100L, 101L, 102L, 106L], mergedRow.Flights.Select(flight => flight.Id));
        // The later non-null ground time wins. InServiceWholeWindow stays true only if every
        // window says so, and HasNotes is set if any window has notes.
        Assert.Equal((45, false, true), (mergedRow.Flights[1].GroundMinutesBefore!.Value, mergedRow.InServiceWholeWindow, mergedRow.HasNotes));
        // The event carrying LockVersion 2 replaces the copy from the first window.
        Assert.Equal(["AOG2", "NTE"], mergedRow.Events.Select(item => item.Code));
        Assert.Equal([104L, 105L], merged.Unassigned.Select(flight => flight.Id));
    }

    [Fact]
    public void P18_GanttPointerAndSelection()
    {
        var data = Gantt();
        var rows = GanttLayout.Rows(data);
        // Screen coordinates carry a 100 px row-header column and a 40 px time header, which the
        // hit test removes before looking at the chart.
        ChartHit Hit(double x, double y, double offset = 0) => GanttInteraction.Hit(rows, x, y, 100, 40, offset, Origin, 1);
        Assert.Equal(new ChartHit(rows[0], Flight(data, 100), false), Hit(460, 64));
        Assert.Equal(new ChartHit(rows[0], null, true), Hit(50, 64));
        Assert.Equal(5L, Hit(800, 75).Event?.Id);
        Assert.Equal(new ChartHit(null, null, false), Hit(500, 30));
        // With a 48 px vertical scroll, screen y 64 becomes chart y 72, inside D-AIAB's bar.
        Assert.Equal(103L, Hit(550, 64, offset: 48).Flight?.Id);

        Assert.Equal([new ChartRect(360, 116, 90, 8), new ChartRect(510, 116, 90, 8)], GanttInteraction.DragGhosts([Flight(data, 100), Flight(data, 101)], Origin, 1, 96));
        // The window opens 30 minutes before the earliest departure. It covers the 240-minute span
        // plus 30 minutes each side, 300 in all.
        Assert.Equal((Origin.AddMinutes(330), 300d), GanttInteraction.WarningWindow([Flight(data, 101), Flight(data, 100)], 200));
        // The visible width is never narrowed below the current 1000 minutes.
        Assert.Equal(1000d, GanttInteraction.WarningWindow([Flight(data, 100)], 1000).VisibleMinutes);
        // Stripes are 6 px apart and start one rect height left of the rect. Only those reaching
        // the visible range from x 200 and starting before the rect's right edge are drawn, so
        // 182→202 comes first.
        Assert.Equal([new ChartLine(182, 20, 202, 0), new ChartLine(188, 20, 208, 0), new ChartLine(194, 20, 214, 0)],
            GanttInteraction.CancelledHatching(new ChartRect(100, 0, 100, 20), 200, 1000));
        Assert.Equal([90d, 96d, 102d], GanttInteraction.CancelledHatching(new ChartRect(100, 0, 20, 10), 0, 105).Select(line => line.X1));
        Assert.Equal(["TAIL"], GanttInteraction.RevertFields(Flight(data, 100)));
        // Every override flag maps to one revertible field.
        Assert.Equal(["TAIL", "TIME", "EQUIPMENT", "FLIGHT_TYPE", "CANCEL"], GanttInteraction.RevertFields(new GanttFlight { ScheduleId = 1, TailLocked = true, TimeOverride = true, EquipmentOverride = true, FlightTypeOverride = true, Cancelled = true }));
        // A flight without a ScheduleId has nothing to revert, even when cancelled.
        Assert.Empty(GanttInteraction.RevertFields(Flight(data, 102)));

        ChartHit Hover(double x, double y, params FlightLabel[] labels) => GanttHover.Hit(rows, labels, x, y, 100, 40, 0, Origin, 1);
        var label = new FlightLabel(101, 1, "LH401", new ChartRect(537.5, 3, 35, 16));
        Assert.Equal(101L, Hover(645, 50, label).Flight?.Id);
        Assert.Equal(102L, Hover(645, 50).Flight?.Id);
        // A label wins over the bar beneath it only at high priority; priority 5 loses to the
        // cancelled flight.
        Assert.Equal(102L, Hover(645, 50, label with { Priority = 5 }).Flight?.Id);
        Assert.Equal((null, 5L), (Hover(800, 75, label).Flight, Hover(800, 75, label).Event?.Id));
        Assert.Equal(new ChartHit(rows[0], null, true), Hover(50, 50, label));
        Assert.Equal("Cancelled, was on D-AIAA\nLeg 1 of 2 (AAA-BBB)\nRemarks:\nStrike", GanttHover.Tooltip(Flight(data, 102), "Leg 1 of 2 (AAA-BBB)"));
        // Blank hints and remarks are left out, and a missing tail reads as unassigned.
        Assert.Equal("Cancelled, was on unassigned", GanttHover.Tooltip(new GanttFlight { Cancelled = true, Remark = " " }, " "));
        Assert.Null(GanttHover.Tooltip(Flight(data, 101)));

        var selection = new GanttSelection();
        selection.SelectFlight(104, false);
        selection.SelectFlight(3, true);
        selection.SelectFlight(5, true);
        // Selecting an already selected flight additively toggles it off.
        selection.SelectFlight(5, true);
        Assert.Equal([104L, 3L], selection.Flights.Order().Reverse());
        selection.SelectAircraft(99, false);
        selection.SelectAircraft(10, true);
        selection.SelectAircraft(20, true);
        Assert.Equal([10L, 20L], selection.Aircraft);
        selection.SelectAircraft(10, true);
        selection.SelectAircraft(99, true);
        // Retain drops ids no longer in the data: flight 3 and aircraft 99.
        selection.Retain(data);
        Assert.Equal([104L], selection.Flights);
        Assert.Equal([20L], selection.Aircraft);
        selection.SelectFlight(100, false);
        Assert.Equal([100L], selection.Flights);
        selection.Clear();
        Assert.Equal((0, 0), (selection.Flights.Count, selection.Aircraft.Count));
    }

    [Fact]
    public void P19_GanttNavigation_StepPanAndZoom()
    {
        var weeks = GanttNavigationStep.FromFrequency(new Frequency { Id = 2, Name = "2 Weeks", Unit = "WEEK", Count = 2 });
        Assert.Equal(("Step: 2 Weeks (14 days)", 2L, new DateTime(2026, 10, 11)), (weeks.Tooltip, weeks.FrequencyId!.Value, weeks.Move(Origin, -1)));
        Assert.Equal(("Step: 1 Day (1 days)", new DateTime(2026, 10, 26)), (GanttNavigationStep.OneDay.Tooltip, GanttNavigationStep.OneDay.Move(Origin, 1)));
        var month = new GanttNavigationStep(null, "1 Month", "MONTH", 1);
        // Adding a calendar month to a 31st falls back to the last day of a shorter month.
        Assert.Equal(("Step: 1 Month (1 calendar months)", new DateTime(2027, 2, 28)), (month.Tooltip, month.Move(new DateTime(2027, 1, 31), 1)));
        Assert.Equal(new DateTime(2029, 2, 28), new GanttNavigationStep(null, "1 Year", "YEAR", 1).Move(new DateTime(2028, 2, 29), 1));
        var hours = new GanttNavigationStep(null, "6 Hours", "HOUR", 6);
        Assert.Equal("Step: 6 Hours (HOUR)", hours.Tooltip);
        // HOUR is not a supported unit for moving, although the tooltip still shows it.
        Assert.Throws<ArgumentException>(() => hours.Move(Origin, 1));
        // int.MaxValue days × 2 overflows and throws rather than wrapping.
        Assert.Throws<OverflowException>(() => new GanttNavigationStep(null, "Far", "DAY", int.MaxValue).Move(Origin, 2));

        // Panning 120 px at 2 px a minute moves the start back 60 minutes. Dragging down 30 px
        // lowers the vertical offset from 100 to 70.
        Assert.Equal((Origin.AddMinutes(-60), 70d), GanttPan.Move(Origin, 100, 120, 30, 2, 500));
        // The vertical offset cannot go below 0: 10 − 30 is held at 0.
        Assert.Equal((Origin.AddMinutes(60), 0d), GanttPan.Move(Origin, 10, -60, 30, 1, 500));
        // A negative maximum offset is treated as 0.
        Assert.Equal(0d, GanttPan.Move(Origin, 100, 0, -30, 1, -5).VerticalOffset);
        Assert.Equal(DateTime.MinValue, GanttPan.Move(DateTime.MinValue.AddMinutes(1), 0, 1000, 0, 1, 0).Start);
        Assert.Equal(DateTimeKind.Utc, GanttPan.Move(DateTime.SpecifyKind(Origin, DateTimeKind.Utc), 0, 10, 0, 1, 0).Start.Kind);
        Assert.Throws<ArgumentOutOfRangeException>(() => GanttPan.Move(Origin, 0, 10, 0, 0, 0));

        // One wheel notch scales by 1.25 and keeps the minute under the pointer fixed: 300 − 300 /
        // 1.25 = 60 minutes later.
        Assert.Equal((Origin.AddMinutes(60), 1.25), GanttZoom.Wheel(Origin, 1, 1440, 300, 120));
        // Zooming out scales by 0.8, so 300 − 300 / 0.8 = −75 minutes.
        Assert.Equal((Origin.AddMinutes(-75), 0.8), GanttZoom.Wheel(Origin, 1, 1440, 300, -120));
        // A pointer beyond the 1440 px width is held to the right edge, so 1440 − 1440 / 1.25 =
        // 288 minutes.
        Assert.Equal((Origin.AddMinutes(288), 1.25), GanttZoom.Wheel(Origin, 1, 1440, 2000, 120));
        // Zoom-in stops at 6.4 px a minute even though 6 × 1.25 would give 7.5.
        Assert.Equal(6.4, GanttZoom.Wheel(Origin, 6, 1440, 0, 120).Scale);
        // Zoom-out stops where 1440 px shows 44640 minutes, which is 31 days.
        Assert.Equal(1440 / 44640d, GanttZoom.Wheel(Origin, 0.04, 1440, 0, -1200).Scale);
        Assert.Equal((Origin, 1d), GanttZoom.Wheel(Origin, 1, 1440, 300, 0));
        Assert.Equal((Origin, 1d), GanttZoom.Wheel(Origin, 1, 0, 300, 120));
    }

    [Fact]
    public void P20_ProblemMarkers()
    {
        var data = Gantt();
        var rows = GanttLayout.Rows(data);
        ViolationRule[] rules =
        [
            new() { Rule = "OVERLAP", Severity = "ERROR", Enabled = true }, new() { Rule = "TURNAROUND", Severity = "WARNING", Enabled = true },
            new() { Rule = "CURFEW", Severity = "ERROR" }, new() { Rule = "NOTICE", Severity = "INFO", Enabled = true },
        ];
        // The highest severity among enabled rules wins. Unknown and disabled rules are ignored,
        // and INFO produces no marker.
        Assert.Equal("ERROR", ProblemPresentation.MarkerSeverity(["TURNAROUND", "OVERLAP"], rules));
        Assert.Equal("WARNING", ProblemPresentation.MarkerSeverity(["UNKNOWN", "TURNAROUND"], rules));
        Assert.Null(ProblemPresentation.MarkerSeverity(["CURFEW", "NOTICE"], rules));
        // Duplicate rule names are rejected.
        Assert.Throws<ArgumentException>(() => ProblemPresentation.MarkerSeverity([], [rules[0], rules[0]]));
        // The three listed severities rank 3, 2 and 1, and anything else ranks 0.
        Assert.Equal([3, 2, 1, 0], ProblemPresentation.Severities.Append("FATAL").Select(ProblemPresentation.Rank));

        Assert.Equal(new ChartRect(360, 19, 8, 8), ProblemPresentation.Marker(Flight(data, 100), Origin, 1, 0, 1440));
        // A departure left of the view pins the marker to x 0.
        Assert.Equal(new ChartRect(0, 19, 8, 8), ProblemPresentation.Marker(Flight(data, 100), Origin.AddHours(7), 1, 0, 1440));
        // The marker is kept fully inside the 300 px width: 300 − 8 = 292.
        Assert.Equal(new ChartRect(292, 19, 8, 8), ProblemPresentation.Marker(Flight(data, 100), Origin, 1, 0, 300));

        GanttMarkerTarget? Hit(double x, double y, DateTime start, params ViolationRule[] settings) =>
            ProblemPresentation.HitMarker(rows, x, y, 100, start, 1, 1440, settings);
        Assert.Equal(new GanttMarkerTarget(rows[0], Flight(data, 100), false), Hit(469, 28, Origin, rules));
        Assert.Null(Hit(469, 28, Origin, rules[1..]));
        // Once the departure scrolls out of view, the marker can no longer be hit.
        Assert.Null(Hit(469, 28, Origin.AddHours(8), rules));
        Assert.Equal(new GanttMarkerTarget(rows[0], null, false), Hit(70, 20, Origin));
        // x 70 and x 90 hit the two header markers of D-AIAA; the flag tells them apart.
        Assert.Equal(new GanttMarkerTarget(rows[0], null, true), Hit(90, 20, Origin));
        Assert.Null(Hit(70, 60, Origin));
        Assert.Null(Hit(70, 100, Origin));
    }

    [Fact]
    public void P21_ArrivalSuggestion()
    {
        RouteLeg Route(long? typeId, int duration, string status = "ACTIVE") => new()
        {
            Airline = new() { Id = 1 }, DepartureAirport = new() { Id = 10 }, ArrivalAirport = new() { Id = 20 },
            AircraftType = typeId is { } id ? new() { Id = id } : null, FlightDuration = duration, Status = status,
        };
        RouteLeg[] routes = [Route(3, 95), Route(null, 100), Route(4, 80, "INACTIVE"), Route(5, 0)];
        // A route for the exact type wins, and otherwise a typeless route is used. Inactive routes
        // and routes with zero duration are skipped.
        Assert.Same(routes[0], ScheduleArrivalSuggestion.FindDuration(routes, 1, 10, 20, 3));
        Assert.Equal([routes[1], routes[1], routes[1]], new long?[] { 4, 5, null }.Select(type => ScheduleArrivalSuggestion.FindDuration(routes, 1, 10, 20, type)));
        Assert.Null(ScheduleArrivalSuggestion.FindDuration(routes, 2, 10, 20, 3));
        Assert.Null(ScheduleArrivalSuggestion.FindDuration(routes, 1, 20, 10, 3));

        var (frankfurt, newYork, tokyo) = (new City { Id = 1, Offset = 60 }, new City { Id = 2, Offset = -300 }, new City { Id = 3, Offset = 540 });
        DstRule[] rules =
        [
            new() { City = frankfurt, Adjustment = 60, Effective = new DateTime(2026, 3, 29, 2, 0, 0), Discontinue = new DateTime(2026, 10, 25, 3, 0, 0) },
            new() { City = newYork, Adjustment = 60, Effective = new DateTime(2026, 3, 8, 2, 0, 0), Discontinue = new DateTime(2026, 11, 1, 2, 0, 0) },
            new() { City = newYork, Adjustment = 30, Effective = new DateTime(2026, 1, 1), Discontinue = new DateTime(2026, 12, 31), Status = "INACTIVE" },
        ];
        // In summer, Frankfurt is UTC+2 and New York UTC−4. 10:00 local is 08:00Z, plus 120
        // minutes is 10:00Z, which is 06:00 in New York.
        Assert.Equal((new TimeOnly(6, 0), 0), ScheduleArrivalSuggestion.CalculateLocal(new(2026, 7, 1), new(10, 0), 120, frankfurt, newYork, rules));
        // In winter, without DST and ignoring the inactive 30-minute rule, 10:00 local is 09:00Z.
        // Plus 600 minutes is 19:00Z, which is 14:00 at UTC−5.
        Assert.Equal((new TimeOnly(14, 0), 0), ScheduleArrivalSuggestion.CalculateLocal(new(2026, 12, 1), new(10, 0), 600, frankfurt, newYork, rules));
        // 23:00 at UTC+1 is 22:00Z. Two hours later it is 00:00Z, which is 09:00 the next day at
        // UTC+9.
        Assert.Equal((new TimeOnly(9, 0), 1), ScheduleArrivalSuggestion.CalculateLocal(new(2026, 12, 1), new(23, 0), 120, frankfurt, tokyo, rules));
        // 01:00 at UTC+9 is 16:00Z the previous day. Plus 60 minutes is 17:00Z, which is 12:00 at
        // UTC−5, one day back.
        Assert.Equal((new TimeOnly(12, 0), -1), ScheduleArrivalSuggestion.CalculateLocal(new(2026, 12, 1), new(1, 0), 60, tokyo, newYork, rules));

        Assert.Equal((new TimeOnly(1, 0), 1), ScheduleArrivalSuggestion.Calculate(new(23, 30), 90));
        // 2880 minutes from midnight is exactly two days later.
        Assert.Equal((new TimeOnly(0, 0), 2), ScheduleArrivalSuggestion.Calculate(new(0, 0), 2880));
    }

    [Fact]
    public void P22_ScheduleDateMessages()
    {
        Assert.True(ScheduleDatePresentation.Widened(new WeekDays { Mon = true }, new WeekDays { Mon = true, Tue = true }));
        Assert.False(ScheduleDatePresentation.Widened(new WeekDays { Mon = true, Tue = true }, new WeekDays { Mon = true }));
        Assert.True(ScheduleDatePresentation.Widened(null, new WeekDays { Sun = true }));
        // No previous days and no new days is not a widening.
        Assert.False(ScheduleDatePresentation.Widened(null, new WeekDays()));
        Assert.Equal("Dates adjusted to 25OCT26 0905 – 27MAR27 2330.", ScheduleDatePresentation.Adjusted(new DateTime(2026, 10, 25, 9, 5, 0), new DateTime(2027, 3, 27, 23, 30, 0)));
    }

    static readonly WindowScreen Screen1 = new("DISPLAY1", new WindowBounds(0, 0, 1920, 1040), 96, true);
    static readonly WindowScreen Screen2 = new("DISPLAY2", new WindowBounds(1920, 0, 2560, 1400), 144, false);
    static readonly SavedWindowPlacement Saved = new(new WindowBounds(-50, 100, 800, 600), false, "display1", 96);

    /// <summary>
    /// At least 100 px of width must stay on the 1920 px work area: left 1820 leaves exactly 100,
    /// left 1821 leaves 99. Top 991 leaves only 49 of 1040 px. A different DPI or a format version
    /// other than 1 rejects the placement.
    /// </summary>
    [Theory]
    [InlineData(-50, 100, 800, 96, 1, true)]
    [InlineData(1820, 100, 800, 96, 1, true)]
    [InlineData(1821, 100, 800, 96, 1, false)]
    [InlineData(0, 991, 800, 96, 1, false)]
    [InlineData(0, 0, 1921, 96, 1, false)]
    [InlineData(0, 0, double.NaN, 96, 1, false)]
    [InlineData(0, 0, 800, 144, 1, false)]
    [InlineData(0, 0, 800, 96, 2, false)]
    public void P23_WindowPlacement_Fits(double left, double top, double width, uint dpi, int version, bool fits) =>
        Assert.Equal(fits, WindowPlacement.Fits(new SavedWindowPlacement(new WindowBounds(left, top, width, 600), true, "display1", dpi, version), Screen1));

    [Fact]
    public void P23_WindowPlacement_ResolveAndStore()
    {
        Assert.False(WindowPlacement.Fits(null, Screen1));
        Assert.False(WindowPlacement.Fits(Saved, Screen2));
        // The saved device name matches the screen without regard to case.
        Assert.Equal(new WindowPlacementDecision(Saved.NormalBounds, false, Screen1), WindowPlacement.Resolve(Saved, [Screen2, Screen1], null));
        // The default 1200 × 800 window grows by the 144 / 96 DPI factor to 1800 × 1200. Centred
        // on the 2560 × 1400 screen it lands at 1920 + 380 and 100.
        Assert.Equal(new WindowPlacementDecision(new WindowBounds(2300, 100, 1800, 1200), true, Screen2), WindowPlacement.Resolve(null, [Screen1, Screen2], "DISPLAY2"));
        // The preferred name must match exactly. The lowercase name falls back to the primary
        // screen: (1920 − 1200) / 2 = 360 and (1040 − 800) / 2 = 120.
        Assert.Equal(new WindowPlacementDecision(new WindowBounds(360, 120, 1200, 800), true, Screen1), WindowPlacement.Resolve(null, [Screen2, Screen1], "display2"));
        // A placement that fits no screen gets default bounds on the first screen available.
        Assert.Equal(Screen2, WindowPlacement.Resolve(Saved, [Screen2], null).Screen);
        Assert.Throws<InvalidOperationException>(() => WindowPlacement.Resolve(null, [], null));

        var directory = Path.Combine(Path.GetTempPath(), "jalnetix-" + Guid.NewGuid().ToString("N"));
        try
        {
            var store = new WindowPlacementStore(Path.Combine(directory, "window.json"));
            Assert.Null(store.Load());
            Assert.True(store.Save(Saved));
            Assert.Equal(Saved, store.Load());
            // Saving leaves only the target file in the directory.
            Assert.Single(Directory.GetFiles(directory));
            // A placement saved with DPI 0 is written but not accepted back on load.
            Assert.True(store.Save(Saved with { Dpi = 0 }));
            Assert.Null(store.Load());
            File.WriteAllText(store.Path, "{");
            Assert.Null(store.Load());
            Assert.True(store.Clear());
            Assert.False(File.Exists(store.Path));
            // Clearing an absent file still reports success.
            Assert.True(store.Clear());
        }
        finally { Directory.Delete(directory, true); }
    }

    [Fact]
    public void P24_WorkingRange()
    {
        var range = new WorkingRange(new(2026, 11, 1), new(2026, 11, 30), [new(3, "A320"), new(4, "B737")]);
        // EndUtc is exclusive, the midnight after the inclusive To day.
        Assert.Equal((30, new DateTime(2026, 11, 1), new DateTime(2026, 12, 1)), (range.Days, range.FromUtc, range.EndUtc));
        Assert.Equal([true, false, false], new[] { new DateTime(2026, 11, 30, 23, 59, 0), new DateTime(2026, 12, 1), new DateTime(2026, 10, 31, 23, 59, 0) }.Select(range.Contains));
        Assert.Equal([true, false, false], new long?[] { 3, 5, null }.Select(range.AllowsType));
        // With no type list every type is allowed, even a missing one. With a list, a null type is
        // refused.
        Assert.True((range with { AircraftTypes = [] }).AllowsType(null));
        Assert.Equal("Range 01NOV26 - 30NOV26 · A320, B737", range.Label);

        var period = new Period { Id = 8, Name = "Winter", Effective = new DateTime(2026, 11, 1), Discontinue = new DateTime(2026, 11, 30) };
        var fromPeriod = WorkingRange.FromPeriod(period, []);
        Assert.Equal(("Winter (01NOV26–30NOV26) · All types", 8L), (fromPeriod.Label, fromPeriod.PeriodId!.Value));
        Assert.Equal("Range 01NOV26 - 29NOV26 · All types", (fromPeriod with { To = new(2026, 11, 29) }).Label);
        // A period without an effective date cannot become a range.
        Assert.Throws<ArgumentException>(() => WorkingRange.FromPeriod(new Period { Discontinue = period.Discontinue }, []));
        // The end day is inclusive: day 1 plus 30 days ends on day 30.
        Assert.Equal(new DateOnly(2026, 11, 30), WorkingRange.ToFromDays(new(2026, 11, 1), 30));

        // A start before the range snaps to its first day.
        Assert.Equal(range.FromUtc, range.ClampStart(new DateTime(2026, 10, 30), 1440));
        // A window that would run past the exclusive end is pulled back to end there: end minus
        // 1440 minutes.
        Assert.Equal(new DateTime(2026, 11, 30), range.ClampStart(new DateTime(2026, 11, 30, 12, 0, 0), 1440));
        Assert.Equal(new DateTime(2026, 11, 10), range.ClampStart(new DateTime(2026, 11, 10), 1440));
        // A window wider than the whole range starts at the range start.
        Assert.Equal(range.FromUtc, range.ClampStart(new DateTime(2026, 11, 10), 100_000));
        Assert.Equal((new DateTime(2026, 11, 1), new DateTime(2026, 11, 2)), range.Clamp(new DateTime(2026, 10, 30), new DateTime(2026, 11, 2)));
        Assert.Equal((new DateTime(2026, 11, 5), new DateTime(2026, 12, 1)), range.Clamp(new DateTime(2026, 11, 5), new DateTime(2026, 12, 5)));
        Assert.Null(range.Clamp(new DateTime(2026, 10, 1), new DateTime(2026, 10, 5)));
    }
}
