/*
 * Key-entry view that can be given a key and takes a string callback for its define button.
 */
using System;
using UnityEngine.UI;

namespace Torsatra.Pixabay
{
    public interface IEnterKeyDialogView
    {
        Action<string> OnDefineButtonClickDelegate { set; }
        void SetApiKey(string key);
    }
}
