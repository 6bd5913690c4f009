/*
 * Pairs one parsed resource object with the id and type string it was read with; the values are
 * fixed at construction.
 */
using JetBrains.Annotations;

namespace Torsatra.JsonApi
{
	public class JsonApiResource
	{
		public JsonApiResource(string id, string type, object resource)
		{
			Id = id;
			Type = type;
			Resource = resource;
		}

		[CanBeNull]
		public string Id
		{
			get;
			private set;
		}
		[NotNull]
		public string Type
		{
			get;
			private set;
		}
		[NotNull]
		public object Resource
		{
			get;
			private set;
		}
	}
}
