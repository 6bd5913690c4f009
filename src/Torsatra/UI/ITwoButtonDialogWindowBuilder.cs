/*
 * Extends the dialog builder with a label and an optional action for the button at a given index,
 * returning itself for chaining.
 */
using System;

namespace Torsatra.UI
{
    public interface ITwoButtonDialogWindowBuilder : IDialogWindowConstructor
    {
        ITwoButtonDialogWindowBuilder SetButtonData(int index, string name, Action action = null);
    }
}
