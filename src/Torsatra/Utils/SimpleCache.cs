/*
 * Keeps string-keyed objects in memory with no eviction, so an entry stays until Remove is called.
 */
using System.Collections.Generic;

namespace Torsatra.Utils
{
	/// <summary>
	/// Keeps values by key in memory; Put overwrites.
	/// </summary>
	public class SimpleCache
	{
		private readonly Dictionary<string, object> items = new Dictionary<string, object>();

		public bool Contains(string key)
		{
			return items.ContainsKey(key);
		}

		public void Put(string key, object value)
		{
			items[key] = value;
		}

		public void Remove(string key)
		{
			items.Remove(key);
		}

		public object Get(string key)
		{
			object value;
			// A missing key and a stored null both give null; Contains tells the two apart.
			return items.TryGetValue(key, out value) ? value : null;
		}
	}
}
