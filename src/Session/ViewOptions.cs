namespace JalneTix.Wpf.Core.Session;

/// <summary>
/// One user's view settings, kept between sessions by <see cref="ViewOptionsStore"/>.
/// </summary>
public class ViewOptions
{
    public Dictionary<string, int> PageSizes { get; set; } = new();
    public string BrowserClock { get; set; } = "LOCAL";
    public long? StepFrequencyId { get; set; }
    public bool ShowEmptyCancelLines { get; set; }
    public bool UseCancelLines { get; set; }
}
