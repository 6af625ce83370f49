/*
 * Checks display and conversion logic that lives on the client's model types. The areas covered
 * are flight-browser route text, audit history diffs and search JSON, basic-data bulk editing and
 * CSV helpers, plan comparison summaries, privilege administration helpers and their per-user
 * store, binding of server JSON, and assorted labels. Most tests build a model directly, or read a
 * server-shaped JSON literal with web defaults, and then compare computed properties against
 * expected text. InCulture swaps the current culture for one call, so a test can show that an
 * output does not depend on it.
 */
using System.Globalization;
using System.Text;
using System.Text.Json;
using JalneTix.Wpf.Core.Api;
using JalneTix.Wpf.Core.Models;

namespace JalneTix.Wpf.Core.Tests;

public class ModelsTests
{
    [Fact]
    public void M6_FlightBrowserRow_RouteDayOffsetsAndParts()
    {
        // The first leg departs the day before (-1) and the second arrives the next day (+1). The
        // two schedule parts cover consecutive periods.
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

        // Legs are joined with a middle dot. Each leg reads leg number, station, time and day
        // offset, then an en dash and the arrival side, then the service type code. A day offset
        // appears only when it is non-zero.
        Assert.Equal("1 NRT 16:00 -1–FRA 04:30 J · 2 FRA 23:30–JFK 01:10 +1 J", row.Route);
        // The same text under an Arabic culture shows that the numbers and times are formatted
        // independently of the current culture.
        Assert.Equal(row.Route, InCulture("ar-SA", () => row.Route));
        Assert.Equal("DST", row.DstMarker);
        // DstMarker appears only for a non-blank note. SchedulesText is the number of parts, and
        // the tooltip puts one line per part with its aviation-date period.
        Assert.Equal("2", row.SchedulesText);
        Assert.Equal("Schedule #11: 25OCT26 – 30NOV26\nSchedule #12: 01DEC26 – 27MAR27", row.PartsTooltip);

        var single = new FlightBrowserRegular { DstNote = " ", Parts = [row.Parts[0]] };
        // With one part and a blank note, the marker and count are both empty, and a row with no
        // legs has an empty route.
        Assert.Equal(("", "", ""), (single.DstMarker, single.SchedulesText, single.Route));
    }

    static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);

    static T InCulture<T>(string name, Func<T> run)
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(name);
        // The previous culture is restored in finally, so an assertion that throws inside run
        // cannot leak the changed culture into other tests.
        try { return run(); }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void M1_AuditHistory_ValuesSummariesTargetsAndSearch()
    {
        using var details = JsonDocument.Parse("""
            {"before":{"name":"A","city":{"key":{"key":"FRA"}},"note":null,"seats":180},
             "after":{"name":"B","city":{"key":"FRA"},"note":"","gone":null},
             "records":[{"entity":"Airport 5","change":"UPDATE","action":"EDIT","changes":[{"field":"name"},{"field":"iataCode"}]},{"entity":"City 2"}]}
            """);
        // Values takes the keys from both before and after, sorted by name. Nested objects reduce
        // to their innermost value, so city shows the same code on both sides and counts as
        // unchanged even though the nesting depth differs. Null and empty string both show as
        // empty and count as equal. A key that is present on only one side counts as changed only
        // when that side has a value: seats is changed, gone is not.
        Assert.Equal(
            [new AuditValueRow("city", "FRA", "FRA", false), new AuditValueRow("gone", "", "", false), new AuditValueRow("name", "A", "B", true),
             new AuditValueRow("note", "", "", false), new AuditValueRow("seats", "180", "", true)],
            AuditPresentation.Values(details.RootElement));
        var rows = AuditPresentation.SummaryRows(details.RootElement);
        // SummaryRows reads the records array and joins the changed field names with commas. A
        // record without changes gets empty text.
        Assert.Equal(("Airport 5", "UPDATE", "EDIT", "name, iataCode"), (rows[0].Entity, rows[0].Change, rows[0].Action, rows[0].ChangedFields));
        Assert.Equal(("City 2", ""), (rows[1].Entity, rows[1].ChangedFields));
        // An element with no records array gives no summary rows, and a default JsonElement gives
        // no value rows.
        Assert.Empty(AuditPresentation.SummaryRows(details.RootElement.GetProperty("before")));
        Assert.Empty(AuditPresentation.Values(default));

        // An airport with an Id becomes an AIRPORT target with that Id and its name.
        Assert.Equal(new AuditEntity("AIRPORT", 5, "Frankfurt", "SUBJECT"), AuditTargets.For(new Airport { Id = 5, Name = "Frankfurt" }));
        var rule = AuditTargets.For(new ViolationRule { Rule = "TURNAROUND" })!;
        // A rule has no numeric id, so its rule name becomes the HistoryId.
        Assert.Equal(("RULE", null, "TURNAROUND"), (rule.EntityType, rule.EntityId, rule.HistoryId));
        Assert.Equal("FLIGHT", AuditTargets.For(new FlightBrowserAdhoc { FlightId = 9 })!.EntityType);
        // An airport without an Id, a plan reference and null all give no target.
        Assert.Null(AuditTargets.For(new Airport()));
        Assert.Null(AuditTargets.For(new PlanRef { Id = 3 }));
        Assert.Null(AuditTargets.For(null));
        Assert.Equal("42", new AuditEntity("PLAN", 42, "Winter", "CHANGED").HistoryId);
        // HistoryId is the numeric id as text when there is one, and otherwise the third
        // constructor value.
        Assert.Equal("layer", new AuditEntity("LAYER", null, "layer", "CHANGED").HistoryId);

        // TimeLabel converts to UTC before formatting, so 14:30 at +2 hours prints as 1230Z.
        Assert.Equal("25OCT26 1230Z", new AuditEntry { When = new DateTimeOffset(2026, 10, 25, 14, 30, 0, TimeSpan.FromHours(2)) }.TimeLabel);
        var search = JsonSerializer.Deserialize<AuditSearch>("""
            {"query":{"op":"OR","children":[{"field":"user","operator":"EQ","value":"anna"},{"op":"AND","children":[]}]},"page":1}
            """, Web)!;
        Assert.Equal(("OR", "user", "EQ", "anna", "AND"), (search.Query.Op, search.Query.Children![0].Field, search.Query.Children[0].Operator, search.Query.Children[0].Value, search.Query.Children[1].Op));
        // Omitted paging and sort values default to page size 100, sorted by when, descending.
        Assert.Equal((1, 100, "when", "DESC"), (search.Page, search.Size, search.Sort, search.Direction));
        // Leaf nodes are written with op and children as explicit nulls rather than leaving them
        // out.
        Assert.Contains("\"query\":{\"op\":\"OR\",\"children\":[{\"op\":null,\"children\":null,\"field\":\"user\"", JsonSerializer.Serialize(search, Web));
        var saved = new AuditSaved(1, "Logins", "", "anna", true, true, search);
        // The label is name and owner joined by an em dash, with (shared) added only while Shared
        // is true.
        Assert.Equal("Logins — anna (shared)", saved.Label);
        Assert.Equal("Logins — anna", (saved with { Shared = false }).Label);
    }

    [Fact]
    public async Task M2_BasicDataBulkAndCsv()
    {
        var duration = new BasicDataBulkField("flightDuration", "INTEGER", "", false);
        // Integer fields that hold durations take H:MM and store minutes: 1:30 gives 90 and 2:30
        // gives 150.
        Assert.Equal(90, BasicDataBulk.Value("routeLegs", duration, "1:30", null, false));
        // Offset fields take a signed h:mm (+5:30 gives 330). The DST adjustment reads -1 as
        // hours, giving -60 minutes.
        Assert.Equal(330, BasicDataBulk.Value("cities", new("offset", "INTEGER", "", true), "+5:30", null, false));
        Assert.Equal(-60, BasicDataBulk.Value("dst", new("adjustment", "INTEGER", "", false), "-1", null, false));
        Assert.Equal(150, BasicDataBulk.Value("aircraftTypes", new("groundD2I", "INTEGER", "", true), "2:30", null, false));
        // A plain integer field such as mileage stays a plain number.
        Assert.Equal(12, BasicDataBulk.Value("airports", new("mileage", "INTEGER", "", true), "12", null, false));
        Assert.Equal("2026-10-25", BasicDataBulk.Value("periods", new("effective", "DATE", "", false), "2026-10-25", null, false));
        // Dates stay ISO text even under a Thai culture, whose calendar differs from the Gregorian
        // one.
        Assert.Equal("2026-10-25", InCulture("th-TH", () => BasicDataBulk.Value("periods", new("effective", "DATE", "", false), "2026-10-25", null, false)));
        Assert.Equal("Frankfurt", BasicDataBulk.Value("airports", new("name", "TEXT", "", false), "Frankfurt", null, false));
        var type = new BasicDataBulkField("aircraftTypeId", "REFERENCE", "aircraftTypes", true);
        // A reference field returns the picked id as a long and ignores the typed text.
        Assert.Equal(7L, BasicDataBulk.Value("routeLegs", type, "", 7, false));
        // With nothing picked, the routeLegs reference clears to null, but the same field on the
        // aircraft list demands a choice and throws.
        Assert.Null(BasicDataBulk.Value("routeLegs", type, "", null, true));
        Assert.Equal("Choose aircraftTypeId.", Assert.Throws<FormatException>(() => BasicDataBulk.Value("aircraft", type, "", null, true)).Message);
        // Each FormatException names the field and the expected shape. An aviation-form date is
        // rejected here because only ISO dates are accepted.
        Assert.Equal("Enter a valid flightDuration (H:MM).", Assert.Throws<FormatException>(() => BasicDataBulk.Value("routeLegs", duration, "1:75", null, false)).Message);
        Assert.Equal("Enter a valid offset (+h:mm).", Assert.Throws<FormatException>(() => BasicDataBulk.Value("cities", new("offset", "INTEGER", "", true), "east", null, false)).Message);
        Assert.Equal("Enter a valid mileage number.", Assert.Throws<FormatException>(() => BasicDataBulk.Value("airports", new("mileage", "INTEGER", "", true), "1:30", null, false)).Message);
        Assert.Throws<FormatException>(() => BasicDataBulk.Value("periods", new("effective", "DATE", "", false), "25OCT26", null, false));
        // PreviewValue shows tolerance minutes as H:MM (90 gives 1:30). Negative or non-numeric
        // duration text, and fields it does not convert, are shown exactly as typed.
        Assert.Equal(["1:30", "-5", "abc", "90"], new[] { ("tolerance", "90"), ("flightDuration", "-5"), ("flightDuration", "abc"), ("mileage", "90") }.Select(p => BasicDataBulk.PreviewValue(p.Item1, p.Item2)));

        var query = new BasicDataQuery("airports", 2, 50, "fra", "name", Filters: [new("status", "ACTIVE")]);
        // Filter keeps the search text and filters but drops paging and sort.
        Assert.Equal("q=fra&status=ACTIVE", BasicDataBulk.Filter(query));
        // The export query adds the sort field with ASC as the default direction, still without
        // paging.
        Assert.Equal("q=fra&sortField=name&direction=ASC&status=ACTIVE", BasicDataCsv.ExportQuery(query));
        // When ids are given they replace the filter text, each id becomes its own parameter, and
        // all four statuses are added.
        Assert.Equal("id=1&id=2&status=ACTIVE&status=INACTIVE&status=PENDING&status=DELETED",
            BasicDataCsv.BulkQuery(new BasicDataBulkRequest("q=x", [1, 2], [])));
        // With an empty id list the filter text is used, and nulls give an empty query.
        Assert.Equal("q=x", BasicDataCsv.BulkQuery(new BasicDataBulkRequest("q=x", [], [])));
        Assert.Equal("", BasicDataCsv.BulkQuery(new BasicDataBulkRequest(null, null, [])));

        // CountRows skips the BOM and the header. A quoted field containing a doubled quote and a
        // line break counts as part of one record, and blank lines are ignored, giving 2.
        Assert.Equal(2, BasicDataCsv.CountRows(Encoding.UTF8.GetBytes("\uFEFFname,code\r\n\"Frank\"\"furt\r\nMain\",FRA\r\n\r\nHeathrow,LHR")));
        // A header alone or no bytes at all gives 0.
        Assert.Equal(0, BasicDataCsv.CountRows(Encoding.UTF8.GetBytes("\uFEFFname,code\n")));
        Assert.Equal(0, BasicDataCsv.CountRows([]));

        var path = Path.Combine(Path.GetTempPath(), "jalnetix-" + Guid.NewGuid().ToString("N") + ".csv");
        try
        {
            await BasicDataCsv.SaveAsync(path, [65, 66, 67]);
            Assert.Equal("ABC", File.ReadAllText(path));
            // The stamp records the file's byte length and last UTC write time, so it can tell
            // whether the file on disk has changed.
            Assert.Equal(new CsvFileStamp(3, File.GetLastWriteTimeUtc(path)), CsvFileStamp.Read(path));
        }
        finally { File.Delete(path); }
        // Once the file is deleted, reading the stamp throws instead of returning an empty stamp.
        Assert.Throws<FileNotFoundException>(() => CsvFileStamp.Read(path));

        // ChangeText joins field: old → new entries with semicolons. An empty old value leaves
        // nothing before the arrow, and a null change list gives empty text.
        Assert.Equal("name: A → B; code:  → FRA", new CsvImportRow(2, "FRA", "UPDATE", "", [new("name", "A", "B"), new("code", "", "FRA")]).ChangeText);
        Assert.Equal("", new CsvImportRow(3, "LHR", "CREATE", "", null!).ChangeText);
    }

    [Fact]
    public void M3_PlanComparison_PromotionAndDifferences()
    {
        var comparison = JsonSerializer.Deserialize<PlanComparison>("""
            {"plan":{"id":2,"name":"Try","type":"SIMULATION"},"basePlan":{"id":1,"name":"MainPlan","type":"MAIN"},
             "summary":{"promotable":false,"newInBase":1,"baseChangedSinceCopy":2,"events":{"newInBase":1},"adhocFlights":{},
                        "baseFlights":{"blockMinutes":125}},
             "violations":{"base":{"total":3,"byRule":{"OVERLAP":2,"TURNAROUND":1},"bySeverity":{"ERROR":3}},
                           "plan":{"total":5,"byRule":{"TURNAROUND":3,"CURFEW":2},"bySeverity":{"ERROR":3,"WARNING":2}},
                           "introduced":[{"planKey":"Flight:7"}]}}
            """, Web)!;
        Assert.True(comparison.HasBaseChanges);
        // The schedule count is newInBase plus baseChangedSinceCopy, 1 + 2 = 3. The event count
        // comes from events.newInBase.
        Assert.Equal("MainPlan changed after the copy: 3 schedules, 1 aircraft event. Highlighted base changes block promotion.", comparison.PromotionUnavailableReason);
        comparison.Summary.Promotable = true;
        // Setting Promotable clears the reason, whatever base changes exist.
        Assert.Equal("", comparison.PromotionUnavailableReason);
        comparison.Summary.Promotable = false;
        comparison.BasePlan.Type = "SIMULATION";
        // Once the base plan is no longer of type MAIN, the other reason is shown instead.
        Assert.Equal("Only an active simulation copied from MainPlan can be promoted", comparison.PromotionUnavailableReason);
        Assert.False(new PlanComparison().HasBaseChanges);
        // blockMinutes of 125 is shown as 2:05.
        Assert.Equal("2:05", comparison.Summary.BaseFlights.BlockHours);

        var violations = comparison.Violations;
        Assert.Equal("Flight:7", violations.Introduced[0].PlanKey);
        // Rule names from base and plan are merged and sorted. A side that lacks a rule counts it
        // as 0.
        Assert.Equal([new ComparisonCountRow("CURFEW", 0, 2), new ComparisonCountRow("OVERLAP", 2, 0), new ComparisonCountRow("TURNAROUND", 1, 3)], violations.Rules);
        Assert.Equal([new ComparisonCountRow("ERROR", 3, 3), new ComparisonCountRow("WARNING", 0, 2)], violations.Severities);
        // A zero difference shows as plain 0 and a positive one with +. The total difference is 5
        // - 3, shown as +2.
        Assert.Equal(["0", "+2"], violations.Severities.Select(row => row.DifferenceDisplay));
        Assert.Equal("+2", violations.TotalDifference);

        FieldDifference Field(string name, string? value) => new() { Field = name, Base = value, Plan = value };
        // Date-time fields print as aviation date plus HHmmZ, whether or not the source has
        // seconds.
        Assert.Equal("25OCT26 0805Z", Field("departureUtc", "2026-10-25T08:05:00").BaseDisplay);
        Assert.Equal("25OCT26 0805Z", Field("startUtc", "2026-10-25T08:05").PlanDisplay);
        // Date fields show only the date, even when the source carries a midnight time.
        Assert.Equal("25OCT26", Field("effective", "2026-10-25").BaseDisplay);
        Assert.Equal("26OCT26", Field("discontinue", "2026-10-26T00:00:00").PlanDisplay);
        // A value that does not parse is kept as written, and so is a date-looking value in a
        // field not known to hold dates.
        Assert.Equal("soon", Field("effective", "soon").BaseDisplay);
        Assert.Equal("2026-10-25", Field("remarks", "2026-10-25").BaseDisplay);
        Assert.Null(Field("endUtc", null).BaseDisplay);
    }

    [Fact]
    public void M4_PrivilegeAdministration()
    {
        var result = new UsersBulkResult
        {
            Users = [new() { Username = "anna", TemporaryPassword = "pw1" }, new() { Username = "bert" }, new() { Username = "carl", TemporaryPassword = "pw2" }],
        };
        // Only users with a temporary password are listed, one username and password per line
        // separated by a tab, with lines joined by Environment.NewLine.
        Assert.Equal("anna\tpw1" + Environment.NewLine + "carl\tpw2", result.TakePasswordsOnce());
        // A second call returns empty, so the passwords can be taken only once.
        Assert.Equal("", result.TakePasswordsOnce());

        var request = new UsersBulkRequest { UserIds = [1, 2], AssignRoleIds = [5] };
        var preview = new BulkPreview<UsersBulkRequest, UsersBulkResult>(request, result);
        request.UserIds.Add(3);
        // The preview keeps its own copy of the request, so an id added to the original afterwards
        // makes them differ.
        Assert.False(preview.Matches(request));
        var taken = preview.TakeRequest();
        Assert.True(preview.Matches(taken));
        Assert.Equal([1L, 2L], taken.UserIds);
        taken.DryRun = false;
        // TakeRequest hands out a copy with DryRun set. Turning DryRun off on one copy does not
        // change the next copy.
        Assert.True(preview.TakeRequest().DryRun);

        var report = new PrivilegeUsageReport { TrackingSince = new DateOnly(2026, 10, 1), From = new DateOnly(2026, 9, 1) };
        // The no-data sentence is added only while From is earlier than TrackingSince.
        Assert.Equal("Usage recorded since 01OCT26. Earlier days have no data.", report.TrackingNote);
        report.From = report.TrackingSince.Value;
        Assert.Equal("Usage recorded since 01OCT26.", report.TrackingNote);
        // Without a tracking date, a separate message is shown.
        Assert.Equal("No usage has been recorded yet.", new PrivilegeUsageReport().TrackingNote);

        var bytes = PrivilegeCsv.Encode(["user", "uses"], [["an\"na", 3], ["b,ö", null]]);
        Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, bytes[..3]);
        // Encode writes a UTF-8 BOM, quotes every field and doubles inner quotes. Null becomes an
        // empty quoted field, rows are separated by CRLF, and there is no trailing line break.
        Assert.Equal("\"user\",\"uses\"\r\n\"an\"\"na\",\"3\"\r\n\"b,ö\",\"\"", Encoding.UTF8.GetString(bytes[3..]));
    }

    [Fact]
    public void M5_PrivilegeSearchStore_SavesPerUserAndSurvivesBadFiles()
    {
        var directory = Path.Combine(Path.GetTempPath(), "jalnetix-" + Guid.NewGuid().ToString("N"));
        try
        {
            Assert.Empty(new PrivilegeSearchStore("anna", directory).Load());
            new PrivilegeSearchStore("anna", directory).Save([new() { Name = "Gantt", Query = "GANTT_*" }, new() { Name = "Admin", Query = "ADMIN" }]);

            // The username is matched without regard to case, so the upper-case name loads the
            // searches saved under lower case.
            var loaded = new PrivilegeSearchStore("ANNA", directory).Load();
            Assert.Equal([("Gantt", "GANTT_*"), ("Admin", "ADMIN")], loaded.Select(search => (search.Name, search.Query)));
            Assert.Empty(new PrivilegeSearchStore("bert", directory).Load());
            // Another user sees nothing, and only one file exists after saving.
            Assert.Single(Directory.GetFiles(directory));

            File.WriteAllText(Directory.GetFiles(directory)[0], "{not json");
            // A corrupt file and a file holding the literal null both load as an empty list
            // instead of throwing.
            Assert.Empty(new PrivilegeSearchStore("anna", directory).Load());
            File.WriteAllText(Directory.GetFiles(directory)[0], "null");
            Assert.Empty(new PrivilegeSearchStore("anna", directory).Load());
        }
        finally { Directory.Delete(directory, true); }
    }

    [Fact]
    public void M7_ServerJson_ReadIntoModels()
    {
        var gantt = JsonSerializer.Deserialize<GanttData>("""
            {"fromUtc":"2026-10-25T00:00:00","toUtc":"2026-10-26T00:00:00","plan":{"id":1,"name":"MainPlan","type":"MAIN"},
             "groups":[{"aircraftTypeId":3,"aircraftTypeName":"A320","iataCode":"320","rows":[
               {"aircraftId":10,"seq":1,"tail":"D-AIAB","airlineCode":"LH","flights":[
                 {"id":100,"flightDesignator":"LH400","departureUtc":"2026-10-25T08:00:00","arrivalUtc":"2026-10-25T09:30:00.5",
                  "operatingDate":"2026-10-25","cancelled":true,"groundMinutesBefore":-5,"violations":["OVERLAP"]}],
               "events":[{"id":5,"type":"OFF","category":"AOG","startUtc":"2026-10-25T10:00:00","endUtc":"2026-10-25T12:00:00","colour":"#112233"}]}]}],
             "unassigned":[{"id":101,"departureUtc":"2026-10-25T11:00:00","arrivalUtc":"2026-10-25T12:00:00"}]}
            """, Web)!;
        var flight = gantt.Groups[0].Rows[0].Flights[0];
        // The arrival's .5 seconds become 500 milliseconds, the operating date binds as a
        // DateOnly, and a negative ground time is kept as it is.
        Assert.Equal((new DateTime(2026, 10, 25, 9, 30, 0, 500), new DateOnly(2026, 10, 25), true, -5, "OVERLAP"),
            (flight.ArrivalUtc, flight.OperatingDate!.Value, flight.Cancelled, flight.GroundMinutesBefore!.Value, flight.Violations[0]));
        var aircraftEvent = gantt.Groups[0].Rows[0].Events[0];
        // An event of type OFF reports Blocking as true.
        Assert.Equal((true, "#112233", new DateTime(2026, 10, 25, 12, 0, 0)), (aircraftEvent.Blocking, aircraftEvent.Colour, aircraftEvent.EndUtc));
        // An unassigned flight has no aircraft id.
        Assert.Equal((101L, (long?)null), (gantt.Unassigned[0].Id, gantt.Unassigned[0].AircraftId));

        var schedule = JsonSerializer.Deserialize<FlightSchedule>("""
            {"id":7,"plan":{"id":2,"type":"SIMULATION"},"effective":"2026-10-25T00:00:00","discontinue":"2027-03-27T00:00:00",
             "airline":{"id":1,"iataCode":"LH"},"flightDesignator":"400","weekDays":{"mon":true,"sun":true},
             "aircraftTypeVersion":{"id":4,"aircraftType":{"id":3,"iataCode":"320"},"typeVersion":2},
             "flightScheduleLegs":[{"legNo":1,"departureAirport":{"id":1,"iataCode":"FRA","city":{"id":9,"offset":60,"country":{"id":49}}},
                                   "departureTime":"23:30","arrivalTime":"01:10:00","plusDay":1}]}
            """, Web)!;
        var leg = schedule.FlightScheduleLegs[0];
        // PlanId comes from the nested plan, and FlightCode is the airline IATA code, a space and
        // the designator. Weekdays missing from the JSON read as false.
        Assert.Equal((2L, "LH 400", true, false, true, "320V2"), (schedule.PlanId, schedule.FlightCode, schedule.WeekDays.Mon, schedule.WeekDays.Tue, schedule.WeekDays.Sun, schedule.AircraftTypeVersion!.VersionLabel));
        // Leg times accept both HH:mm and HH:mm:ss. The airport's city offset and country id bind
        // through the nested objects.
        Assert.Equal((new TimeOnly(23, 30), new TimeOnly(1, 10), 1, 60, 49L), (leg.DepartureTime, leg.ArrivalTime, leg.PlusDay, leg.DepartureAirport!.City!.Offset!.Value, leg.DepartureAirport.City.Country!.Id));
        Assert.Equal(new DateTime(2027, 3, 27), schedule.Discontinue);

        var login = JsonSerializer.Deserialize<LoginResponse>("""
            {"token":"t","expiresAt":"2026-10-25T09:00:00Z","expiresInSeconds":3600,"username":"anna","roles":["PLANNER","ADMIN"],"privileges":["GANTT_VIEW"]}
            """, Web)!;
        // TokenType defaults to Bearer when the JSON omits it, and a missing refresh token reads
        // as null.
        Assert.Equal(("t", "Bearer", 3600L, null, "ADMIN", "GANTT_VIEW"), (login.Token, login.TokenType, login.ExpiresInSeconds, login.RefreshToken, login.Roles[1], login.Privileges[0]));

        var applied = JsonSerializer.Deserialize<FlightApplyResult>("""
            {"scheduleId":7,"changeSetId":12,"rebuildGenerated":true,"flightsRemoved":2,"planUpdates":[{"planName":"MainPlan","success":true}],
             "flight":{"id":100},"warnings":[{"type":"TURNAROUND","groundMinutes":35,"minimumGroundMinutes":45}],
             "flights":[{"id":200,"flightDesignator":"400","departureDateTime":"2026-10-25T23:30:00","arrivalDateTime":"2026-10-26T01:10:00","legNo":1}]}
            """, Web)!;
        // The warning's groundMinutes of 35 is shown as GroundTime 0:35.
        Assert.Equal((7L, 12L, true, 2, "MainPlan", 100L, "0:35"), (applied.ScheduleId!.Value, applied.ChangeSetId, applied.RebuildGenerated, applied.FlightsRemoved, applied.PlanUpdates[0].PlanName, applied.Flight!.Id, applied.Warnings[0].GroundTime));
        Assert.Equal((200L, new DateTime(2026, 10, 26, 1, 10, 0)), (applied.Flights![0].Id, applied.Flights[0].ArrivalDateTime));

        var ping = JsonSerializer.Deserialize<SystemPing>("""
            {"serverEpochMs":1000,"status":"UP","database":{"status":"UP","latencyMs":3},"application":{"version":"1.2"},"session":{"valid":true,"expiresInSeconds":1200}}
            """, Web)!;
        Assert.Equal(("UP", 3L, "1.2", true, 1200L), (ping.Status, ping.Database!.LatencyMs!.Value, ping.Application!.Version, ping.Session!.Valid, ping.Session.ExpiresInSeconds!.Value));
    }

    [Fact]
    public void M8_ModelDisplayLabels()
    {
        // Simulation plans append the creator, or unknown owner when there is none. A plan without
        // the simulation type shows only its name.
        Assert.Equal("Try — anna", new Plan { Name = "Try", Type = "SIMULATION", CreatedBy = "anna" }.PickerLabel);
        Assert.Equal("Try — unknown owner", new Plan { Name = "Try", Type = "SIMULATION" }.PickerLabel);
        Assert.Equal("MainPlan", new Plan { Name = "MainPlan", CreatedBy = "anna" }.PickerLabel);
        Assert.Equal("OPS - Operations", new OperationType { Name = "OPS", Description = "Operations" }.DisplayLabel);
        // With no description the separator stays; with no name only the description is shown.
        Assert.Equal("OPS - ", new OperationType { Name = "OPS" }.DisplayLabel);
        Assert.Equal("Charter", new OperationType { Description = "Charter" }.DisplayLabel);
        // A known operation code maps to readable text, and an unknown code is shown unchanged.
        Assert.Equal("Reinstate and move", new FlightChangeSet { Operation = "REINSTATE_MOVE" }.OperationLabel);
        Assert.Equal("MOVE", new FlightChangeSet { Operation = "MOVE" }.OperationLabel);
        // Ground times are formatted as H:MM only for TURNAROUND warnings, so an OVERLAP warning
        // gives empty text.
        Assert.Equal(("1:05", "0:45"), (new FlightEditWarning { Type = "TURNAROUND", GroundMinutes = 65, MinimumGroundMinutes = 45 }.GroundTime, new FlightEditWarning { Type = "TURNAROUND", MinimumGroundMinutes = 45 }.MinimumGroundTime));
        Assert.Equal("", new FlightEditWarning { Type = "OVERLAP", GroundMinutes = 65 }.GroundTime);
        Assert.True(new Violation { Acknowledgement = new() }.IsAcknowledged);
        Assert.False(new Violation().IsAcknowledged);
        // The acknowledgement time is converted to UTC before printing (08:05 at +2 gives 0605Z),
        // and a missing time gives empty text.
        Assert.Equal("25OCT26 0605Z", new ViolationAcknowledgement { AcknowledgedAt = new DateTimeOffset(2026, 10, 25, 8, 5, 0, TimeSpan.FromHours(2)) }.DisplayTime);
        Assert.Equal("", new ViolationAcknowledgement().DisplayTime);
        Assert.Equal("LH 400", new FlightSchedule { Airline = new() { IataCode = "LH" }, FlightDesignator = "400" }.FlightCode);
        Assert.Equal("400", new FlightSchedule { FlightDesignator = "400" }.FlightCode);
        // OFF is shown as is, and both ON and a missing type show ON.
        Assert.Equal(("OFF", "ON", "ON"), (new AircraftEvent { Type = "OFF" }.DisplayType, new AircraftEvent { Type = "ON" }.DisplayType, new AircraftEvent().DisplayType));
    }
}
