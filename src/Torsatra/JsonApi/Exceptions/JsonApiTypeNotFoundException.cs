/*
 * Plain exception that passes its message straight to the base Exception.
 */
using System;

namespace Torsatra.JsonApi.Exceptions
{
	public class JsonApiTypeNotFoundException : Exception
	{
		public JsonApiTypeNotFoundException(string message) : base(message)
		{
		}
	}
}
