/*
 * Extends the dialog builder with one button's label and an optional action, returning itself for
 * chaining.
 */
using System;

namespace Torsatra.UI
{
    public interface IOneDialogButtonDialogMessageBuilder : IDialogWindowConstructor
    {
        IOneDialogButtonDialogMessageBuilder SetButtonData(string name, Action action = null);
    }
}
