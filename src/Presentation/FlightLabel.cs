/*
 * Pairs a flight's label text and chart bounds with a priority value.
 */
namespace JalneTix.Wpf.Core.Presentation;

public record FlightLabel(long FlightId, int Priority, string Text, ChartRect Bounds);
