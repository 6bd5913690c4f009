/*
 * Implements a popup with one button. The setters fill its texts, ShowWindow activates its object,
 * and the OK button destroys the window before calling OnOkButtonClickDelegate, which may be null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.UI
{
    /// <summary>
    /// Popup with a title, a message and one button. Closing destroys the object.
    /// </summary>
    public class MessageWindow : MonoBehaviour, IMessageView
    {
        [SerializeField] private Text titleText;
        [SerializeField] private Text messageText;
        [SerializeField] private Button okButton;
        [SerializeField] private Text okButtonText;

        public Action OnOkButtonClickDelegate { private get; set; }

        private void Awake()
        {
            // This Awake runs on first activation, so a window created inactive gets its listener
            // when ShowWindow runs.
            okButton.onClick.AddListener(OnOkButtonClick);
        }

        public void SetTitle(string text)
        {
            titleText.text = text;
        }

        public void SetMessage(string text)
        {
            messageText.text = text;
        }

        public void SetOkButton(string text)
        {
            okButtonText.text = text;
        }

        public void ShowWindow()
        {
            gameObject.SetActive(true);
        }

        public void OnOkButtonClick()
        {
            // Destroy is deferred until after the frame's update, so the delegate still sees a
            // live window.
            Dispose();
            OnOkButtonClickDelegate?.Invoke();
        }

        public void Dispose()
        {
            Destroy(gameObject);
        }
    }
}
