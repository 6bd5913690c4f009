/*
 * Builds popup windows through builders. A factory method returns a builder, the caller sets the
 * title, message and button data on it, and Show builds the window. Show creates a new hidden
 * GameObject, adds the window component, copies the builder's data into it and only then activates
 * it. It returns the window as an IDisposable whose Dispose destroys the window. A builder keeps
 * its data after Show, so every Show call creates a separate window.
 */
using System;
using System.Linq;
using Torsatra.Pixabay;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Torsatra.UI
{
    /// <summary>
    /// Builds popup windows. Show creates the window with the given texts and buttons; a button
    /// runs its action, if any, and closes the window.
    /// </summary>
    public static class PopupMessageDialog
    {
        public static IOneDialogButtonDialogMessageBuilder ConstructOneButtonDialogWindow()
        {
            return new OneButtonBuilder();
        }

        public static ITwoButtonDialogWindowBuilder ConstructTwoButtonDialogWindow()
        {
            return new TwoButtonBuilder();
        }

        /// <summary>
        /// apiKey is handed to the window through SetApiKey. onDefine becomes the window's define
        /// handler and onCancel its second-button handler.
        /// </summary>
        public static IDialogWindowConstructor ConstructPixabayEnterKeyDialog(string apiKey, Action<string> onDefine, Action onCancel)
        {
            return new EnterKeyBuilder(apiKey, onDefine, onCancel);
        }

        /// <summary>
        /// The window is created hidden; ShowWindow activates it.
        /// </summary>
        private static T CreateWindow<T>() where T : Component
        {
            // Creating the object inactive delays the component's Awake until ShowWindow activates
            // it, so every setter and delegate is applied before Awake runs.
            GameObject window = new GameObject(typeof(T).Name);
            window.SetActive(false);
            return window.AddComponent<T>();
        }

        /// <summary>
        /// A text on the window reading the label, and a button on it that runs the handler.
        /// </summary>
        private static void AddButton(Component window, string label, UnityAction click)
        {
            Text text = new GameObject(label).AddComponent<Text>();
            // With worldPositionStays false, the new text keeps its local transform under the
            // window rather than its world position.
            text.transform.SetParent(window.transform, false);
            text.text = label;
            // The Button is placed on the Text's own object, so the text is the visible, clickable
            // part of the button.
            text.gameObject.AddComponent<Button>().onClick.AddListener(click);
        }

        private abstract class Builder : IDialogWindowConstructor
        {
            /// <summary>
            /// Both default to empty strings, so a window built without SetTitle or SetMessage gets
            /// empty texts rather than null.
            /// </summary>
            protected string title = string.Empty;
            protected string message = string.Empty;

            /// <summary>
            /// Returns the same builder, so calls can be chained.
            /// </summary>
            public IDialogWindowConstructor SetTitle(string text)
            {
                title = text;
                return this;
            }

            public IDialogWindowConstructor SetMessage(string text)
            {
                message = text;
                return this;
            }

            public abstract IDisposable Show();
        }

        private class OneButtonBuilder : Builder, IOneDialogButtonDialogMessageBuilder
        {
            /// <summary>
            /// Without SetButtonData, the window gets an OK button whose click only closes it.
            /// </summary>
            private string buttonName = "OK";
            private Action buttonAction;

            /// <summary>
            /// Each call replaces both the name and the action, so a call without an action clears
            /// an action set earlier.
            /// </summary>
            public IOneDialogButtonDialogMessageBuilder SetButtonData(string name, Action action = null)
            {
                buttonName = name;
                buttonAction = action;
                return this;
            }

            public override IDisposable Show()
            {
                IMessageView view = CreateWindow<MessageWindow>();
                view.SetTitle(title);
                view.SetMessage(message);
                view.SetOkButton(buttonName);
                view.OnOkButtonClickDelegate = buttonAction;
                view.ShowWindow();
                // The caller can dispose this to close the window from code, without a click.
                return view;
            }
        }

        private class TwoButtonBuilder : Builder, ITwoButtonDialogWindowBuilder
        {
            /// <summary>
            /// Index 0 is the first button and index 1 the second; the defaults are OK and Cancel,
            /// with no actions.
            /// </summary>
            private readonly string[] buttonNames = { "OK", "Cancel" };
            private readonly Action[] buttonActions = new Action[2];

            /// <summary>
            /// An index other than 0 or 1 throws IndexOutOfRangeException.
            /// </summary>
            public ITwoButtonDialogWindowBuilder SetButtonData(int index, string name, Action action = null)
            {
                buttonNames[index] = name;
                buttonActions[index] = action;
                return this;
            }

            public override IDisposable Show()
            {
                IDialogView view = CreateWindow<DialogWindow>();
                view.SetTitle(title);
                view.SetMessage(message);
                view.SetFirstButton(buttonNames[0]);
                view.SetSecondButton(buttonNames[1]);
                view.OnFirstButtonClickDelegate = buttonActions[0];
                view.OnSecondButtonClickDelegate = buttonActions[1];
                view.ShowWindow();
                return view;
            }
        }

        private class EnterKeyBuilder : Builder
        {
            private readonly string apiKey;
            private readonly Action<string> onDefine;
            private readonly Action onCancel;

            public EnterKeyBuilder(string apiKey, Action<string> onDefine, Action onCancel)
            {
                this.apiKey = apiKey;
                this.onDefine = onDefine;
                this.onCancel = onCancel;
            }

            public override IDisposable Show()
            {
                PixabayEnterKeyDialogWindow view = CreateWindow<PixabayEnterKeyDialogWindow>();
                view.SetApiKey(apiKey);
                view.OnDefineButtonClickDelegate = onDefine;
                view.OnSecondButtonClickDelegate = onCancel;
                // The window has handlers but no buttons: OK and Cancel are added, and its link
                // text, which ShowWindow fills with the key page's address, becomes the link button.
                AddButton(view, "OK", view.OnFirstButtonClick);
                AddButton(view, "Cancel", view.OnSecondButtonClick);
                // includeInactive must be true because the window is still inactive here. First
                // throws InvalidOperationException when no child Text has that name.
                view.GetComponentsInChildren<Text>(true).First(text => text.name == "linkButtonText").gameObject.AddComponent<Button>().onClick.AddListener(view.OnApiKeyLinkClick);
                view.ShowWindow();
                return view;
            }
        }
    }
}
