/*
 * Records a file's length and UTC last-write time; stamps compare by value.
 */
namespace JalneTix.Wpf.Core.Models;

public sealed record CsvFileStamp(long Size, DateTime LastWriteUtc)
{
    public static CsvFileStamp Read(string path)
    {
        FileInfo info = new(path);
        return new CsvFileStamp(info.Length, info.LastWriteTimeUtc);
    }
}
