/*
 * Wraps the exception behind a failed search together with the argument of that search, so a
 * handler can see which query failed; the shorter constructor uses a fixed message.
 */
using System;
using JetBrains.Annotations;

namespace Torsatra.Pixabay {
	public class PixabaySearchException : Exception {
		
		public PixabaySearchException([NotNull] ISearchArgument searchArgument, Exception exception)
			: base("Failed to process search request", exception) {
			SearchArgument = searchArgument;
		}

		public PixabaySearchException([NotNull] ISearchArgument searchArgument, string message, Exception exception)
			: base(message, exception) {
			SearchArgument = searchArgument;
		}

		public ISearchArgument SearchArgument { get; private set; }
	}
}
