/*
 * Image search filter that turns its settings into the query pairs Search sends. Clone is a
 * shallow copy, which is enough because every property is a string, int or bool.
 */
using System.Collections.Generic;

namespace Torsatra.Pixabay {
	public class SearchImageFilter : SearchFilter {
		
		public string TypeOfImage { get; set; }
		public string Orientation { get; set; }
		public string Colors { get; set; }

		public override object Clone() => MemberwiseClone();

		public override IDictionary<string, string> ToDictionary() {
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("lang", Language);
			dictionary.Add("image_type", TypeOfImage);
			dictionary.Add("orientation", Orientation);
			dictionary.Add("category", Category);
			// Sizes are sent even when 0, as "min_width=0".
			dictionary.Add("min_width", MinimalWidth.ToString());
			dictionary.Add("min_height", MinimalHeight.ToString());
			// The manager's default filter never sets Colors, so it is added as null and
			// PrepareRequest turns it into an empty "colors=" pair.
			dictionary.Add("colors", Colors);
			// The service reads "true" or "false" in lower case, which bool.ToString does not give.
			dictionary.Add("editors_choice", EditorsChoice ? "true" : "false");
			dictionary.Add("safesearch", IsSafeSearch ? "true" : "false");
			dictionary.Add("order", SortOrder);

			return dictionary;
		}
	}
}
