// Stand-in for Xamarin.FFImageLoading.Forms (not served here): CachedImage keeps what the pages set
// on it. There is no image renderer on this machine, so nothing is downloaded or drawn and Success
// is raised only by whoever loads an image.
using System;
using Xamarin.Forms;

namespace FFImageLoading
{
    public class ImageInformation
    {
        public int OriginalWidth { get; set; }

        public int OriginalHeight { get; set; }
    }
}

namespace FFImageLoading.Transformations
{
    /// <summary>Marker for the transformations namespace that the pages import.</summary>
    public interface ITransformation
    {
    }
}

namespace FFImageLoading.Forms
{
    public class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(ImageInformation imageInformation)
            {
                ImageInformation = imageInformation;
            }

            public ImageInformation ImageInformation { get; }
        }
    }

    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), null);

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Aspect Aspect { get; set; }

        public bool DownsampleToViewSize { get; set; }

        public bool DownsampleUseDipUnits { get; set; }

        public bool FadeAnimationEnabled { get; set; }

        public int RetryDelay { get; set; }

        public int RetryCount { get; set; }

        public ImageSource LoadingPlaceholder { get; set; }

        public ImageSource ErrorPlaceholder { get; set; }

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        /// <summary>Called by an image loader once the image is shown.</summary>
        public void OnSuccess(ImageInformation imageInformation)
        {
            Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs(imageInformation));
        }
    }
}
