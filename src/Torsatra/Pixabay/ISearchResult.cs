/*
 * Pairs a search result of covariant type T with an unsigned Salt value.
 */
namespace Torsatra.Pixabay
{
    public interface ISearchResult<out T>
    {
        uint Salt { get; }
        T SearchResult { get; }
    }
}
