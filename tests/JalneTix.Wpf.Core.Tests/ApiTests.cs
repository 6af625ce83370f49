/*
 * Tests the API client's token refresh and the HTTP failure handler, plus the query-string and
 * sort-field helpers for basic-data lists. Answer stands in for the network: it records each
 * request's path and body and returns whatever reply the test supplies. SignedIn builds a session
 * on a fake clock with a one-hour token, so expiry can be moved forward without waiting. Client
 * joins the stub and the session into a JalneTixApiClient with a localhost base address.
 */
using System.Net;
using System.Text;
using JalneTix.Wpf.Core.Api;
using JalneTix.Wpf.Core.Models;
using JalneTix.Wpf.Core.Session;
using Microsoft.Extensions.Time.Testing;

namespace JalneTix.Wpf.Core.Tests;

public class ApiTests
{
    /// <summary>Answers each request with the test's own reply.</summary>
    sealed class Answer(Func<HttpRequestMessage, HttpResponseMessage> reply) : HttpMessageHandler
    {
        public List<(string Path, string Body)> Requests { get; } = [];

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
        {
            // The body is read before the reply is built, so the recorded text is the JSON the
            // client actually sent. An empty string stands for a request with no content.
            Requests.Add((request.RequestUri!.AbsolutePath, request.Content is null ? "" : await request.Content.ReadAsStringAsync(ct)));
            return reply(request);
        }
    }

    static HttpResponseMessage Json(string json) =>
        new(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

    static (SessionContext Session, FakeTimeProvider Clock) SignedIn()
    {
        // A fixed UTC start lets expiry assertions compare against exact instants instead of the
        // wall clock.
        var clock = new FakeTimeProvider(new DateTimeOffset(2026, 10, 25, 8, 0, 0, TimeSpan.Zero));
        var session = new SessionContext(clock);
        session.SignIn(new LoginResponse
        {
            Token = "old", RefreshToken = "r1", ExpiresInSeconds = 3600, Username = "anna",
            Roles = ["PLANNER"], Privileges = ["GANTT_VIEW"],
        });
        return (session, clock);
    }

    static JalneTixApiClient Client(SessionContext session, Answer answer) =>
        new(new HttpClient(answer) { BaseAddress = new Uri("http://localhost/") }, session);

    [Fact]
    public async Task A3_Refresh_ReplacesTokenAndExpiry()
    {
        var (session, clock) = SignedIn();
        // The clock is moved to 59 minutes into a 3600-second token. NeedsRefresh is already
        // expected to be true here, so the refresh window must open at least a minute before
        // expiry.
        clock.Advance(TimeSpan.FromMinutes(59));
        Assert.True(session.NeedsRefresh);
        var answer = new Answer(_ => Json("""
            {"token":"new","refreshToken":"r2","expiresInSeconds":600,"username":"anna","roles":["PLANNER"],"privileges":["GANTT_VIEW"]}
            """));

        Assert.True(await Client(session, answer).RefreshAsync());

        Assert.Equal("/api/v1/auth/refresh", answer.Requests[0].Path);
        // The request must carry the refresh token from sign-in, r1, as its only JSON property.
        Assert.Equal("""{"refreshToken":"r1"}""", answer.Requests[0].Body);
        Assert.Equal(("new", "r2"), (session.Token, session.RefreshToken));
        // The new expiry counts from the clock's current time, not from sign-in: the clock stands
        // at 59 minutes, so AccessExpiresAt is expected at 59 plus 10 minutes (600 seconds).
        Assert.Equal(clock.GetUtcNow().AddSeconds(600), session.AccessExpiresAt);
        Assert.False(session.NeedsRefresh);
    }

    [Fact]
    public async Task A3_Refresh_RefusedEndsSessionOnce()
    {
        var (session, _) = SignedIn();
        var ended = 0;
        session.SessionEnded += (_, _) => ended++;
        var client = Client(session, new Answer(_ => new HttpResponseMessage(HttpStatusCode.Unauthorized)));

        // A 401 on refresh returns false instead of throwing. The second call must not raise
        // SessionEnded again, which is why ended stays at 1.
        Assert.False(await client.RefreshAsync());
        Assert.False(await client.RefreshAsync());

        Assert.Equal(1, ended);
        Assert.False(session.IsAuthenticated);

        // In this case the stub signs a different user in while the refresh is still in flight.
        // The 401 that follows must not end that newer sign-in, so the count stays at 1 and the
        // token stays the one set inside the reply.
        var (newer, _) = SignedIn();
        newer.SessionEnded += (_, _) => ended++;
        await Client(newer, new Answer(_ =>
        {
            newer.SignIn(new LoginResponse { Token = "b", RefreshToken = "rb", ExpiresInSeconds = 3600, Username = "bo" });
            return new HttpResponseMessage(HttpStatusCode.Unauthorized);
        })).RefreshAsync();
        Assert.Equal((1, "b"), (ended, newer.Token));
    }

    [Fact]
    public async Task A3_Refresh_SignOutDuringCallStaysSignedOut()
    {
        var (session, _) = SignedIn();
        var answer = new Answer(_ =>
        {
            // The sign-out happens inside the reply, so it occurs while the refresh call is
            // pending. The successful response that arrives afterwards must not bring the token or
            // username back.
            session.SignOut();
            return Json("""{"token":"new","refreshToken":"r2","expiresInSeconds":600,"username":"anna"}""");
        });

        await Client(session, answer).RefreshAsync();

        Assert.Null(session.Token);
        Assert.Null(session.Username);
    }

    [Fact]
    public async Task A3_Refresh_OtherErrorThrowsWithStatus()
    {
        var (session, _) = SignedIn();
        // Any status other than 401 (here 502) is raised as ApiException with the numeric code and
        // reason phrase, and the existing token is left as it was.
        var client = Client(session, new Answer(_ => new HttpResponseMessage(HttpStatusCode.BadGateway) { ReasonPhrase = "Bad Gateway" }));

        var error = await Assert.ThrowsAsync<ApiException>(() => client.RefreshAsync());

        Assert.Equal((502, "Bad Gateway"), (error.StatusCode, error.Message));
        Assert.Equal("old", session.Token);
    }

    [Fact]
    public void A1_BasicDataQuery_AndSortFields()
    {
        // The search text is trimmed and URL-encoded (& becomes %26). A filter whose value is
        // blank is dropped. Filter keys are encoded as well (= becomes %3D).
        var query = new BasicDataQuery("airports", 2, 50, " a&b ", "city.name", "DESC",
            [new("status", "ACTIVE"), new("country", " "), new("city=x", "1")]);
        Assert.Equal("page=2&size=50&q=a%26b&sortField=city.name&direction=DESC&status=ACTIVE&city%3Dx=1", query.QueryString());
        // A blank search text is omitted. With no sort field, the direction is left out even
        // though DESC was passed; the defaults give page 0 and size 100.
        Assert.Equal("page=0&size=100", new BasicDataQuery("airports", Q: " ", Direction: "DESC").QueryString());

        // Field turns a display column path into the server's sort field. City.Country.Name
        // becomes city.country.name, but GroundD2DTransit becomes groundD2Dtransit, so the mapping
        // is not one uniform case rule. Unknown or blank columns return null.
        Assert.Equal("city.country.name", BasicDataSort.Field("airports", "City.Country.Name"));
        Assert.Equal("groundD2Dtransit", BasicDataSort.Field("aircraftTypes", "GroundD2DTransit"));
        Assert.Equal("modificationDate", BasicDataSort.Field("frequencies", "ModificationDate"));
        Assert.Null(BasicDataSort.Field("airports", "Tail"));
        Assert.Null(BasicDataSort.Field("airports", " "));
        Assert.True(BasicDataSort.Supports("routeLegs", "departureAirport.iataCode"));
        Assert.False(BasicDataSort.Supports("unknown", "id"));
        // The countries list does not support Name in this form. An unknown list falls back to
        // creationDate DESC as its default.
        Assert.False(BasicDataSort.Supports("countries", "Name"));
        Assert.Equal(("tail", "ASC"), BasicDataSort.Default("aircraft"));
        Assert.Equal(("effective", "ASC"), BasicDataSort.Default("periods"));
        Assert.Equal(("creationDate", "DESC"), BasicDataSort.Default("unknown"));
        // Every list's default sort field must itself be supported by that list; there are 11
        // lists.
        Assert.All(BasicDataSort.Lists, list => Assert.True(BasicDataSort.Supports(list, BasicDataSort.Default(list).Field)));
        Assert.Equal(11, BasicDataSort.Lists.Count());
    }

    [Fact]
    public async Task A2_ApiFailureHandler_ReportsTransportFailuresButNotPings()
    {
        // While failing is true, the inner stub throws HttpRequestException.
        var failing = true;
        var handler = new ApiFailureHandler
        {
            InnerHandler = new Answer(_ => failing ? throw new HttpRequestException("down") : new HttpResponseMessage(HttpStatusCode.InternalServerError)),
        };
        var failures = 0;
        handler.RequestFailed += (_, _) => failures++;
        var http = new HttpClient(handler) { BaseAddress = new Uri("http://localhost/") };

        await Assert.ThrowsAsync<HttpRequestException>(() => http.GetAsync("api/v1/flights"));
        await Assert.ThrowsAsync<HttpRequestException>(() => http.GetAsync("/api/v1/system/ping"));
        // The handler passes the exception on to the caller each time. It raises RequestFailed for
        // the flights request but not for the system ping path, so failures is 1.
        Assert.Equal(1, failures);

        failing = false;
        // An HTTP 500 is a response, not a transport failure, so it comes back normally and raises
        // no event.
        Assert.Equal(HttpStatusCode.InternalServerError, (await http.GetAsync("api/v1/flights")).StatusCode);
        Assert.Equal(1, failures);
    }
}
