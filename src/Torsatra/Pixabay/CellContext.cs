/*
 * Shows one option per download and reuses option objects across calls. Existing options are
 * relabelled, missing ones are cloned from optionTemplate under content, and extras are destroyed.
 * Clicking option i calls the action with i.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Torsatra.Pixabay
{
    internal class CellContext : MonoBehaviour, ICellContext
    {
        [SerializeField] private RectTransform content;
        [SerializeField] private GameObject optionTemplate;

        private readonly List<GameObject> options = new List<GameObject>();

        public void Set(IEnumerable<IDownloadData> downloadOptions, Action<int> action)
        {
            // Enumerates the sequence once so that it can be indexed and counted.
            var downloads = downloadOptions.ToArray();

            int downloadIndex = 0;
            for (; downloadIndex < downloads.Length; downloadIndex++)
            {
                // Each iteration gets its own copy. Without it, every lambda would capture
                // downloadIndex, which is shared across iterations and ends at downloads.Length.
                int optionIndex = downloadIndex;
                if (options.Count > downloadIndex)
                {
                    ICellContextOption element = options[downloadIndex].GetComponent<ICellContextOption>();
                    element.Set(downloads[downloadIndex].Name, () => action(optionIndex));
                }
                else
                {
                    // New copies stay in the list, so later calls relabel them instead of cloning
                    // again.
                    var copy = Instantiate(optionTemplate, content, false);
                    copy.SetActive(true);
                    ICellContextOption element = copy.GetComponent<ICellContextOption>();
                    options.Add(copy);

                    element.Set(downloads[downloadIndex].Name, () => action(optionIndex));
                }
            }

            if (downloads.Length >= options.Count)
            {
                return;
            }

            // Continues from downloads.Length. E.g. 2 downloads and 5 options destroy options 2 to 4,
            // then remove those 3 entries.
            for (; downloadIndex < options.Count; downloadIndex++)
            {
                Destroy(options[downloadIndex]);
            }

            options.RemoveRange(downloads.Length, options.Count - downloads.Length);
        }
    }
}
