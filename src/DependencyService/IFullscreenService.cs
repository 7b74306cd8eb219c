/*
 * Lets shared code enter, leave and query the platform's fullscreen mode.
 */
namespace SydaBex.DependencyService
{
    public interface IFullscreenService
    {
        void EnterFullscreen();
        void ExitFullscreen();
        bool IsFullscreen();
    }
}
