/*
 * Base for search results held as ICellData. One constructor parses a raw response through the
 * subclass's ParseResponse and ConvertToCellData; the other takes ready cells. Both keep Salt
 * unchanged.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Torsatra.Pixabay
{
    public abstract class BaseSearchResult : ISearchResult<IEnumerable<ICellData>>
    {
        protected BaseSearchResult([NotNull] string searchResponse, uint salt)
        {
            Salt = salt;
            // Subclass overrides run here, before the subclass constructor body. A null conversion
            // becomes an empty list.
            var parsed = ConvertToCellData(ParseResponse(searchResponse));
            if (null == parsed)
            {
                parsed = new List<ICellData>();
            }
            SearchResult = parsed;
        }

        protected BaseSearchResult([NotNull] IEnumerable<ICellData> searchResponse, uint salt)
        {
            Salt = salt;
            SearchResult = searchResponse;
        }

        public uint Salt { get; private set; }
        public IEnumerable<ICellData> SearchResult { get; private set; }

        protected abstract IEnumerable<ICellData> ConvertToCellData(object response);

        [NotNull]
        protected abstract object ParseResponse(string result);
    }
}
