/*
 * Lets shared code ask the platform to shut the app down.
 */
namespace SydaBex.DependencyService
{
    public interface ICloseApplication
    {
        void CloseApp();
    }
}
