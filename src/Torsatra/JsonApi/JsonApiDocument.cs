/*
 * Holds the three top-level sections of a parsed document and enforces the JSON API rules on them
 * in its constructor: at least one of data, errors or meta must be present, and data and errors
 * must never both be present. The properties are set only there, so the instance does not change
 * afterwards.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Torsatra.JsonApi.Exceptions;


namespace Torsatra.JsonApi
{
	public class JsonApiDocument
	{
		public JsonApiDocument(
								[CanBeNull] IList<JsonApiResource> data,
								[CanBeNull] IList<JsonApiError> errors,
								[CanBeNull] IDictionary<string, object> meta)
		{
			if (data == null && errors == null && meta == null)
			{
				throw new JsonApiInvalidDataException("The document MUST contain at least 'data', 'errors', or 'meta'");
			}
			// An empty data list still counts as present, so it conflicts with any errors list.
			if (data != null && errors != null)
			{
				throw new JsonApiInvalidDataException("The members data and errors MUST NOT coexist in the same document.");
			}
			Data = data;
			Errors = errors;
			Meta = meta;
		}

		/// <summary>
		/// Actual requested data.
		/// Might be null in case of empty data in success response or in case of error response.
		/// </summary>
		[CanBeNull]
		public IList<JsonApiResource> Data
		{
			get;
			private set;
		}
		/// <summary>
		/// Requested data error, if any.
		/// Key/value collection of error explanations.
		/// Null if Data is not null;
		/// </summary>
		[CanBeNull]
		public IList<JsonApiError> Errors
		{
			get;
			private set;
		}
		/// <summary>
		/// Other document-related unparsed metadata.
		/// </summary>
		[CanBeNull]
		public IDictionary<string, object> Meta
		{
			get;
			private set;
		}
	}
}
