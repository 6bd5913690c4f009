// Stand-in for SFB.StandaloneFileBrowser (native file dialogs): each panel returns the next answer queued by the host or a test; none queued is a cancel.
using System.Collections.Generic;
using System.Linq;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public static class StandaloneFileBrowser
    {
        private static readonly Queue<string[]> answers = new Queue<string[]>();

        /// <summary>
        /// Stand-in only: the answer of the next panel. An open panel returns the paths (the first
        /// one unless multiselect); a save panel returns the first path. No paths is a cancel.
        /// </summary>
        public static void QueueAnswer(params string[] paths) => answers.Enqueue(paths ?? new string[0]);

        /// <summary>The chosen paths; an empty array when cancelled.</summary>
        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            var paths = NextAnswer();
            return multiselect ? paths : paths.Take(1).ToArray();
        }

        /// <summary>The chosen path; an empty string when cancelled.</summary>
        public static string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions) =>
            NextAnswer().FirstOrDefault() ?? string.Empty;

        private static string[] NextAnswer() => answers.Count > 0 ? answers.Dequeue() : new string[0];
    }
}
