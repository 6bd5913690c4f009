/*
 * Contract for objects whose window can be shown or hidden on request.
 */
namespace Torsatra
{
    public interface IWindowHidden
    {
        void ShowWindow();

        void HideWindow();
    }
}
