/*
 * Read-only error entry whose private fields are filled by reflection in JsonApi.ParseErrors,
 * matched by name ignoring case, and exposed through getters; fields whose members are absent from
 * the JSON stay null.
 */
using JetBrains.Annotations;


namespace Torsatra.JsonApi
{
	public class JsonApiError
	{
		[UsedImplicitly]
		private string code;

		[UsedImplicitly]
		private string detail;

		[UsedImplicitly]
		private string id;

		[UsedImplicitly]
		private string status;

		[UsedImplicitly]
		private string title;

		public string Id
		{
			get
			{
				return id;
			}
		}

		public string Status
		{
			get
			{
				return status;
			}
		}

		public string Code
		{
			get
			{
				return code;
			}
		}

		public string Title
		{
			get
			{
				return title;
			}
		}

		public string Detail
		{
			get
			{
				return detail;
			}
		}
	}
}
