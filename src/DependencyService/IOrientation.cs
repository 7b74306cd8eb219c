/*
 * Lets shared code turn the screen to landscape or portrait.
 */
namespace SydaBex.DependencyService
{
    public interface IOrientation
    {
        void RotateToLandscape();
        void RotateToPortrait();
    }
}
