using System.Collections.Generic;
using JetBrains.Annotations;
using Torsatra.JsonApi.Attributes;

namespace Torsatra.Pixabay {
	/// <summary>
	/// Body of an image search response. Each field is filled from the JSON name given in its
	/// JsonApi attribute.
	/// </summary>
	public class ImageResponse {
		// General
		[PublicAPI, JsonApi("total")]
		public int Total;
		[PublicAPI, JsonApi("totalHits")]
		public int TotalHits;
		/// <summary>
		/// Hits keeps the decoded entries as untyped objects. The typed ImageHit values go in
		/// HitValues, which starts empty and is not filled by this class.
		/// </summary>
		[PublicAPI, JsonApi("hits")]
		public List<object> Hits;

		/// <summary>
		/// Readonly fixes the list instance only; its contents can still change.
		/// </summary>
		public readonly List<ImageHit> HitValues = new List<ImageHit>();

		/// <summary>
		/// One result entry. The URL fields point to different sizes of the same image.
		/// </summary>
		public class ImageHit {
			[PublicAPI, JsonApi("id")]
			public int Id;

			[PublicAPI, JsonApi("pageURL")]
			public string PageUrl;
			
			[PublicAPI, JsonApi("type")]
			public string ImageType;

			[PublicAPI, JsonApi("tags")]
			public string Tags;

			// Preview
			[PublicAPI, JsonApi("previewURL")]
			public string PreviewUrl;

			[PublicAPI, JsonApi("previewWidth")]
			public int PreviewWidth;

			[PublicAPI, JsonApi("previewHeight")]
			public int PreviewHeight;

			// WebFormatImage
			[PublicAPI, JsonApi("webformatURL")]
			public string WebFormatUrl;

			[PublicAPI, JsonApi("webformatWidth")]
			public int WebFormatWidth;

			[PublicAPI, JsonApi("webformatHeight")]
			public int WebFormatHeight;

			// Large image
			[PublicAPI, JsonApi("largeImageURL")]
			public string LargeImageUrl;

			// FullHDImage
			[PublicAPI, JsonApi("fullHDURL")]
			public string FullHdUrl;

			// Vector image
			[PublicAPI, JsonApi("vectorURL")]
			public string VectorUrl;

			// Image with maximum size
			[PublicAPI, JsonApi("imageURL")]
			public string ImageUrl;

			[PublicAPI, JsonApi("imageWidth")]
			public int ImageWidth;

			[PublicAPI, JsonApi("imageHeight")]
			public int ImageHeight;

			/// <summary>
			/// Long, unlike the other numbers, so sizes beyond the int range fit.
			/// </summary>
			[PublicAPI, JsonApi("imageSize")]
			public long ImageSize;

			// Popularity
			[PublicAPI, JsonApi("views")]
			public int Views;

			[PublicAPI, JsonApi("downloads")]
			public int Downloads;

			[PublicAPI, JsonApi("favorites")]
			public int Favorites;
		
			[PublicAPI, JsonApi("likes")]
			public int Likes;

			[PublicAPI, JsonApi("comments")]
			public int Comments;
		
			// Author
			[PublicAPI, JsonApi("user_id")]
			public int UserId;

			[PublicAPI, JsonApi("user")]
			public string User;
		
			[PublicAPI, JsonApi("userImageURL")]
			public string UserImageUrl;
		}
	}
}
