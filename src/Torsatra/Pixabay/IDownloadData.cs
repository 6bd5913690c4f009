/*
 * Read-only description of one download choice: its name, pixel size and URL.
 */
namespace Torsatra.Pixabay
{
    public interface IDownloadData
    {
        string Name { get; }
        int Width { get; }
        int Height { get; }
        string Url { get; }
    }
}
