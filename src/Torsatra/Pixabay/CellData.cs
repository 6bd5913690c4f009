using System.Collections.Generic;
using JetBrains.Annotations;

namespace Torsatra.Pixabay
{
    /// <summary>
    /// Элемент для отображения как превью результата поиска.
    /// </summary>
    public class CellData : ICellData
    {
        /// <summary>
        /// Filled by the caller through DownloadData; the list instance itself never changes.
        /// </summary>
        private readonly IList<IDownloadData> downloadData = new List<IDownloadData>();

        public CellData(int id, [NotNull] string thumbnailUrl, int thumbnailWidth, int thumbnailHeight)
        {
            Id = id;
            ThumbnailUrl = thumbnailUrl;
            ThumbnailWidth = thumbnailWidth;
            ThumbnailHeight = thumbnailHeight;
        }

        /// <summary>
        /// Идентификатор актива.
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// Адрес уменьшенной копии актива.
        /// </summary>
        public string ThumbnailUrl { get; private set; }

        /// <summary>
        /// Ширина уменьшенной копии актива.
        /// </summary>
        public int ThumbnailWidth { get; private set; }

        /// <summary>
        /// Высота уменьшенной копии актива.
        /// </summary>
        public int ThumbnailHeight { get; private set; }

        public IList<IDownloadData> DownloadData { get { return downloadData; } }
    }
}
