/*
 * Formats Gantt rows for the excess-aircraft view and decides whether a registered spare aircraft
 * may be removed, based on whether it still carries flights or events.
 */
using JalneTix.Wpf.Core.Models;
using System.Globalization;

namespace JalneTix.Wpf.Core.Presentation
{
    public static class ExcessAircraftPresentation
    {
        public const string Background = "#D9D9D9";

        /// <summary>
        /// Cancel lines show CNL and spare rows their tail. Other rows show the sequence padded to
        /// three digits, so 7 becomes "007", and a non-positive sequence shows a dash.
        /// </summary>
        public static string FirstColumn(GanttRow row)
            => row.IsCancelLine ? "CNL" : row.Spare ? row.Tail
                : row.Seq > 0 ? row.Seq.ToString("000", CultureInfo.InvariantCulture) : "—";

        public static string Registration(GanttRow row)
            => row.IsCancelLine ? "Cancel" : row.Spare ? "Excess" : row.Tail;

        public static ExcessRemovalState Removal(GanttRow row, IEnumerable<ExcessAircraft> registered, bool hasEvents)
        {
            var item = registered.FirstOrDefault(x => x.AircraftId == row.AircraftId);
            if (!row.Spare || item is null) return ExcessRemovalState.NotRegistered;
            // Any flights or events, whether on the registered record, on the row, or signalled by
            // hasEvents, block removal.
            var inUse = item.Flights > 0 || row.Flights.Count > 0 || row.Events.Count > 0 || hasEvents;
            return inUse ? ExcessRemovalState.InUse : ExcessRemovalState.Empty;
        }
    }

    public enum ExcessRemovalState { NotRegistered, Empty, InUse }
}
