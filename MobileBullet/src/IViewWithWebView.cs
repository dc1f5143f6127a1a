/*
 * Extends IView with a scroll position given as a Vector2.
 */
using Peltadex.Mobile;

namespace MobileBullet
{
    public interface IViewWithWebView:IView
    {
        Vector2 ScrollPosition { get; }
    }
}
