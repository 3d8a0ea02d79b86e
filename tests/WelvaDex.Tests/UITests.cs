/*
 * Pins the behaviour of avatar initials, name-based colours, colour conversions and numeric
 * clamping with fixed inputs and expected outputs.
 */
using System;
using WelvaDex.Core.UI.Extensions;
using WelvaDex.Core.UI.Utils;
using Xamarin.Forms;
using Xunit;

namespace WelvaDex.Tests
{
    public class UITests
    {
        [Fact]
        public void InitialsComeFromWordsOrCapitals()
        {
            // Surrounding spaces are ignored and each word gives its first letter in uppercase;
            // the second argument caps the count, so "a b c" yields two letters.
            Assert.Equal("NYC", GenericAvatarGenerator.GetInitials(" new york city "));
            Assert.Equal("AB", GenericAvatarGenerator.GetInitials("a b c", 2));
            // A single word gives its capitals, "JohnDoe" giving two; an all-lowercase word gives
            // only its first letter, uppercased.
            Assert.Equal("JD", GenericAvatarGenerator.GetInitials("JohnDoe"));
            Assert.Equal("J", GenericAvatarGenerator.GetInitials("john"));
        }

        [Fact]
        public void NameColourIsTheFirstKnownLetterAndTextContrastsWithIt()
        {
            // Both names start with the same letter yet get different colours, so the pick depends
            // on more than the first character.
            Assert.Equal(Color.FromHex("#03A9F4"), ColorNameTranslator.GetColorForName("eve bob").Item1);
            Assert.Equal(Color.FromHex("#B2FF59"), ColorNameTranslator.GetColorForName("eve").Item1);
            // A white background gets black text and a dark blue one gets white.
            Assert.Equal(Color.Black, ColorNameTranslator.GetForegroundColorForBackground(Color.White));
            Assert.Equal(Color.White, ColorNameTranslator.GetForegroundColorForBackground(Color.FromHex("#0031ca")));
        }

        [Fact]
        public void ColoursConvertToDrawingColours()
        {
            // A 0.5 channel becomes 7F, since 0.5 × 255 = 127.5 lands on 127.
            Assert.Equal("#FF7F00", new Color(1, 0.5, 0).ToHexColor());
            Assert.Equal(NGraphics.Colors.Clear, Color.Default.ToNGGraphicsColor());
            var drawn = new Color(1, 0, 0, 0.5).ToNGGraphicsColor();
            Assert.Equal(255, drawn.R);
            // Half alpha may round to 127 or 128, so a range is checked rather than one value.
            Assert.InRange(drawn.A, 127, 128);
        }

        [Fact]
        public void ClampKeepsValuesInRange()
        {
            // Values below the minimum become the minimum, values above the maximum become the
            // maximum, and values inside are unchanged.
            Assert.Equal(0.0, (-3.0).Clamp(0, 10));
            Assert.Equal(10.0, 12.0.Clamp(0, 10));
            Assert.Equal(4.0, 4.0.Clamp(0, 10));
        }
    }
}
