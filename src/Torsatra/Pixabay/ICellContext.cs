/*
 * Contracts that attach callbacks to a non-null set of download options or to one named option.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Torsatra.Pixabay
{
    interface ICellContext
    {
        void Set([NotNull] IEnumerable<IDownloadData> downloadOptions, Action<int> action);
    }

    interface ICellContextOption
    {
        void Set(string optionName, Action callback);
    }
}
