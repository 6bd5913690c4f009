using JetBrains.Annotations;

namespace Torsatra
{
    /// <summary>
    /// Represents search argument classses like 
    /// <see cref="PixabayListOfMediaSearchArgument"/> and <see cref="PixabayVideoSearchArgument"/>
    /// </summary>
    public interface ISearchArgument : IDictionarable<string, string>
    {
        /// <summary>
        /// "query" - a URL encoded search term.
        /// If omitted, all images are returned. This value may not exceed 100 characters.
        /// Example: ?q=Peter+Pan
        /// </summary>
        [CanBeNull]
        string Query { get; }

        /// <summary>
        /// Returns page number
        /// </summary>
        int Page { get; }

        /// <summary>
        /// Filters like image or video filters
        /// </summary>
        IDictionarable<string, string> FilterData { get; }
    }
}
