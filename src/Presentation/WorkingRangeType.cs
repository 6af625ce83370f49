/*
 * Pairs a numeric identifier with a display label for a working range type.
 */
namespace JalneTix.Wpf.Core.Presentation;

public sealed record WorkingRangeType(long Id, string Label);
