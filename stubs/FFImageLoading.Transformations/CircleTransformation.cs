// Stand-in for FFImageLoading.Transformations, which no registry here serves: the circle crop the
// app's XAML names; the platform applies it.
namespace FFImageLoading.Transformations
{
    public class CircleTransformation : FFImageLoading.Work.ITransformation
    {
        public string Key => "CircleTransformation";
    }
}
