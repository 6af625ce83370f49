/*
 * Decides what dropping dragged flights onto a chart row does, after checking that the selection
 * is all cancelled or all active.
 */
namespace JalneTix.Wpf.Core.Presentation
{
    public static class FlightDrop
    {
        public static bool CanStart(IReadOnlyList<Core.Models.GanttFlight> flights)
            => flights.Count > 0 && flights.All(flight => flight.Cancelled == flights[0].Cancelled);

        public static FlightDropAction Action(IReadOnlyList<Core.Models.GanttFlight> flights, ChartRow? target)
        {
            if (!CanStart(flights) || target is null) return FlightDropAction.None;
            // A cancel line accepts only active flights whose aircraft type matches the row group
            // and whose airline matches the row, compared case-insensitively.
            if (target.Row.IsCancelLine)
                return flights[0].Cancelled || !flights.All(flight =>
                    flight.AircraftTypeId == target.Group.AircraftTypeId &&
                    string.Equals(flight.AirlineCode, target.Row.AirlineCode, StringComparison.OrdinalIgnoreCase))
                    ? FlightDropAction.None : FlightDropAction.Cancel;
            // Rows without a positive aircraft id cannot receive a move.
            if (target.Row.AircraftId <= 0) return FlightDropAction.None;
            return flights[0].Cancelled ? FlightDropAction.ReinstateAndMove : FlightDropAction.Move;
        }
    }

    public enum FlightDropAction { None, Move, ReinstateAndMove, Cancel }
}
