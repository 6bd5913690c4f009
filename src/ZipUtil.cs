using System;
using System.Collections;
using System.IO;
using System.IO.Compression;

/// <summary>
/// Packs files into a zip archive inside a coroutine, one file per frame.
/// </summary>
public static class ZipUtil
{
    /// <summary>
    /// Writes one entry per file, named by the file name alone, into a new archive at zipPath (an
    /// existing file there is replaced). After each file, progress gets the share done so far,
    /// from above 0 up to 1, and the coroutine yields.
    /// </summary>
    public static IEnumerator Zip(string zipPath, Action<float> progress, string[] files)
    {
        using (FileStream stream = new FileStream(zipPath, FileMode.Create))
        using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create))
        {
            for (int i = 0; i < files.Length; i++)
            {
                archive.CreateEntryFromFile(files[i], Path.GetFileName(files[i]));
                progress((i + 1) / (float)files.Length);
                yield return null;
            }
        }
    }
}
