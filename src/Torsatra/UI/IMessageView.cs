/*
 * Disposable one-button message view with a title, a message, an OK label, a write-only OK click
 * delegate and ShowWindow.
 */
using System;

namespace Torsatra.UI
{
    public interface IMessageView : IDisposable
    {
        Action OnOkButtonClickDelegate { set; }
        void SetTitle(string text);
        void SetMessage(string text);
        void SetOkButton(string text);
        void ShowWindow();
    }
}
