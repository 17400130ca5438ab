/*
 * Android renderer for HyperlinkLabel. Once the native TextView exists, it copies a positive
 * FontSize onto it and adds the underline paint flag when IsUnderline is the string "True".
 */
using Xamarin.Forms;
using SellaLor.Util;
using Xamarin.Forms.Platform.Android;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using System.ComponentModel;
using Android.Text;
[assembly: ExportRenderer(typeof(HyperlinkLabel), typeof(SellaLor.Droid.HyperlinkLabelRenderer))]

namespace SellaLor.Droid
{
    public class HyperlinkLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            var view = (HyperlinkLabel)Element;
            var control = Control;

            UpdateUi(view, control);
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            var view = (HyperlinkLabel)Element;
        }

        static void UpdateUi(HyperlinkLabel view, TextView control)
        {
            // A zero or negative size leaves the text size that the base renderer set.
            if (view.FontSize > 0)
            {
                control.TextSize = (float)view.FontSize;
            }
            // The comparison is on text, so only the exact string "True" underlines. The flag is
            // only ever added here, never cleared.
            if (view.IsUnderline == "True")
            {
                control.PaintFlags |= PaintFlags.UnderlineText;
            }
        }
    }
}
