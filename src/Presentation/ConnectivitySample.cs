/*
 * Holds one round-trip time and an optional latency, in milliseconds.
 */
namespace JalneTix.Wpf.Core.Presentation;

public record ConnectivitySample(double RoundTripMs, double? LatencyMs);
