/*
 * Captures the current activity's whole window as PNG bytes: the root view is drawn onto an ARGB
 * bitmap, compressed into a time-stamped PNG file in the cache directory, then read back, and the
 * file is deleted.
 */
using System;
using System.IO;
using CrossCurrentActivity = Plugin.CurrentActivity.CrossCurrentActivity;
using WelvaDex.Core.UI;
using Android.Graphics;

namespace WelvaDex.Droid.UI
{
    public class SnapshotService : ISnapshot
    {
        public byte[] TakeScreenshot()
        {
            var view = CrossCurrentActivity.Current.Activity.Window.DecorView.RootView;
            // The stamp has one-second resolution, so two captures in the same second use the same
            // file name.
            var fileName = CrossCurrentActivity.Current.Activity.CacheDir.AbsolutePath + Java.IO.File.Separator + "screen" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".png";

            using (var screenshot = Bitmap.CreateBitmap(view.Width, view.Height, Bitmap.Config.Argb8888))
            {
                var canvas = new Canvas(screenshot);
                view.Draw(canvas);

                using (var fileStream = new FileStream(fileName, FileMode.Create))
                {
                    // PNG is lossless, so the quality value 90 does not change the output.
                    screenshot.Compress(Bitmap.CompressFormat.Png, 90, fileStream);
                    fileStream.Flush();
                    fileStream.Close();
                }

                try
                {
                    return File.ReadAllBytes(fileName);
                }
                finally
                {
                    // Runs after the bytes are read and also when reading throws, so the cache
                    // file is removed either way.
                    File.Delete(fileName);
                }
            }
        }
    }
}
