/*
 * Exception that wraps an optional JsonApiError and takes its message from that error.
 */
using System;
using JetBrains.Annotations;

namespace Torsatra.JsonApi.Exceptions
{
	public class JsonApiErrorException : Exception
	{
		private const string UNKNOWN = "Unknown error.";

		public JsonApiErrorException([CanBeNull] JsonApiError error, [CanBeNull] Exception innerException)
			: base(GetErrorMessage(error), innerException)
		{
			Error = error;
		}

		[CanBeNull]
		public JsonApiError Error { get; private set; }

		/// <summary>
		/// Picks Title, then Detail, then "Unknown error."; a null error gives "Unknown error.",
		/// and an error with only Detail gives that detail. An empty Title still wins, since only
		/// null falls through.
		/// </summary>
		private static string GetErrorMessage([CanBeNull] JsonApiError error)
		{
			return error?.Title ?? error?.Detail ?? UNKNOWN;
		}
	}
}
