/*
 * Android renderer for MultiLineLabel: once the base LabelRenderer has built the native TextView,
 * it turns off single-line mode and sets a fixed line count.
 */
using SellaLor.Util;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
[assembly: ExportRenderer(typeof(MultiLineLabel), typeof(SellaLor.Droid.CustomMultiLineLabelRenderer))]

namespace SellaLor.Droid
{
    public class CustomMultiLineLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            var multiLineLabel = (MultiLineLabel)Element;

            // A Lines value of -1 leaves the TextView's default line handling as it is.
            if (multiLineLabel != null && multiLineLabel.Lines != -1)
            {
                Control.SetSingleLine(false);
                Control.SetLines(multiLineLabel.Lines);
            }
        }

    }
}
