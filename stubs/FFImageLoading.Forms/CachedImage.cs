// Stand-in for package Xamarin.FFImageLoading.Forms: an image view that loads its source itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading.Args;
using FFImageLoading.Work;
using SkiaSharp;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>
    /// Standing in for the platform renderer, the view loads each new Source at once: it
    /// downloads an address with ImageService's HttpClient (reporting DownloadProgressCommand),
    /// reads a file or a stream, checks that the bytes decode as a picture, then raises Success
    /// (when they do) and Finish on the main thread. Aspect, DownsampleToViewSize, the fade and
    /// the Transformations are kept for display and not applied.
    /// </summary>
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(ImageSource), typeof(CachedImage), default(ImageSource),
            propertyChanged: (bindable, oldValue, newValue) => ((CachedImage)bindable).StartLoading((ImageSource)newValue));

        public static readonly BindableProperty AspectProperty = BindableProperty.Create(
            nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(
            nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty TransformationsProperty = BindableProperty.Create(
            nameof(Transformations), typeof(List<ITransformation>), typeof(CachedImage),
            defaultValueCreator: bindable => new List<ITransformation>());

        public static readonly BindableProperty FadeAnimationForCachedImagesProperty = BindableProperty.Create(
            nameof(FadeAnimationForCachedImages), typeof(bool?), typeof(CachedImage), default(bool?));

        public static readonly BindableProperty InvalidateLayoutAfterLoadedProperty = BindableProperty.Create(
            nameof(InvalidateLayoutAfterLoaded), typeof(bool?), typeof(CachedImage), default(bool?));

        public static readonly BindableProperty DownloadProgressCommandProperty = BindableProperty.Create(
            nameof(DownloadProgressCommand), typeof(ICommand), typeof(CachedImage), default(ICommand));

        Task<byte[]> loading = Task.FromResult<byte[]>(null);
        int generation;

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Aspect Aspect
        {
            get { return (Aspect)GetValue(AspectProperty); }
            set { SetValue(AspectProperty, value); }
        }

        public bool DownsampleToViewSize
        {
            get { return (bool)GetValue(DownsampleToViewSizeProperty); }
            set { SetValue(DownsampleToViewSizeProperty, value); }
        }

        public List<ITransformation> Transformations
        {
            get { return (List<ITransformation>)GetValue(TransformationsProperty); }
            set { SetValue(TransformationsProperty, value); }
        }

        /// <summary>
        /// Null follows ImageService's configuration.
        /// </summary>
        public bool? FadeAnimationForCachedImages
        {
            get { return (bool?)GetValue(FadeAnimationForCachedImagesProperty); }
            set { SetValue(FadeAnimationForCachedImagesProperty, value); }
        }

        /// <summary>
        /// True measures the view again once its picture has loaded.
        /// </summary>
        public bool? InvalidateLayoutAfterLoaded
        {
            get { return (bool?)GetValue(InvalidateLayoutAfterLoadedProperty); }
            set { SetValue(InvalidateLayoutAfterLoadedProperty, value); }
        }

        /// <summary>
        /// Executed with a DownloadProgressEventArgs after each received block of a download.
        /// </summary>
        public ICommand DownloadProgressCommand
        {
            get { return (ICommand)GetValue(DownloadProgressCommandProperty); }
            set { SetValue(DownloadProgressCommandProperty, value); }
        }

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;
        public event EventHandler<CachedImageEvents.FinishEventArgs> Finish;

        /// <summary>
        /// The loaded picture as JPEG of the given quality (0 to 100), once the current load has
        /// ended; null when there is none.
        /// </summary>
        public async Task<byte[]> GetImageAsJpgAsync(int quality = 90)
        {
            // This stub re-encodes the source's bytes at full size. The library's version also
            // takes a desired width and height to scale the picture to.
            var bytes = await loading.ConfigureAwait(false);
            if (bytes == null)
                return null;

            using (var bitmap = SKBitmap.Decode(bytes))
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(SKEncodedImageFormat.Jpeg, quality))
            {
                return data.ToArray();
            }
        }

        /// <summary>
        /// Each Source change starts a fresh read here, so an address is downloaded again every
        /// time. This stub keeps no memory or disk cache, unlike the library, which serves repeated
        /// sources from its caches.
        /// </summary>
        void StartLoading(ImageSource source)
        {
            var current = Interlocked.Increment(ref generation);
            loading = source == null ? Task.FromResult<byte[]>(null) : Task.Run(() => LoadAsync(source, current));
        }

        /// <summary>
        /// Only the latest load raises events; an earlier one still running ends quietly.
        /// </summary>
        async Task<byte[]> LoadAsync(ImageSource source, int current)
        {
            byte[] bytes = null;
            Exception error = null;
            int width = 0, height = 0;
            try
            {
                // The app is in the background: the load stops before it starts.
                if (ImageService.Instance.ExitTasksEarly)
                    throw new OperationCanceledException("Image loading is stopped while the application is in the background");

                bytes = await ReadAsync(source).ConfigureAwait(false);
                using (var data = SKData.CreateCopy(bytes))
                using (var codec = SKCodec.Create(data))
                {
                    if (codec == null)
                        throw new InvalidDataException("The image source holds no picture that can be decoded");
                    width = codec.Info.Width;
                    height = codec.Info.Height;
                }
            }
            catch (Exception ex)
            {
                error = ex;
                bytes = null;
            }

            if (current == generation)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (current != generation)
                        return;
                    if (error == null)
                    {
                        Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs(width, height));
                        if (InvalidateLayoutAfterLoaded == true)
                            InvalidateMeasure();
                    }
                    // In this stub a failure shows only in Finish's Exception. The library's
                    // CachedImage also raises an Error event and runs an ErrorCommand.
                    Finish?.Invoke(this, new CachedImageEvents.FinishEventArgs(error));
                });
            }
            return bytes;
        }

        async Task<byte[]> ReadAsync(ImageSource source)
        {
            switch (source)
            {
                case UriImageSource uri:
                    // This stub makes a single request with no retry, unlike the library, which
                    // retries a failed download as its configuration's retry settings say.
                    return await DownloadAsync(uri.Uri).ConfigureAwait(false);
                case FileImageSource file:
                    // This stub reads the path from the file system only, unlike the library,
                    // which also looks for the name among the app's bundled resources.
                    return File.ReadAllBytes(file.File);
                case StreamImageSource stream:
                    using (var input = await stream.Stream(CancellationToken.None).ConfigureAwait(false))
                    using (var output = new MemoryStream())
                    {
                        if (input == null)
                            throw new InvalidDataException("The stream image source gave no stream");
                        await input.CopyToAsync(output).ConfigureAwait(false);
                        return output.ToArray();
                    }
                default:
                    throw new NotSupportedException($"{source.GetType().Name} is not an image source this view can load");
            }
        }

        async Task<byte[]> DownloadAsync(Uri uri)
        {
            var client = ImageService.Instance.Config.HttpClient;
            using (var response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                var total = (int)Math.Min(int.MaxValue, response.Content.Headers.ContentLength ?? 0);
                using (var input = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (var output = new MemoryStream())
                {
                    var buffer = new byte[16 * 1024];
                    int read;
                    while ((read = await input.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        var command = DownloadProgressCommand;
                        var args = new DownloadProgressEventArgs { DownloadProgress = new DownloadProgress((int)output.Length, total) };
                        if (command != null && command.CanExecute(args))
                            command.Execute(args);
                    }
                    return output.ToArray();
                }
            }
        }
    }
}
