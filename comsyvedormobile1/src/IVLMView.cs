/*
 * Contract for views that expose a model and handle hardware back presses.
 */
namespace com.syvedor.mobile1
{
    public interface IVLMView
    {
        MobileBullet.ModelBase Model { get; }
        void HandleHWBackButtonPressed();
    }
}
