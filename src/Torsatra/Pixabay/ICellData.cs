/*
 * Read-only data for one result cell: its id, thumbnail size and URL, and its download choices.
 */
using System.Collections.Generic;

namespace Torsatra.Pixabay
{
    public interface ICellData
    {
        int Id { get; }
        int ThumbnailWidth { get; }
        int ThumbnailHeight { get; }
        string ThumbnailUrl { get; }
        IList<IDownloadData> DownloadData { get; }
    }
}
