using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using JalneTix.Wpf.Core.Api;

namespace JalneTix.Wpf.Core.Models;

// Privilege filter presets are kept locally, per user, and never on the
// server.
public sealed class PrivilegeSearchStore
{
    readonly string _path;

    /// <summary>
    /// Upper-casing first makes usernames that differ only in case share one file. The first 24 hex
    /// characters are 96 bits of the hash.
    /// </summary>
    public PrivilegeSearchStore(string username, string? directory = null)
    {
        // The username is hashed rather than used directly: path separators
        // and ordinary punctuation have no business in a file name.
        var stamp = Convert.ToHexString(
            SHA256.HashData(Encoding.UTF8.GetBytes(username.ToUpperInvariant())))[..24];
        _path = Path.Combine(
            directory ?? Path.Combine(System.Environment
                .GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                "JalneTix"),
            $"privilege-searches-{stamp}.json");
    }

    public List<PrivilegeSearch> Load()
    {
        try
        {
            // A file holding the JSON literal null deserializes to null, and that is treated like
            // no saved searches.
            return JsonSerializer.Deserialize<List<PrivilegeSearch>>(File.ReadAllText(_path)) ?? new();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            // A preset that does not load is not worth an error screen.
            return new();
        }
    }

    public void Save(IEnumerable<PrivilegeSearch> searches)
    {
        // The directory may not exist on first save. CreateDirectory does nothing if it already
        // exists.
        Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
        // Write beside the target, then rename: a crash mid-write must not
        // truncate the file to the searches saved so far.
        var temp = _path + "." + Guid.NewGuid().ToString("N") + ".tmp";
        try
        {
            File.WriteAllText(temp, JsonSerializer.Serialize(searches), new UTF8Encoding(false));
            File.Move(temp, _path, overwrite: true);
        }
        finally
        {
            // The temp file only remains if writing or the move failed. After a successful move it
            // is gone, so this deletes leftovers only.
            if (File.Exists(temp))
            {
                File.Delete(temp);
            }
        }
    }
}

// A saved privilege filter preset.
public sealed class PrivilegeSearch
{
    public string Name { get; set; } = "";
    public string Query { get; set; } = "";
}
