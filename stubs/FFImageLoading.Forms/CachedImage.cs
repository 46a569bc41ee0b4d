// Stand-in for FFImageLoading.Forms (not served by the registry): an Image that loads its source
// when it is set, retrying a failed download, remembers loaded addresses for CacheDuration, keeps
// IsLoading while it works and reports Success or Error. Nothing is decoded or drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    public enum LoadingResult
    {
        NotFound,
        MemoryCache,
        Disk,
        CompiledResource,
        Internet
    }
}

namespace FFImageLoading.Forms
{
    using FFImageLoading.Work;

    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(LoadingResult loadingResult)
            {
                LoadingResult = loadingResult;
            }

            public LoadingResult LoadingResult { get; }
        }

        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(Exception exception)
            {
                Exception = exception;
            }

            public Exception Exception { get; }
        }
    }

    /// <summary>
    /// Turns a file name or an absolute address into an image source.
    /// </summary>
    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            return new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString(value);
        }
    }

    /// <summary>
    /// Reads a bare number as days, otherwise a TimeSpan ("3" is three days).
    /// </summary>
    public class CacheDurationConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var days)
                ? TimeSpan.FromDays(days)
                : TimeSpan.Parse(value, CultureInfo.InvariantCulture);
        }
    }

    public class CachedImage : Image
    {
        /// <summary>
        /// Stored but never read in this stub, whereas FFImageLoading downsamples the decoded image
        /// to this height.
        /// </summary>
        public static readonly BindableProperty DownsampleHeightProperty =
            BindableProperty.Create(nameof(DownsampleHeight), typeof(double), typeof(CachedImage), 0d);

        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static readonly Dictionary<string, DateTime> Loaded = new Dictionary<string, DateTime>();

        int _loadNumber;

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;
        public event EventHandler<CachedImageEvents.ErrorEventArgs> Error;

        public double DownsampleHeight
        {
            get => (double)GetValue(DownsampleHeightProperty);
            set => SetValue(DownsampleHeightProperty, value);
        }

        /// <summary>
        /// Ignored here, whereas FFImageLoading scales the decoded image down to the view's size.
        /// </summary>
        public bool DownsampleToViewSize { get; set; }

        [TypeConverter(typeof(CacheDurationConverter))]
        public TimeSpan CacheDuration { get; set; } = TimeSpan.FromDays(30);

        public int RetryCount { get; set; } = 3;

        public int RetryDelay { get; set; } = 250;

        /// <summary>
        /// Both fade settings are ignored because nothing is shown, whereas FFImageLoading fades
        /// the image in as it appears, and cached images too when the second setting is on.
        /// </summary>
        public bool FadeAnimationEnabled { get; set; } = true;

        public bool FadeAnimationForCachedImages { get; set; } = true;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SourceProperty.PropertyName)
            {
                Load(Source);
            }
        }

        async void Load(ImageSource source)
        {
            var number = ++_loadNumber;
            var controller = (IImageController)this;
            if (source == null)
            {
                controller.SetIsLoading(false);
                return;
            }
            controller.SetIsLoading(true);
            LoadingResult result = LoadingResult.NotFound;
            Exception error = null;
            try
            {
                result = await LoadAsync(source);
            }
            catch (Exception e)
            {
                error = e;
            }
            // A newer source replaced this one while it loaded.
            if (number != _loadNumber)
            {
                return;
            }
            controller.SetIsLoading(false);
            if (error == null)
            {
                Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs(result));
            }
            else
            {
                Error?.Invoke(this, new CachedImageEvents.ErrorEventArgs(error));
            }
        }

        async Task<LoadingResult> LoadAsync(ImageSource source)
        {
            if (source is FileImageSource file)
            {
                if (File.Exists(Path.Combine(AppContext.BaseDirectory, file.File)))
                {
                    return Path.IsPathRooted(file.File) ? LoadingResult.Disk : LoadingResult.CompiledResource;
                }
                throw new FileNotFoundException("Image not found.", file.File);
            }
            if (!(source is UriImageSource uriSource) || uriSource.Uri == null)
            {
                throw new NotSupportedException("Unsupported image source: " + source.GetType().Name);
            }
            var key = uriSource.Uri.AbsoluteUri;
            lock (Loaded)
            {
                if (Loaded.TryGetValue(key, out var until) && until > DateTime.UtcNow)
                {
                    return LoadingResult.MemoryCache;
                }
            }
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    using (var response = await Http.GetAsync(uriSource.Uri))
                    {
                        response.EnsureSuccessStatusCode();
                        await response.Content.ReadAsByteArrayAsync();
                    }
                    break;
                }
                catch (Exception) when (attempt < RetryCount)
                {
                    await Task.Delay(Math.Max(0, RetryDelay));
                }
            }
            lock (Loaded)
            {
                // Only the address and its expiry are kept, in memory for this process, whereas
                // FFImageLoading keeps the image data itself in a memory cache and in a disk cache
                // that outlives the run.
                Loaded[key] = DateTime.UtcNow + CacheDuration;
            }
            return LoadingResult.Internet;
        }
    }
}
