namespace JalneTix.Wpf.Core.Presentation;

/// <summary>Hatching endpoints, so the decorative layer is diffable geometry rather than a count.</summary>
public record ChartLine(double X1, double Y1, double X2, double Y2);
