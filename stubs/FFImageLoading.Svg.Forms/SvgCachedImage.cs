// Stand-in for FFImageLoading.Svg.Forms, which no registry here serves: an image view for SVG
// sources; drawing is the platform's.
namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : FFImageLoading.Forms.CachedImage
    {
    }
}
