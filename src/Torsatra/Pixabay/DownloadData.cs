/*
 * Holds one download choice of a search result: a display name, URL, width and height, all set
 * only in the constructor. CellContext shows Name as an option label.
 */
using JetBrains.Annotations;

namespace Torsatra.Pixabay
{
    public class DownloadData : IDownloadData
    {
        public DownloadData([NotNull] string name, [NotNull] string url, int width, int height)
        {
            Name = name;
            Width = width;
            Height = height;
            Url = url;
        }

        public string Name { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public string Url { get; private set; }
    }
}
