/*
 * Labels one download option button and binds its click to the given callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.Pixabay
{
    internal class CellContextOption : MonoBehaviour, ICellContextOption
    {
        [SerializeField] private Button button;
        [SerializeField] private Text nameLabel;

        public void Set(string optionName, Action callback)
        {
            nameLabel.text = optionName;
            // Earlier listeners are cleared because CellContext reuses options.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => callback());
        }
    }
}
