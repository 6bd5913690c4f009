using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Torsatra.Pixabay
{
    /// <summary>
    /// Lists one button per download option, reusing existing option objects and destroying the
    /// surplus.
    /// </summary>
    internal class CellContext : MonoBehaviour, ICellContext
    {
        [SerializeField] private RectTransform content;
        [SerializeField] private GameObject optionTemplate;

        private readonly List<GameObject> options = new List<GameObject>();

        public void Set(IEnumerable<IDownloadData> select, Action<int> action)
        {
            // Materialised once so Length is stable and the source is enumerated only once.
            var preview = select.ToArray();

            int previewIndex = 0;
            for (; previewIndex < preview.Length; previewIndex++)
            {
                // Copied per iteration so each callback captures its own index rather than the
                // shared loop variable.
                int optionIndex = previewIndex;
                if (options.Count > previewIndex)
                {
                    ICellContextOption element = options[previewIndex].GetComponent<ICellContextOption>();
                    element.Set(preview[previewIndex].Name, () => action(optionIndex));
                }
                else
                {
                    var copy = Instantiate(optionTemplate, content, false);
                    copy.SetActive(true);
                    ICellContextOption element = copy.GetComponent<ICellContextOption>();
                    options.Add(copy);

                    element.Set(preview[previewIndex].Name, () => action(optionIndex));
                }
            }

            if (preview.Length >= options.Count)
            {
                return;
            }

            // Continues from preview.Length. E.g. 2 previews and 5 options destroy options 2 to 4,
            // then remove those 3 entries.
            for (; previewIndex < options.Count; previewIndex++)
            {
                Destroy(options[previewIndex]);
            }

            options.RemoveRange(preview.Length, options.Count - preview.Length);
        }
    }
}
