/*
 * Fluent builder whose setters return the builder for chaining, and whose Show returns an
 * IDisposable.
 */
using System;

namespace Torsatra.UI
{
    public interface IDialogWindowConstructor
    {
        IDialogWindowConstructor SetTitle(string text);
        IDialogWindowConstructor SetMessage(string text);
        IDisposable Show();
    }
}
