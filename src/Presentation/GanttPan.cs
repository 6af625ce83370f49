namespace JalneTix.Wpf.Core.Presentation;

/// <summary>
/// Moves the chart window by a drag delta: horizontal drag pans the
/// time axis, vertical drag pans the rows.
/// </summary>
public static class GanttPan
{
    /// <param name="start">Window start before the drag.</param>
    /// <param name="verticalOffset">Row scroll offset before the drag.</param>
    /// <param name="deltaX">Pointer travel right, in chart pixels —
    ///   the window moves left (earlier time comes into view).</param>
    /// <param name="deltaY">Pointer travel down, in chart pixels — the
    ///   scroll offset shrinks (an earlier row comes into view).</param>
    /// <param name="pixelsPerMinute">The current zoom scale.</param>
    /// <param name="verticalMaximum">The largest valid scroll offset
    ///   (extent minus viewport), or zero when every row is shown.</param>
    public static (DateTime Start, double VerticalOffset) Move(
        DateTime start, double verticalOffset,
        double deltaX, double deltaY, double pixelsPerMinute, double verticalMaximum)
    {
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(pixelsPerMinute);
        // Drag distance becomes ticks through decimal: 120 px at 2 px/min is 60 minutes,
        // 36,000,000,000 ticks. The window moves opposite to the pointer.
        var shift = (decimal)(deltaX / pixelsPerMinute) * TimeSpan.TicksPerMinute;
        // Clamping in decimal before the cast keeps a long drag near the calendar's ends from
        // overflowing long or throwing in the DateTime constructor.
        var ticks = (long)Math.Clamp(
            (decimal)start.Ticks - shift,
            DateTime.MinValue.Ticks, DateTime.MaxValue.Ticks);
        // The Kind is kept from the start. The offset stays within zero and the maximum, and a
        // negative maximum counts as zero.
        return (new DateTime(ticks, start.Kind),
            Math.Clamp(verticalOffset - deltaY, 0, Math.Max(0, verticalMaximum)));
    }
}
