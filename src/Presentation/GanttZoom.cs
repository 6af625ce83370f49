namespace JalneTix.Wpf.Core.Presentation;

/// <summary>
/// Wheel-scroll zoom around an anchor: the time under the pointer stays
/// under the pointer while the span changes.
/// </summary>
public static class GanttZoom
{
    /// <summary>The widest span the chart may show: 31 days in minutes.</summary>
    private const double WidestSpanMinutes = 44640;

    /// <param name="start">The visible window start.</param>
    /// <param name="scale">Pixels per minute.</param>
    /// <param name="width">The chart width the scale spans.</param>
    /// <param name="anchor">Pointer position, chart-relative pixels.</param>
    /// <param name="delta">Wheel delta; zero, like an empty chart width or
    /// scale, leaves the view untouched.</param>
    public static (DateTime Start, double Scale) Wheel(
        DateTime start, double scale, double width, double anchor, int delta)
    {
        if (width <= 0 || scale <= 0 || delta == 0)
        {
            return (start, scale);
        }

        // The narrowest scale fits 31 days across the width; at 1440 px that is about 0.032
        // px/min.
        var minimum = width / WidestSpanMinutes;
        // The widest zoom is 6.4 px/min, but never below the minimum, so a very wide chart cannot
        // invert the clamp.
        var maximum = Math.Max(minimum, 6.4);
        // One wheel notch of 120 multiplies the scale by 1.25; minus 120 divides it by 1.25.
        var next = Math.Clamp(scale * Math.Pow(1.25, delta / 120.0), minimum, maximum);
        var clamped = Math.Clamp(anchor, 0, width);
        // Minutes under the anchor before minus after. At anchor 300, scale 1 going to 1.25, the
        // start moves 300 − 240 = 60 minutes later.
        var shift = clamped / scale - clamped / next;
        return (start.AddMinutes(shift), next);
    }
}
