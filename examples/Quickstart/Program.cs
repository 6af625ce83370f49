/*
 * Shows a caller's path through the library from server JSON to a printed Gantt. Two JSON literals
 * are read with web defaults (camelCase names) into a login response and a Gantt payload. The
 * login signs a new session in, and two screen names are checked against that session. The Gantt
 * is laid out into rows whose flights are printed with their status text. The sign-in has to come
 * before the access checks, because the checks read the privileges and roles the session received
 * from the login.
 */
using System.Text.Json;
using JalneTix.Wpf.Core.Formatting;
using JalneTix.Wpf.Core.Models;
using JalneTix.Wpf.Core.Presentation;
using JalneTix.Wpf.Core.Session;

// What a caller of the library does: read the server's JSON, sign in, check access, lay out the Gantt.
var web = new JsonSerializerOptions(JsonSerializerDefaults.Web);

// The login grants one role and one privilege, GANTT_VIEW; these are all the access checks below
// have to decide on.
var login = JsonSerializer.Deserialize<LoginResponse>("""
    {"token":"t1","refreshToken":"r1","expiresInSeconds":3600,"username":"anna","roles":["PLANNER"],"privileges":["GANTT_VIEW"]}
    """, web)!;

// The payload holds one aircraft-type group with two tails, a flight marked cancelled on the first
// tail, and one unassigned flight that carries no tail or aircraft type.
var data = JsonSerializer.Deserialize<GanttData>("""
    {"fromUtc":"2026-10-25T00:00:00","toUtc":"2026-10-26T00:00:00","plan":{"id":1,"name":"MainPlan","type":"MAIN"},
     "groups":[{"aircraftTypeId":3,"aircraftTypeName":"A320","iataCode":"320","rows":[
       {"aircraftId":10,"seq":1,"tail":"D-AIAA","airlineId":1,"airlineCode":"LH","flights":[
         {"id":100,"airlineCode":"LH","flightDesignator":"LH400","stc":"J","version":"320V2","departureStation":"FRA","arrivalStation":"LHR",
          "aircraftTypeId":3,"tail":"D-AIAA","departureUtc":"2026-10-25T06:00:00","arrivalUtc":"2026-10-25T07:30:00","blockMinutes":90},
         {"id":101,"airlineCode":"LH","flightDesignator":"LH402","stc":"J","version":"320V2","departureStation":"FRA","arrivalStation":"MUC",
          "aircraftTypeId":3,"tail":"D-AIAA","departureUtc":"2026-10-25T09:00:00","arrivalUtc":"2026-10-25T10:00:00","blockMinutes":60,"cancelled":true}]},
       {"aircraftId":11,"seq":2,"tail":"D-AIAB","airlineId":1,"airlineCode":"LH","flights":[
         {"id":102,"airlineCode":"LH","flightDesignator":"LH410","stc":"J","version":"320V2","departureStation":"FRA","arrivalStation":"CDG",
          "aircraftTypeId":3,"tail":"D-AIAB","departureUtc":"2026-10-25T07:00:00","arrivalUtc":"2026-10-25T08:30:00","blockMinutes":90}]}]}],
     "unassigned":[{"id":103,"airlineCode":"LH","flightDesignator":"LH500","stc":"J","departureStation":"FRA","arrivalStation":"VIE",
                    "departureUtc":"2026-10-25T12:00:00","arrivalUtc":"2026-10-25T13:30:00","blockMinutes":90}]}
    """, web)!;

var session = new SessionContext();
session.SignIn(login);
// The code treats a null from Denial as access granted and prints the returned text otherwise.
foreach (var screen in new[] { "Gantt", "FlightSchedules" })
    Console.WriteLine($"{screen}: {AccessPolicy.Denial(session, AccessPolicy.ScreenPrivilege(screen)) ?? "allowed"}");

// Each laid-out row wraps the source row and adds a Top position, which is printed next to the
// tail.
var rows = GanttLayout.Rows(data, useCancelLines: true);
foreach (var row in rows)
{
    Console.WriteLine($"{row.Row.Tail} at {row.Top}");
    foreach (var flight in row.Row.Flights)
        Console.WriteLine("  " + GanttLayout.Status(flight, row.Row.Tail, local: false));
}

// The flights of every laid-out row are flattened and MinBy picks the earliest DepartureUtc. The !
// relies on at least one row holding a flight, which this payload meets; here the 06:00 departure
// on the first tail is earliest. The cancelled flight also takes part.
var first = rows.SelectMany(row => row.Row.Flights).MinBy(flight => flight.DepartureUtc)!;
Console.WriteLine($"First departure: {AviationDate.FlightDate(first.DepartureUtc)}");
