// Stand-in for FFImageLoading.Forms, which no registry here serves: an image view with the
// bindable properties the app's XAML sets; loading and caching are the platform's.
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    public enum LoadingPriority
    {
        Lowest,
        Low,
        Normal,
        High,
        Highest
    }

    /// <summary>
    /// A change applied to an image after it is loaded.
    /// </summary>
    public interface ITransformation
    {
        string Key { get; }
    }
}

namespace FFImageLoading.Forms
{
    using FFImageLoading.Work;

    /// <summary>
    /// This stub draws and loads nothing, and it lacks the real CachedImage's events such as
    /// Success, Error and Finish.
    /// </summary>
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage));

        public static readonly BindableProperty LoadingPlaceholderProperty =
            BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));

        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

        public static readonly BindableProperty LoadingDelayProperty =
            BindableProperty.Create(nameof(LoadingDelay), typeof(int?), typeof(CachedImage));

        public static readonly BindableProperty LoadingPriorityProperty =
            BindableProperty.Create(nameof(LoadingPriority), typeof(LoadingPriority), typeof(CachedImage), LoadingPriority.Normal);

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource LoadingPlaceholder
        {
            get => (ImageSource)GetValue(LoadingPlaceholderProperty);
            set => SetValue(LoadingPlaceholderProperty, value);
        }

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        public int? LoadingDelay
        {
            get => (int?)GetValue(LoadingDelayProperty);
            set => SetValue(LoadingDelayProperty, value);
        }

        public LoadingPriority LoadingPriority
        {
            get => (LoadingPriority)GetValue(LoadingPriorityProperty);
            set => SetValue(LoadingPriorityProperty, value);
        }

        /// <summary>
        /// Get-only here. In FFImageLoading, Transformations is backed by a bindable property and
        /// can be set.
        /// </summary>
        public List<ITransformation> Transformations { get; } = new List<ITransformation>();
    }
}
