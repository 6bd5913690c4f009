/*
 * Implements a popup with two buttons. The setters fill its texts, ShowWindow activates its
 * object, and a click on either button destroys the window and then calls that button's delegate.
 * Both delegates are write-only from outside and may stay null, in which case a click only closes
 * the window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.UI
{
    /// <summary>
    /// Popup with a title, a message and two buttons. Closing destroys the object.
    /// </summary>
    public class DialogWindow : MonoBehaviour, IDialogView
    {
        [SerializeField] private Text titleText;
        [SerializeField] private Text messageText;
        [SerializeField] private Button firstButton;
        [SerializeField] private Text firstButtonText;
        [SerializeField] private Button secondButton;
        [SerializeField] private Text secondButtonText;

        public Action OnFirstButtonClickDelegate { private get; set; }

        public Action OnSecondButtonClickDelegate { private get; set; }

        /// <summary>
        /// Awake runs only when the object first becomes active, so a window created inactive gets
        /// these listeners when ShowWindow activates it.
        /// </summary>
        private void Awake()
        {
            firstButton.onClick.AddListener(OnFirstButtonClick);
            secondButton.onClick.AddListener(OnSecondButtonClick);
        }

        public void SetTitle(string text)
        {
            titleText.text = text;
        }

        public void SetMessage(string text)
        {
            messageText.text = text;
        }

        public void SetFirstButton(string text)
        {
            firstButtonText.text = text;
        }

        public void SetSecondButton(string text)
        {
            secondButtonText.text = text;
        }

        public void ShowWindow()
        {
            gameObject.SetActive(true);
        }

        public void OnFirstButtonClick()
        {
            // Destroy only takes effect after the current frame's update, so the delegate still
            // runs on a live window. Because Dispose comes first, removal is already scheduled
            // even if the delegate throws.
            Dispose();
            OnFirstButtonClickDelegate?.Invoke();
        }

        public void OnSecondButtonClick()
        {
            Dispose();
            OnSecondButtonClickDelegate?.Invoke();
        }

        public void Dispose()
        {
            Destroy(gameObject);
        }
    }
}
