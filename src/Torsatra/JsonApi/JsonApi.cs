/*
 * Turns JSON text into JsonApiDocument objects, and uses reflection to copy JSON members onto
 * plain objects. ParseDocument deserializes with MiniJSON and sends data to ParsePrimaryData and
 * ParseResource, and errors to ParseErrors; both paths end in ParseAttributes, which is public so
 * other code can fill any object from a dictionary. Each resource's type string is looked up in
 * Bindings, and the matching type is created through its parameterless constructor.
 * ParseSingleAttribute then tries explicit mappings before a name-based fallback, and ConvertValue
 * coerces each value to the member's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using Torsatra.JsonApi.Attributes;
using Torsatra.JsonApi.Exceptions;

namespace Torsatra.JsonApi
{
	public static class JsonApi
	{
		private const string INVALID_JSON_OBJECT =
			"Invalid json object.";
		private const string NOT_JSON =
			"Failed to parse a string as a json.";
		private const string INVALID_ERROR_OBJECT =
			"Error objects MUST be returned as an array keyed by errors in the top level of a JSON API document.";
		private const string NOT_ERROR_OBJECT =
            "The entity must be an error object.";
		private const string NOT_RESOURCE_OBJECT =
			"Data must be a valid a resource object.";
		private const string TYPE_IS_MISSING =
			"A resource object MUST contain 'type'.";
		private const string LACK_OF_BINDINGS =
			"No binding for 'name' was found.";
		private const string INVALID_ATTRIBUTE_OBJECT =
			"The value of the attributes key MUST be an object (an attributes object).";
		/// <summary>
		/// Cache behind Bindings: null until the first read, then reused for the rest of the
		/// process.
		/// </summary>
		private static IDictionary<string, Type> bindings;
		/// <summary>
		/// A map of JSON object type names and native runtime type.
		/// </summary>
		private static IDictionary<string, Type> Bindings
		{
			get
			{
				if (bindings != null)
				{
					return bindings;
				}
				var returned = new Dictionary<string, Type>();
				var jsonApiResourceType = typeof(JsonApiTypeAttribute);
				// Scans only the assemblies loaded at the first read, so types from assemblies
				// loaded later never enter the map. When two types claim the same TypeName, the
				// one visited later overwrites the earlier.
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					foreach (var type in assembly.GetTypes())
					{
						// Inherited attributes are ignored, so a subclass needs its own
						// JsonApiTypeAttribute to be bound.
						var attributes = (JsonApiTypeAttribute[])type.GetCustomAttributes(jsonApiResourceType, false);
						foreach (var attribute in attributes)
						{
							returned[attribute.TypeName] = type;
						}
					}
				}
				bindings = returned;

				return bindings;
			}
		}


		public static JsonApiDocument ParseDocument([NotNull] string json)
		{
			// Whitespace-only input trims to empty and is rejected before parsing.
			json = json.Trim();
			if (json.Length == 0)
			{
				throw new JsonApiInvalidDataException(INVALID_JSON_OBJECT);
			}

			// A top-level array, a scalar or unparseable text all fail here, because only a JSON
			// object is accepted.
			if (!(MiniJSON.Json.Deserialize(json) is IDictionary<string, object>))
			{
				throw new JsonApiInvalidDataException(NOT_JSON);
			}

			var document = (IDictionary<string, object>)MiniJSON.Json.Deserialize(json);

			// Each section stays null when its key is absent; JsonApiDocument then rejects a
			// document with none of the three, or with both data and errors.
			IList<JsonApiResource> data = null;
			if (document.ContainsKey("data"))
			{
				data = ParsePrimaryData(document["data"]);
			}

			IList<JsonApiError> errors = null;
			if (document.ContainsKey("errors"))
			{
				if (!(document["errors"] is IList<object>))
				{
					throw new JsonApiInvalidDataException(INVALID_ERROR_OBJECT);
				}

				errors = ParseErrors((IList<object>)document["errors"]);
			}

			IDictionary<string, object> meta = null;
			if (document.ContainsKey("meta"))
			{
				// A meta value that is not an object becomes null rather than being rejected.
				meta = document["meta"] as IDictionary<string, object>;
			}

			return new JsonApiDocument(data, errors, meta);
		}

		private static IList<JsonApiResource> ParsePrimaryData([CanBeNull] object data)
		{
			var returned = new List<JsonApiResource>();
			// Explicit null data yields an empty, non-null list, so JsonApiDocument counts it as
			// present data.
			if (data == null)
			{
				return returned;
			}

			// Otherwise assume array.
			var dataList = data as IList<object>;
			// A single object becomes a one-element list; in an array, every element must be an
			// object or ParseResource throws.
			if (dataList == null)
			{
				returned.Add(ParseResource(data));
			}
			else
			{
				returned.AddRange(dataList.Select(ParseResource));
			}

			return returned;
		}

		private static IList<JsonApiError> ParseErrors([NotNull] IEnumerable<object> errors)
		{
			var returned = new List<JsonApiError>();
			foreach (var error in errors)
			{
				var errorDict = error as IDictionary<string, object>;
				if (errorDict == null)
				{
					throw new JsonApiInvalidDataException(NOT_ERROR_OBJECT);
				}

				var entity = new JsonApiError();
				// JsonApiError has no mapping attributes, so members such as title or status reach
				// its private fields through the name-based fallback, and unknown members are
				// ignored.
				ParseAttributes(errorDict, entity, entity.GetType());

				returned.Add(entity);
			}

			return returned;
		}

		private static JsonApiResource ParseResource([NotNull] object data)
		{
			var document = data as IDictionary<string, object>;
			if (document != null)
			{
				return ParseResource(document);
			}

			throw new JsonApiInvalidDataException(NOT_RESOURCE_OBJECT);
		}

		private static JsonApiResource ParseResource([NotNull] IDictionary<string, object> data)
		{
			// A missing or non-string type is rejected, while a non-string id quietly becomes
			// null.
			var type = data.ContainsKey("type")
				? data["type"] as string
				: null;

			if (type == null)
			{
				throw new JsonApiInvalidDataException(TYPE_IS_MISSING);
			}

			var nativeType = GetType(type);
			var returned = Activator.CreateInstance(GetType(type));

			if (data.ContainsKey("attributes"))
			{
				// An attributes member that is not an object turns null here, and ParseAttributes
				// then rejects it.
				ParseAttributes(data["attributes"] as IDictionary<string, object>, returned, nativeType);
			}
			string id = data.ContainsKey("id")
				? data["id"] as string
				: null;

			return new JsonApiResource(id, type, returned);
		}

		private static Type GetType([NotNull] string name)
		{
			// An unbound type name throws JsonApiTypeNotFoundException rather than producing a
			// resource.
			if (!Bindings.ContainsKey(name))
			{
				throw new JsonApiTypeNotFoundException(LACK_OF_BINDINGS);
			}

			return Bindings[name];
		}

		public static void ParseAttributes(
			[CanBeNull] IDictionary<string, object> attributes,
			[NotNull] object obj,
			[NotNull] Type type)
		{
			if (attributes == null)
			{
				throw new JsonApiInvalidDataException(INVALID_ATTRIBUTE_OBJECT);
			}

			foreach (var attribute in attributes)
			{
				ParseSingleAttribute(attribute.Key, attribute.Value, obj, type);
			}
		}

		/// <summary>
		/// Fields, including non-public ones, are tried before public properties. The first member
		/// whose JsonApiAttributeAttribute Name matches under that attribute's own Comparison
		/// receives the value, and the search stops; with no match, the name-based lookup runs.
		/// </summary>
		private static void ParseSingleAttribute(
			string name,
			object value,
			[NotNull] object obj,
			Type type)
		{
			// Find fields.
			var fieldInfos =
				type.GetFields(BindingFlags.IgnoreCase | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetField);
			foreach (var field in fieldInfos)
			{
				var mappings = (JsonApiAttributeAttribute[])field.GetCustomAttributes(typeof(JsonApiAttributeAttribute), true);

				// Try to find at least 1 matching mapping.
				var matching = mappings
				.Any(mapping => name.Equals(mapping.Name, mapping.Comparison));

				// If went so far: it's a match.
				if (!matching)
				{
					continue;
				}
				SetValue(value, field, obj);
				return;
			}
			// Find properties.
			var propertyInfos = type.GetProperties(
				BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty);
			foreach (var property in propertyInfos)
			{
				var mappings = (JsonApiAttributeAttribute[])property.GetCustomAttributes(typeof(JsonApiAttributeAttribute), true);

				// Try to find at least 1 matching mapping.
				var matching = mappings.Any(
					mapping => name.Equals(mapping.Name, mapping.Comparison));

				// If went so far: it's a match.
				if (!matching)
				{
					continue;
				}
				SetValue(value, property, obj);
				return;
			}

			ParseLazyAttribute(name, value, obj, type);
		}


		/// <summary>
		/// Tries, in order, a field with the same name ignoring case (e.g. the member title finds
		/// JsonApiError's title field), then a non-public field with an underscore prefix, then a
		/// writable public property. A member with no counterpart is skipped without error.
		/// </summary>
		private static void ParseLazyAttribute(
			string name,
			object value,
			[NotNull] object obj,
			Type type)
		{
			// Find field for every attribute not targeted.
		    var fieldInfo = type.GetField(name, BindingFlags.IgnoreCase | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetField) ??
		                    type.GetField("_" + name, BindingFlags.IgnoreCase | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetField);

			if (fieldInfo != null)
			{
				SetValue(value, fieldInfo, obj);
			}
			else
			{
                // For not targeted attributes. Find property.
			    var propertyInfo = type.GetProperty(
			        name, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty);

                if (propertyInfo == null || !propertyInfo.CanWrite) return;

                SetValue(value, propertyInfo, obj);
            }
		}
		
		/// <summary>
		/// A JsonApiConverterAttribute on the member overrides every other rule. Enum members
		/// accept strings case-insensitively, and an empty string gives the enum's zero value. All
		/// other values go through Convert.ChangeType, so null into a value type throws, as does an
		/// integer too large for an int member.
		/// </summary>
		private static object ConvertValue(
						object value,
						[NotNull] MemberInfo memberInfo,
						[NotNull] Type type)
		{
			var converter = memberInfo.GetCustomAttributes(typeof(JsonApiConverterAttribute), true).FirstOrDefault();
			if (converter != null) {
				// Always trust the custom converter.
				return ((JsonApiConverterAttribute)converter).ChangeType(value, type);
			} else if (type.IsEnum && value is string) {
				string strVal = (string)value;
				return string.IsNullOrEmpty(strVal) ? Activator.CreateInstance(type) : Enum.Parse(type, strVal, true);
			} else {
				return Convert.ChangeType(value, type);
			}
		}

		/// <summary>
		/// Both overloads convert to the member's declared type before assigning, and conversion
		/// exceptions propagate out of ParseAttributes.
		/// </summary>
		private static void SetValue(
			object value,
			[NotNull] FieldInfo fieldInfo,
			object obj)
		{
			object convertedValue = ConvertValue(value, fieldInfo, fieldInfo.FieldType);
			fieldInfo.SetValue(obj, convertedValue);
		}

		private static void SetValue(
			object value,
			[NotNull] PropertyInfo propertyInfo,
			object obj)
		{
		    var convertedValue = ConvertValue(value, propertyInfo, propertyInfo.PropertyType);
			propertyInfo.SetValue(obj, convertedValue, null);
		}
	}
}
