/*
 * Bundles one search's text, page number and filter, and flattens them into the key-value pairs
 * sent as the query.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace Torsatra.Pixabay {
	public class SearchArgument : ISearchArgument, IDictionarable<string, string> {
		public SearchArgument([CanBeNull] string query, int page, [NotNull] IDictionarable<string, string> filterData) {
			// Escaped once here, so "red car" becomes "red+car"; PrepareRequest later inserts it
			// as it is.
			Query = WWW.EscapeURL(query);
			Page = page;
			FilterData = filterData;
		}
		
		public string Query { get; private set; }
		public int Page { get; private set; }
		public IDictionarable<string, string> FilterData { get; private set; }

		public IDictionary<string, string> ToDictionary() {
			IDictionary<string, string> dictionary = FilterData.ToDictionary();
			// Add throws if the filter's dictionary already has a "q" or "page" key.
			dictionary.Add("q", Query);
			dictionary.Add("page", Page.ToString());

			return dictionary;
		}
	}
}
