/*
 * Filter view exposing its current filter as a cloneable value, along with its view model.
 */
using System;

namespace Torsatra.Pixabay
{
    public interface IFilterView
    {
        ICloneable Filter { get; }
        IFilterViewModel ViewModel { get; }
    }
}
