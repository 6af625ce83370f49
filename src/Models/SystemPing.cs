using System;

namespace JalneTix.Wpf.Core.Models;

// The server's health and clock, as reported by its ping endpoint.
public class SystemPing
{
    // Server time, sampled while handling the request.
    public string? ServerTimeUtc { get; set; }
    /// <summary>
    /// Carries the same sample as ServerTimeUtc, in milliseconds since the Unix epoch.
    /// </summary>
    public long ServerEpochMs { get; set; }

    // The zone the server's aviation day is computed in.
    public string? ServerZone { get; set; }
    /// <summary>
    /// The offset for ServerZone as the server reports it. It is not computed on the client.
    /// </summary>
    public int ServerUtcOffsetMinutes { get; set; }

    /// <summary>
    /// Server-side handling time, reported separately from any round-trip time measured by the
    /// client.
    /// </summary>
    public long ProcessingMs { get; set; }
    public string? ClientAddress { get; set; }
    public string Status { get; set; } = "";
    public PingDatabase? Database { get; set; }
    public PingApplication? Application { get; set; }
    public PingSession? Session { get; set; }
}

public class PingDatabase
{
    public string Status { get; set; } = "";
    /// <summary>
    /// Nullable, so a ping that reports no latency is distinguishable from one of 0 ms.
    /// </summary>
    public long? LatencyMs { get; set; }
}

public class PingApplication
{
    public string? Version { get; set; }
    public string? BuiltAtUtc { get; set; }
    public string? StartedAtUtc { get; set; }
    public long UptimeSeconds { get; set; }
}

public class PingSession
{
    public bool Valid { get; set; }
    public long? ExpiresInSeconds { get; set; }
}
