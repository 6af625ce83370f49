/*
 * Keeps a rolling picture of server reachability built from ping results and failures, and turns
 * it into a traffic-light state, session countdown and tooltip text. A successful ping goes
 * through Observe, which resets the failure count and recomputes latency, clock offset and session
 * expiry. Failed and ApiFailed only raise the failure count. Observe and Failed also push into a
 * queue that holds the last ten samples, which the tooltip summarises.
 */
using System.Collections.Generic;
using JalneTix.Wpf.Core.Models;

namespace JalneTix.Wpf.Core.Presentation
{
    public class ConnectivityState
    {
        /// <summary>
        /// Bounded by Add to the ten newest entries, oldest first.
        /// </summary>
        private readonly Queue<ConnectivitySample> _samples = new();
        /// <summary>
        /// Session expiry in server time. It is null when the last ping carried no expiry.
        /// </summary>
        private double? _expiryEpochMs;

        public IReadOnlyCollection<ConnectivitySample> Samples => _samples;
        public SystemPing LastPing { get; private set; }
        public bool? Reachable { get; private set; }
        public int ConsecutiveFailures { get; private set; }
        public double ClockOffsetMs { get; private set; }
        public double? LatencyMs { get; private set; }
        public bool ClockWarning => Math.Abs(ClockOffsetMs) > 60_000;
        /// <summary>
        /// Checked in order: no result yet is Checking, then unreachable or a database status of
        /// DOWN is Red. Next, DEGRADED, latency over 500 ms or two or more failures is Amber.
        /// Because ApiFailed leaves Reachable true, two API failures alone give Amber.
        /// </summary>
        public ConnectivityLight Light => Reachable is null ? ConnectivityLight.Checking : (Reachable == false || LastPing?.Database?.Status == "DOWN") ? ConnectivityLight.Red :
            LastPing?.Status == "DEGRADED" || LatencyMs > 500 || ConsecutiveFailures >= 2 ? ConnectivityLight.Amber : ConnectivityLight.Green;

        public void Observe(SystemPing ping, long sentEpochMs, long receivedEpochMs, double roundTripMs)
        {
            LastPing = ping; Reachable = true; ConsecutiveFailures = 0;
            // Subtracts the server's processing time from the round trip, so 120 ms RTT with 30 ms
            // processing gives 90 ms. The result is clamped at zero.
            LatencyMs = Math.Max(0, roundTripMs - ping.ProcessingMs);
            // Offset is the server time minus the midpoint of send and receive. For example, sent
            // 1000, received 1200 and server 1500 give an offset of 400 ms. Halving each term
            // before adding avoids summing two large epoch values.
            ClockOffsetMs = ping.ServerEpochMs - (sentEpochMs / 2.0 + receivedEpochMs / 2.0);
            _expiryEpochMs = ping.Session?.ExpiresInSeconds is { } seconds ? ping.ServerEpochMs + seconds * 1000.0 : null;
            Add(new ConnectivitySample(roundTripMs, LatencyMs));
        }

        /// <summary>
        /// Unlike ApiFailed, marks the server unreachable and records a sample with no latency.
        /// </summary>
        public void Failed(double roundTripMs) { Reachable = false; ConsecutiveFailures++; LatencyMs = null; Add(new ConnectivitySample(roundTripMs, null)); }
        public void ApiFailed() => ConsecutiveFailures++;

        private void Add(ConnectivitySample sample)
        {
            _samples.Enqueue(sample);
            while (_samples.Count > 10) _samples.Dequeue();
        }

        /// <summary>
        /// Converts client time to server time by adding the offset, then rounds up. An expiry 1.2
        /// s away reports 2.
        /// </summary>
        public long? SessionSecondsRemaining(long clientEpochMs)
            => _expiryEpochMs is not { } expiry ? null : (long)Math.Ceiling((expiry - clientEpochMs - ClockOffsetMs) / 1000.0);
        /// <summary>
        /// With no known expiry the remaining time is null, and a null comparison is false, so only
        /// an explicit Valid of false expires the session.
        /// </summary>
        public bool SessionExpired(long clientEpochMs) => LastPing?.Session is { Valid: false } || SessionSecondsRemaining(clientEpochMs) <= 0;

        public string Tooltip
        {
            get
            {
                var latencies = Samples.Where(sample => sample.LatencyMs.HasValue).Select(sample => sample.LatencyMs!.Value).ToArray();
                // Average, Min and Max would throw on an empty array, which is why the summary is
                // guarded.
                var summary = latencies.Length > 0
                    ? $"Latency avg {latencies.Average():F1} ms; min {latencies.Min():F1}; max {latencies.Max():F1}; jitter {Jitter(latencies):F1} ms"
                    : "No successful latency samples";
                var rows = string.Join("\n", Samples.Select((sample, index) =>
                    $"{index + 1}: RTT {sample.RoundTripMs:F1} ms; latency {sample.LatencyMs?.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) ?? "failed"} ms"));
                return $"Last {_samples.Count} samples\n{summary}\n{rows}\nDatabase: {LastPing?.Database?.Status ?? "unknown"}, {LastPing?.Database?.LatencyMs?.ToString() ?? "?"} ms" +
                    $"\nServer: {LastPing?.Application?.Version ?? "unknown"}; uptime {LastPing?.Application?.UptimeSeconds ?? 0} s" +
                    $"\nClock offset: {ClockOffsetMs / 1000.0:+0.000;-0.000;0.000} s" +
                    $"\nServer zone: {LastPing?.ServerZone ?? "unknown"} ({LastPing?.ServerUtcOffsetMinutes ?? 0} minutes)" +
                    $"\nClient address: {LastPing?.ClientAddress ?? "unknown"}";
            }
        }

        /// <summary>
        /// Mean absolute difference between neighbouring values: 10, 14, 11 give differences 4 and
        /// 3, so jitter is 3.5. Fewer than two values give 0.
        /// </summary>
        public static double Jitter(IReadOnlyList<double> values)
            => values.Count < 2 ? 0 : Enumerable.Range(1, values.Count - 1).Select(i => Math.Abs(values[i] - values[i - 1])).Average();
    }

    public enum ConnectivityLight { Checking, Green, Amber, Red }
}
