/*
 * Plain exception that passes its message straight to the base Exception.
 */
using System;

namespace Torsatra.JsonApi.Exceptions
{
	public class JsonApiInvalidDataException : Exception
	{
		public JsonApiInvalidDataException(string message) : base(message)
		{
		}
	}
}
