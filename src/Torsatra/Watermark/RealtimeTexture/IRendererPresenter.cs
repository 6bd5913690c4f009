/*
 * Presenter contract with a single ViewDidLoad entry point.
 */
namespace Torsatra.Watermark.RealtimeTexture
{
    public interface IRendererPresenter
    {
        void ViewDidLoad();
    }
}
