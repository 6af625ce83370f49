/*
 * Places one aircraft row on a Gantt chart in pixel space, pairing its group and row models with a
 * top, a height and optional per-flight vertical offsets. Height and lane height default to the
 * layout's row height, with one level, and callers position each flight bar through FlightTop.
 */
using System.Collections.Generic;
using JalneTix.Wpf.Core.Models;

namespace JalneTix.Wpf.Core.Presentation;

/// <summary>Lane stack for one aircraft row, pixel-space Top/Height.</summary>
public record ChartRow
{
    public ChartRow(
        GanttGroup Group,
        GanttRow Row,
        double Top,
        double Height = GanttLayout.RowHeight,
        IReadOnlyDictionary<long, double>? FlightOffsets = null,
        int Levels = 1,
        double LaneHeight = GanttLayout.RowHeight)
    {
        this.Group = Group;
        this.Row = Row;
        this.Top = Top;
        this.Height = Height;
        this.FlightOffsets = FlightOffsets;
        this.Levels = Levels;
        this.LaneHeight = LaneHeight;
    }

    public GanttGroup Group { get; init; }
    public GanttRow Row { get; init; }
    public double Top { get; init; }
    public double Height { get; init; }
    public IReadOnlyDictionary<long, double>? FlightOffsets { get; init; }
    public int Levels { get; init; }
    public double LaneHeight { get; init; }

    /// <summary>
    /// A missing map or a missing id both give offset 0, so that flight sits at Top; with Top 120
    /// and offset 40 it returns 160.
    /// </summary>
    public double FlightTop(long id) => Top + (FlightOffsets?.GetValueOrDefault(id) ?? 0);

    /// <summary>
    /// Outputs follow the constructor's parameter order, so positional deconstruction lines up with
    /// construction.
    /// </summary>
    public void Deconstruct(
        out GanttGroup Group,
        out GanttRow Row,
        out double Top,
        out double Height,
        out IReadOnlyDictionary<long, double>? FlightOffsets,
        out int Levels,
        out double LaneHeight)
    {
        Group = this.Group;
        Row = this.Row;
        Top = this.Top;
        Height = this.Height;
        FlightOffsets = this.FlightOffsets;
        Levels = this.Levels;
        LaneHeight = this.LaneHeight;
    }
}
