/*
 * Lets callers catch a failed search caused by a rejected or absent API key apart from other
 * search failures; the shorter constructor supplies a fixed message.
 */
using System;
using JetBrains.Annotations;

namespace Torsatra.Pixabay {
	public class InvalidKeySearchException : PixabaySearchException {
		
		public InvalidKeySearchException([NotNull] ISearchArgument searchArgument, Exception exception)
			: base(searchArgument, "Invalid or missing API key", exception) { }

		public InvalidKeySearchException([NotNull] ISearchArgument searchArgument, string message, Exception exception)
			: base(searchArgument, message, exception) { }
	}
}
