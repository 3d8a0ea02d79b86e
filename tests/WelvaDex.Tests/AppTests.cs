/*
 * Tests of app-side helpers: popping modal pages from a background thread, the topic cache and how
 * the whole cache is cleaned, two display converters, and the generated avatar picture. xUnit
 * builds a new instance for each test, so the constructor calls Env.Ready before every test.
 */
using System.Globalization;
using System.Threading.Tasks;
using WelvaDex.App.Caching;
using WelvaDex.App.Converters;
using WelvaDex.App.ViewModels;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.UI.Utils;
using WelvaDex.Data.Models;
using WelvaDex.Stubs.Android.Platform;
using Xamarin.Forms;
using Xunit;

namespace WelvaDex.Tests
{
    public class AppTests
    {
        public AppTests() => Env.Ready();

        /// <summary>
        /// Counts every OnPopModal call. When the modal stack is already empty it returns a null
        /// page instead of calling the base, so a surplus pop is still counted in Pops.
        /// </summary>
        class CountingNavigation : Xamarin.Forms.Internals.NavigationProxy
        {
            public int Pops;
            protected override Task<Page> OnPopModal(bool animated)
            {
                Pops++;
                return ModalStack.Count > 0 ? base.OnPopModal(animated) : Task.FromResult<Page>(null);
            }
        }

        [Fact]
        public async Task PoppingAllModalPagesFromAnotherThreadPopsEachOnce()
        {
            var navigation = new CountingNavigation();
            await navigation.PushModalAsync(new ContentPage());
            await navigation.PushModalAsync(new ContentPage());
            // The pop is started from a thread-pool thread. The asserts run after
            // MainThread.WaitUntilIdle. With two pages pushed, Pops must be exactly 2, so a third
            // pop would fail the test even though the stack ends empty.
            await Task.Run(() => navigation.PopAllModalOnMainThreadAsync());
            MainThread.WaitUntilIdle();
            Assert.Empty(navigation.ModalStack);
            Assert.Equal(2, navigation.Pops);
        }

        [Fact]
        public void CachedTopicsAreKeptUntilTheWholeCacheIsCleaned()
        {
            var topics = new TopicCacheService();
            topics.SaveTopic(41, new Topic { Id = 41, Name = "Kept" });
            // The details entry for the same id is stored apart from the topic entry: GetTopic
            // still gives "Kept", not "Details". An id that was never saved, such as 42, gives
            // null.
            topics.SaveTopicDetails(41, new Topic { Id = 41, Name = "Details" });
            Assert.Equal("Kept", topics.GetTopic(41).Name);
            Assert.Null(topics.GetTopic(42));

            // A cache-wide clean also empties this service's topic and details entries, though
            // nothing is called on this instance itself.
            Factory.CleanCompleteCache();
            Assert.Null(topics.GetTopic(41));
            Assert.Null(topics.GetTopicDetails(41));
        }

        [Fact]
        public void CountsAreCappedForDisplay()
        {
            var converter = new MaxValueDisplayConverter();
            // The parameter is the cap: a count of 100 with cap "100" shows as "99+", while 12
            // stays as it is. With a null parameter a default cap applies, and 5000 shows as
            // "999+".
            Assert.Equal("99+", converter.Convert(100, typeof(string), "100", CultureInfo.InvariantCulture));
            Assert.Equal("12", converter.Convert(12, typeof(string), "100", CultureInfo.InvariantCulture));
            Assert.Equal("999+", converter.Convert(5000, typeof(string), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void AvailabilityHasItsColour()
        {
            var converter = new UserAvailabilityConverter();
            Assert.Equal(Color.FromHex("#8DD065"), converter.Convert(UserAvailability.Available, typeof(Color), null, CultureInfo.InvariantCulture));
            Assert.Equal(Color.FromHex("#F2064F"), converter.Convert(UserAvailability.Absent, typeof(Color), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void GeneratedAvatarIsAPngPicture()
        {
            var png = GenericAvatarGenerator.Generate("Ann Lee", 120, 120);
            using (var bitmap = SkiaSharp.SKBitmap.Decode(png))
            {
                Assert.Equal(120, bitmap.Width);
                // The decoded PNG keeps the requested width. The corner pixel (2, 2) must differ
                // from the pixel at (60, 50), so something is drawn over the background there.
                Assert.NotEqual(bitmap.GetPixel(2, 2), bitmap.GetPixel(60, 70 - 20));
            }
        }
    }
}
