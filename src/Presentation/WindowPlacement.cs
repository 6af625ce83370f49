/*
 * Decides where a window opens and stores that placement as JSON between runs. `Resolve` reuses
 * the saved bounds on the first screen that `Fits` accepts. Otherwise it centres a maximized
 * default window on the preferred screen, then the primary screen, then the first screen. The
 * default size is 1200×800 scaled by DPI. `WindowPlacementStore` reads and writes the placement
 * under local application data, and its I/O and parse failures become null or false instead of
 * exceptions.
 */
using System.IO;
using System.Text.Json;

namespace JalneTix.Wpf.Core.Presentation;

public record SavedWindowPlacement(WindowBounds NormalBounds, bool Maximized, string Monitor, uint Dpi, int Version = 1);

public record WindowPlacementDecision(WindowBounds NormalBounds, bool Maximized, WindowScreen Screen);

public static class WindowPlacement
{
    public static bool Fits(SavedWindowPlacement? saved, WindowScreen screen)
    {
        // Rejects a missing placement, an unknown version, invalid bounds or zero DPI. It also
        // rejects a screen whose DPI differs or whose id does not match, ignoring case.
        if (saved?.Version != 1 || saved.NormalBounds is not { IsValid: true } bounds || saved.Dpi == 0 || saved.Dpi != screen.Dpi || !string.Equals(saved.Monitor, screen.Id, StringComparison.OrdinalIgnoreCase)) return false;
        var area = screen.WorkingArea;
        if (!area.IsValid || bounds.Width > area.Width || bounds.Height > area.Height) return false;
        // The window must overlap the working area by at least 100 units horizontally. The top 50
        // units, a title strip, must lie inside it vertically. For example, with the area top at
        // 0, a window top of -10 gives 40 - 0 = 40 and fails.
        var horizontalOverlap = Math.Min(bounds.Right, area.Right) - Math.Max(bounds.Left, area.Left);
        var titleVertical = Math.Min(bounds.Top + 50, area.Bottom) - Math.Max(bounds.Top, area.Top);
        return horizontalOverlap >= 100 && titleVertical >= 50;
    }

    public static WindowPlacementDecision Resolve(SavedWindowPlacement? saved, IReadOnlyList<WindowScreen> screens, string? preferredMonitor)
    {
        var fittingScreen = screens.FirstOrDefault(screen => Fits(saved, screen));
        if (fittingScreen is not null) return new WindowPlacementDecision(saved!.NormalBounds, saved.Maximized, fittingScreen);

        // `First` throws when `screens` is empty.
        var targetScreen = screens.FirstOrDefault(screen => screen.Id == preferredMonitor) ?? screens.FirstOrDefault(screen => screen.Primary) ?? screens.First();
        var area = targetScreen.WorkingArea;
        // At DPI 144, the width is 1200 × 144 / 96 = 1800, capped at the working-area width.
        var width = Math.Min(1200u * targetScreen.Dpi / 96.0, area.Width);
        var height = Math.Min(800u * targetScreen.Dpi / 96.0, area.Height);
        return new WindowPlacementDecision(new WindowBounds(area.Left + (area.Width - width) / 2.0, area.Top + (area.Height - height) / 2.0, width, height), true, targetScreen);
    }
}

public sealed class WindowPlacementStore
{
    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web) { WriteIndented = true };

    public WindowPlacementStore(string? path = null) => Path = path ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JalneTix", "window.json");
    public string Path { get; }

    public SavedWindowPlacement? Load()
    {
        try
        {
            var value = JsonSerializer.Deserialize<SavedWindowPlacement>(File.ReadAllText(Path), Options);
            // A missing file lands in the `IOException` catch. Content that parses but fails these
            // checks also yields null.
            return value?.Version == 1 && value.NormalBounds is { IsValid: true } && value.Dpi > 0 && !string.IsNullOrWhiteSpace(value.Monitor) ? value : null;
        }
        catch (JsonException) { return null; }
        catch (IOException) { return null; }
        catch (UnauthorizedAccessException) { return null; }
    }

    public bool Save(SavedWindowPlacement placement)
    {
        // A unique temporary name plus `CreateNew` keeps concurrent saves from sharing or reusing
        // a file.
        var temporary = Path + "." + Guid.NewGuid().ToString("N") + ".tmp";
        try
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path))!);
            using (var stream = new FileStream(temporary, FileMode.CreateNew, FileAccess.Write, FileShare.None))
            {
                JsonSerializer.Serialize(stream, placement, Options);
                // Flushing to disk before the move keeps a crash from leaving `Path` with partial
                // JSON.
                stream.Flush(true);
            }
            File.Move(temporary, Path, true);
            return true;
        }
        catch (IOException) { return false; }
        catch (UnauthorizedAccessException) { return false; }
        finally
        {
            // After a successful move the temporary file no longer exists. `File.Delete` does not
            // throw for a missing file.
            try { File.Delete(temporary); }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }

    public bool Clear()
    {
        try
        {
            // Deleting an absent file succeeds, so `Clear` returns true.
            File.Delete(Path);
            return true;
        }
        catch (IOException) { return false; }
        catch (UnauthorizedAccessException) { return false; }
    }
}

public record WindowBounds(double Left, double Top, double Width, double Height)
{
    public double Right => Left + Width;
    public double Bottom => Top + Height;
    /// <summary>
    /// NaN, infinities, zero sizes and negative sizes all make bounds invalid.
    /// </summary>
    public bool IsValid => double.IsFinite(Left) && double.IsFinite(Top) && double.IsFinite(Width) && double.IsFinite(Height) && Width > 0 && Height > 0;
}

public record WindowScreen(string Id, WindowBounds WorkingArea, uint Dpi, bool Primary);
