/*
 * Reformats a FormattedNumberEntry's native text with thousands separators after every edit.
 * OnElementChanged moves the AfterTextChanged handler from the old element to the new one. The
 * handler parses the text with DumbParse, writes it back in #,##0 form and restores the caret. It
 * uses the element's ShouldReactToTextChanges flag to ignore the change event that its own write
 * raises.
 */
using SellaLor.Util;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
[assembly: ExportRenderer(typeof(FormattedNumberEntry), typeof(SellaLor.Droid.FormattedNumberEntryRenderer))]

namespace SellaLor.Droid
{
    public class FormattedNumberEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                Control.AfterTextChanged -= Control_AfterTextChanged;
            }

            if (e.NewElement != null)
            {
                Control.AfterTextChanged += Control_AfterTextChanged;
            }
        }

        private void Control_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            var entry = (FormattedNumberEntry)Element;

            if (entry.ShouldReactToTextChanges == false)
                return;

            // Cleared before assigning Control.Text, because that assignment raises
            // AfterTextChanged again and would otherwise re-enter this handler.
            entry.ShouldReactToTextChanges = false;

            var originalSelectionStart = Control.SelectionStart;

            var originalText = Control.Text;
            var reFormattedNumber = FormattedNumberEntry.DumbParse(originalText);
            // The group separator comes from the current thread culture, which MainActivity sets
            // to en-US on resume.
            var reFormattedText = $"{reFormattedNumber:#,##0}";

            Control.Text = reFormattedText;

            // The caret moves by the length change and is clamped to 0 through the new length.
            // Example: "1234" with the caret at 4 becomes "1,234", the difference is -1, and the
            // caret lands at 5.
            var lenghtDifference = originalText.Length - reFormattedText.Length;
            Control.SetSelection(System.Math.Max(0, System.Math.Min(originalSelectionStart - lenghtDifference, reFormattedText.Length)));

            entry.ShouldReactToTextChanges = true;
        }
    }
}
