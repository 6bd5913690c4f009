/*
 * Central search service, created on first access. It keeps the API key in PlayerPrefs, holds the
 * current image filter, builds search URLs and publishes results through a shared subject. Search
 * sorts the argument's pairs into a query string and uses a hash of the full URL as a cache key,
 * so repeating a search replays the stored result. Each search gets a rising index, and results
 * with an index not above the highest one already passed on are dropped. A failed request closes
 * the current subject with a converted exception and installs a fresh one.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Torsatra.Utils;
using UniRx;
using UnityEngine;
using Object = System.Object;

namespace Torsatra.Pixabay {
	public class PixabayManager {
		private const string API_URL = "https://pixabay.com/api/?";
		private const string API_VIDEO_URL = "https://pixabay.com/api/videos/?";

		public const string API_KEY_LINK = "https://pixabay.com/api/docs/#api_key";
		public const string LOGIN_LINK = "https://pixabay.com/accounts/login/";

		private const int QUERY_LENGTH_LIMIT = 100;
		private const string ITEM_PER_PAGE = "200";	// Store it as string so it can be send directly to server

		#region Saves
		private const string API_KEY_SAVE_NAME = "pixabay-key";
		#endregion

		private static PixabayManager singleton;

		/// <summary>
		/// Keyed by the SHA-256 hash of the full request URL; holds either a pending request or a
		/// replay of its finished result.
		/// </summary>
		private readonly SimpleCache cache;

		private readonly ReactiveProperty<IDictionarable<string, string>> imageFilter;
		private readonly ReactiveProperty<string> ApiKey;

		#region Filter collections
		/// <summary>
		/// Keys are the labels offered to the user and values are what goes into the query; "any"
		/// maps to the empty string, the same value the default filter uses for Category.
		/// </summary>
		public readonly Dictionary<string, string> CategoryCollection = new Dictionary<string, string> {
			{"any", string.Empty},
			{"fashion", "fashion"},
			{"nature", "nature"},
			{"backgrounds", "backgrounds"},
			{"science", "science"},
			{"education", "education"},
			{"people", "people"},
			{"feelings", "feelings"},
			{"religion", "religion"},
			{"health", "health"},
			{"places", "places"},
			{"animals", "animals"},
			{"industry", "industry"},
			{"food", "food"},
			{"computer", "computer"},
			{"sports", "sports"},
			{"transportation", "transportation"},
			{"travel", "travel"},
			{"buildings", "buildings"},
			{"business", "business"},
			{"music", "music"},
		};

		public readonly Dictionary<string, string> ImageOrientationCollection = new Dictionary<string, string> {
			{"all", "all"},
			{"horizontal", "horizontal"},
			{"vertical", "vertical"},
		};

		public readonly Dictionary<string, string> ImageTypeCollection = new Dictionary<string, string> {
			{"all", "all"},
			{"photo", "photo"},
			{"illustration", "illustration"},
			{"vector", "vector"},
		};

		public readonly Dictionary<string, string> LanguageCollection = new Dictionary<string, string> {
			{"English", "en"},
			{"Czech", "cs"},
			{"Danish", "da"},
			{"German", "de"},
			{"Spanish", "es"},
			{"French", "fr"},
			{"Indonesian", "id"},
			{"Italian", "it"},
			{"Hungarian", "hu"},
			{"Dutch", "nl"},
			{"Norwegian", "no"},
			{"Polish", "pl"},
			{"Portuguese", "pt"},
			{"Romanian", "ro"},
			{"Slovak", "sk"},
			{"Finnish", "fi"},
			{"Swedish", "sv"},
			{"Turkish", "tr"},
			{"Vietnamese", "vi"},
			{"Thai", "th"},
			{"Bulgarian", "bg"},
			{"Russian", "ru"},
			{"Greek", "el"},
			{"Japanese", "ja"},
			{"Korean", "ko"},
			{"Chinese", "zh"},
		};

		public readonly Dictionary<string, string> SortOrderCollection = new Dictionary<string, string> {
			{"popular", "popular"},
			{"latest", "latest"},
		};

		public readonly Dictionary<string, string> VideoTypeCollection = new Dictionary<string, string> {
			{"all", "all"},
			{"film", "film"},
			{"animation", "animation"},
		};
		#endregion

		private Subject<SearchImageResult> imageSearchResult;

		/// <summary>
		/// Incremented once per Search call to stamp its result; the cap records the highest stamp
		/// already published.
		/// </summary>
		private uint searchImageIndex;
		private uint searchImageIndexCap;

		private uint searchVideoIndex;
		private uint searchVideoIndexCap;

		public PixabayManager() {
			cache = new SimpleCache();
			
			imageFilter = new ReactiveProperty<IDictionarable<string, string>>(new SearchImageFilter {
				Language = "en",
				TypeOfImage = "all",
				Orientation = "all",
				Category = string.Empty,
				MinimalHeight = 0,
				MinimalWidth = 0,
				EditorsChoice = false,
				IsSafeSearch = false,
				SortOrder = "popular",
			});

			// Starts from the saved key, or from an empty string when none was saved; subscribers
			// get the current value at once.
			ApiKey = new ReactiveProperty<string>(PlayerPrefs.GetString(API_KEY_SAVE_NAME, string.Empty));

			imageSearchResult = new Subject<SearchImageResult>();
		}

		#region Singleton
		public static PixabayManager Singleton => singleton ?? (singleton = new PixabayManager());
		#endregion

		#region Public methods
		public IObservable<string> ApiKeyAsObservable() => ApiKey;

		public IObservable<IEnumerable<ICellData>> SearchImageResultAsObservable() {
			return imageSearchResult
				.Where(result => {
					// Check index of index. It should persist
					uint localIndex = result.Salt;
					// Example: searches 3 and 4 are sent and 4 answers first, raising the cap to
					// 4; when 3 answers, 3 <= 4 and it is dropped.
					if (localIndex <= searchImageIndexCap) {
						return false;
					}
					
					searchImageIndexCap = localIndex;
					return true;
				})
				.Select(result => result.SearchResult);
		}

		public IObservable<IDictionarable<string, string>> ImageFilterAsObservable() => imageFilter;

		/// <summary>
		/// Set and store API key.
		/// </summary>
		/// <param name="apiKey">API string key</param>
		public void DefineApiKey([CanBeNull] string apiKey) {
			// Saved before the property changes, so the key is already stored when subscribers
			// react.
			PlayerPrefs.SetString(API_KEY_SAVE_NAME, apiKey);
			ApiKey.Value = apiKey;
		}
		#endregion

		#region Unity IO methods
		/// <summary>
		/// Sort values in dictionary
		/// </summary>
		/// <returns><c>string</c>, formatted as a query string.</returns>
		/// <param name="dictionary">Dictionary.</param>
		private string PrepareRequest([NotNull] IDictionary<string, string> dictionary) {
			// Sorting makes the string independent of dictionary order, so equal arguments give
			// the same URL and the same cache hash. Example: {q=cat, page=1} becomes
			// "page=1&q=cat". Values are joined as given, so a null value yields "key=".
			string[] arr = new string[dictionary.Count];

			int i = 0;
			foreach (KeyValuePair<string, string> keyPair in dictionary) {
				arr[i++] = $"{keyPair.Key}={keyPair.Value}";
			}
			Array.Sort(arr);
			return string.Join("&", arr);
		}

		public string GetMessageFromException(Exception source) {
			// Returns the server's response text for web request errors, and the plain message for
			// anything else.
			return source is UniRx.WWWErrorException exception ? exception.Text : source.Message;
		}

		public void Search([NotNull] ISearchArgument searchArgument) {
			SearchImageFilter filter = searchArgument.FilterData as SearchImageFilter;
			// Only image filters are handled; any other filter type makes the call return without
			// searching or publishing.
			if (!(filter is SearchImageFilter)) {
				return;
			}
			
			IDictionary<string, string> dictionay = searchArgument.ToDictionary();

			// NOTE: This is because the API does not work without that keys
			dictionay.Add("key", ApiKey.Value);
			// Add throws if the argument's dictionary already carries a "key" or "per_page" entry.
			dictionay.Add("per_page", ITEM_PER_PAGE);
			
			UriBuilder uriBuilder = new UriBuilder(API_URL) {
				Query = PrepareRequest(dictionay),
			};

			string request = uriBuilder.Uri.AbsoluteUri;

			// Taken before the cache lookup, so a cached replay is also stamped as the newest
			// search.
			uint localIndex = ++searchImageIndex;
			string hash = StringUtil.GetStringSha256Hash(request);
			if (!cache.Contains(hash)) {
				Subject<string> subject = new Subject<string>();
				// Subscribing here starts the request at once rather than on first subscription.
				// A failed request leaves the cache, so the same search asks the server again.
				ObservableWWW.Get(request).Subscribe(subject.OnNext, exception => {
					cache.Remove(hash);
					subject.OnError(exception);
				}, subject.OnCompleted);
				IObservable<SearchImageResult> observable = subject
					.Select(result => new SearchImageResult(result, localIndex))
					.Select(result => {
						// After the first reply, the cache entry is swapped for one that replays
						// this result on every later subscription.
						cache.Put(hash, Observable.Defer(() => Observable.Return(result)));
						return result;
					});
				
				cache.Put(hash, observable);
			}

			IObservable<SearchImageResult> cachedSearch = cache.Get(hash) as IObservable<SearchImageResult>;
			// A cached result carries this search's index, so it is not dropped as an older one.
			cachedSearch?.Select(result => new SearchImageResult(result.SearchResult, localIndex)).Subscribe(result => imageSearchResult.OnNext(result),
				exception => {
					// Stop previous subscriptions
					Subject<SearchImageResult> previous = imageSearchResult;
					// Installing the new subject before raising the error ends the earlier
					// subscribers, while anyone who calls SearchImageResultAsObservable afterwards
					// listens to the new one.
					imageSearchResult = new Subject<SearchImageResult>();
                    
					previous.OnError(ConvertException(searchArgument, exception));
				});
		}

		private static Exception ConvertException(ISearchArgument searchArgument, Exception exception) {
			// A web error whose text contains the invalid-key message becomes
			// InvalidKeySearchException, any other web error becomes PixabaySearchException, and
			// other exceptions pass through unchanged.
			Exception handledException = exception;
				
			// I Really don't know why JSON error returned not as JSON :(
			if (exception is UniRx.WWWErrorException wwwError) {
				handledException = !wwwError.Text.Contains("[ERROR 400] Invalid or missing API key (https://pixabay.com/api/docs/).")
					? new PixabaySearchException(searchArgument, exception)
					: new InvalidKeySearchException(searchArgument, exception);
			}

			return handledException;
		}

		public void DefineFilter([NotNull] Object filter) {
			SearchImageFilter imageSearchFilter = filter as SearchImageFilter;
			// Objects that are not SearchImageFilter are ignored, and the current filter is kept.
			if (!(filter is SearchImageFilter)) {
				return;
			}
			
			imageFilter.Value = imageSearchFilter;
		}
		#endregion
	}
}
