/*
 * Describes one page of image search results as plain fields, each tagged with the JSON key it is
 * read from through JsonApiAttribute. The outer class holds the result counts and the list of
 * hits, and the nested ImageHit holds one image's links, pixel sizes, popularity counts and
 * uploader details. Hits keeps each entry as an untyped object, while HitValues is a separate
 * typed list.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Torsatra.JsonApi.Attributes;

namespace Torsatra.Pixabay {
	public class ImageResponse {
		// General
		[PublicAPI, JsonApiAttribute("total")]
		public int Total;
		[PublicAPI, JsonApiAttribute("totalHits")]
		public int TotalHits;
		[PublicAPI, JsonApiAttribute("hits")]
		public List<object> Hits;

		/// <summary>
		/// Starts empty and the field itself can't be reassigned; nothing in this class copies the
		/// entries of Hits into it, so any ImageHit values must be added to this list from outside.
		/// </summary>
		public readonly List<ImageHit> HitValues = new List<ImageHit>();

		public class ImageHit {
			[PublicAPI, JsonApiAttribute("id")]
			public int Id;

			[PublicAPI, JsonApiAttribute("pageURL")]
			public string PageUrl;
			
			[PublicAPI, JsonApiAttribute("type")]
			public string ImageType;

			[PublicAPI, JsonApiAttribute("tags")]
			public string Tags;

			// Preview
			[PublicAPI, JsonApiAttribute("previewURL")]
			public string PreviewUrl;

			[PublicAPI, JsonApiAttribute("previewWidth")]
			public int PreviewWidth;

			[PublicAPI, JsonApiAttribute("previewHeight")]
			public int PreviewHeight;

			// WebFormatImage
			[PublicAPI, JsonApiAttribute("webformatURL")]
			public string WebFormatUrl;

			[PublicAPI, JsonApiAttribute("webformatWidth")]
			public int WebFormatWidth;

			[PublicAPI, JsonApiAttribute("webformatHeight")]
			public int WebFormatHeight;

			// Large image
			[PublicAPI, JsonApiAttribute("largeImageURL")]
			public string LargeImageUrl;

			// FullHDImage
			[PublicAPI, JsonApiAttribute("fullHDURL")]
			public string FullHdUrl;

			// Vector image
			[PublicAPI, JsonApiAttribute("vectorURL")]
			public string VectorUrl;

			// Image with maximum size
			[PublicAPI, JsonApiAttribute("imageURL")]
			public string ImageUrl;

			[PublicAPI, JsonApiAttribute("imageWidth")]
			public int ImageWidth;

			[PublicAPI, JsonApiAttribute("imageHeight")]
			public int ImageHeight;

			/// <summary>
			/// Declared as long rather than int, unlike the pixel sizes, so a value above int's
			/// limit of 2,147,483,647 still fits.
			/// </summary>
			[PublicAPI, JsonApiAttribute("imageSize")]
			public long ImageSize;

			// Popularity
			[PublicAPI, JsonApiAttribute("views")]
			public int Views;

			[PublicAPI, JsonApiAttribute("downloads")]
			public int Downloads;

			[PublicAPI, JsonApiAttribute("favorites")]
			public int Favorites;
		
			[PublicAPI, JsonApiAttribute("likes")]
			public int Likes;

			[PublicAPI, JsonApiAttribute("comments")]
			public int Comments;
		
			// Author
			[PublicAPI, JsonApiAttribute("user_id")]
			public int UserId;

			[PublicAPI, JsonApiAttribute("user")]
			public string User;
		
			[PublicAPI, JsonApiAttribute("userImageURL")]
			public string UserImageUrl;
		}
	}
}
