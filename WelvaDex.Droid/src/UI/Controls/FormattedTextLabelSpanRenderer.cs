/*
 * Replaces the renderer of every Label so that spans of formatted text use custom typefaces. After
 * the base renderer builds the native text, each of its internal font spans is checked. If the
 * span's font or the label itself names a font family, the span is swapped for a
 * CustomTypefaceSpan that covers the same range with the same flags. The swap runs again whenever
 * the text, font or colour properties change.
 */
using System;
using System.Linq;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Util;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Java.Lang;
using WelvaDex.Droid.UI.Controls;

[assembly: ExportRenderer(typeof(Label), typeof(FormattedTextLabelSpanRenderer))]
namespace WelvaDex.Droid.UI.Controls {
  public class FormattedTextLabelSpanRenderer : SimpleLabelRenderer {
    public FormattedTextLabelSpanRenderer(Context context) : base(context) { }

    protected override void OnElementChanged(ElementChangedEventArgs<Label> e) {
      base.OnElementChanged(e);
      updateSpans();
    }

    void updateSpans() {
      if (Element?.FormattedText == null)
        return;

      Type type = typeof(FormattedStringExtensions);
      // FontSpan is a non-public nested type of FormattedStringExtensions, so it is reached by
      // reflection, as is its Font property below. If either lookup finds nothing, the calls that
      // follow fail.
      Type fontSpanType = type.GetNestedType("FontSpan", System.Reflection.BindingFlags.NonPublic);

      // get the spans       
      var s = new SpannableString(Control.TextFormatted);
      var spans = s.GetSpans(0, s.ToString().Length, Class.FromType(fontSpanType));

      foreach (var span in spans) {
        var actualSpanIfc = fontSpanType.GetProperty("Font");
        var actualSpan = actualSpanIfc.GetValue(span, null);
        var originalFont = (Font)actualSpan;

        // if a custom font is set
        if (!string.IsNullOrWhiteSpace(originalFont.FontFamily ?? Element.FontFamily)) {
          // get the start span
          var spanStart = s.GetSpanStart(span);
          // get the end span
          var spanEnd = s.GetSpanEnd(span);
          // get the span flags
          var spanFlags = s.GetSpanFlags(span);
          // remove the existing span
          s.RemoveSpan(span);
          // create and set a new Custom Typeface span
          var newTypeFace = new CustomTypefaceSpan(Control, Element, originalFont);
          s.SetSpan(newTypeFace, spanStart, spanEnd, spanFlags);
        }
      }

      // The edited copy must be assigned back before the new spans show, because s was built from
      // the control's text and is not bound to it.
      Control.TextFormatted = s;
    }

    protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      base.OnElementPropertyChanged(sender, e);
      // update on any of the text changed event
      if ((new[] {
                Label.FormattedTextProperty,
                Label.TextProperty,
                Label.FontAttributesProperty,
                Label.FontProperty,
                Label.FontSizeProperty,
                Label.FontFamilyProperty,
                Label.TextColorProperty,
            }).Any(p => p.PropertyName == e.PropertyName)) {
        updateSpans();
      }
    }

  }
}
