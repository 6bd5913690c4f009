using System.Collections.Generic;

namespace Torsatra
{
    /// <summary>
    /// Represents dictionary classes
    /// </summary>
    public interface IDictionarable<TKey, TValue>
    {
        /// <summary>
        /// Form dictionary based on interface client
        /// </summary>
        /// <returns></returns>
        IDictionary<TKey, TValue> ToDictionary();
    }
}
