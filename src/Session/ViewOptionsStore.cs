using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace JalneTix.Wpf.Core.Session;

// View options are kept locally, one file per user, named like the privilege search presets.
public sealed class ViewOptionsStore
{
    readonly string _directory;

    public ViewOptionsStore(string? directory = null)
    {
        _directory = directory ?? Path.Combine(System.Environment
            .GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "JalneTix");
    }

    string PathFor(string username)
    {
        var stamp = Convert.ToHexString(
            SHA256.HashData(Encoding.UTF8.GetBytes(username.ToUpperInvariant())))[..24];
        return Path.Combine(_directory, $"view-options-{stamp}.json");
    }

    /// <summary>
    /// Null when the user has no file or it cannot be read, so sign-in falls back to defaults.
    /// </summary>
    public ViewOptions? Load(string username)
    {
        try
        {
            return JsonSerializer.Deserialize<ViewOptions>(File.ReadAllText(PathFor(username)));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            return null;
        }
    }

    public void Save(string username, ViewOptions options)
    {
        var path = PathFor(username);
        Directory.CreateDirectory(_directory);
        // Write beside the target, then rename, so a crash never leaves a half-written file.
        var temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
        try
        {
            File.WriteAllText(temp, JsonSerializer.Serialize(options), new UTF8Encoding(false));
            File.Move(temp, path, overwrite: true);
        }
        finally
        {
            if (File.Exists(temp))
            {
                File.Delete(temp);
            }
        }
    }
}
