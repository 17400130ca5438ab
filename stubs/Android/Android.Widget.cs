// Stand-in for Xamarin.Android's Android.Widget (TextView, EditText, Toast), Android.Text, Android.Graphics, Android.Util.Log and Android.Telephony.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Text;

namespace Android.Widget
{
    /// <summary>Native text control: its text changes raise AfterTextChanged.</summary>
    public class TextView
    {
        string text = "";

        public TextView(Context context)
        {
        }

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public string Text
        {
            get => text;
            set
            {
                text = value ?? "";
                SelectionStart = text.Length;
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
            }
        }

        public int SelectionStart { get; private set; }
        public float TextSize { get; set; }
        public PaintFlags PaintFlags { get; set; }
        public int Lines { get; private set; } = -1;
        public bool SingleLine { get; private set; }

        public void SetSingleLine(bool singleLine)
        {
            SingleLine = singleLine;
        }

        public void SetLines(int lines)
        {
            Lines = lines;
        }

        public void SetSelection(int index)
        {
            SelectionStart = Math.Max(0, Math.Min(index, text.Length));
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast
    {
        /// <summary>Texts of the toasts shown, oldest first (the device prints and clears them).</summary>
        public static List<string> Shown { get; } = new List<string>();

        string text;

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            // The context and the duration are ignored; the text is only recorded on Show.
            return new Toast { text = text };
        }

        public void Show()
        {
            Shown.Add(text);
        }
    }
}

namespace Android.Text
{
    public class AfterTextChangedEventArgs : EventArgs
    {
    }
}

namespace Android.Graphics
{
    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 0x1,
        UnderlineText = 0x8,
        StrikeThruText = 0x10
    }

    public class Bitmap
    {
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            // Returns a new empty Bitmap whatever the id, while Android decodes the resource and
            // gives null when it cannot.
            return new Bitmap();
        }
    }
}

namespace Android.Util
{
    /// <summary>Logcat: written to standard error.</summary>
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            Console.Error.WriteLine("D/" + tag + ": " + msg);
            // Always returns 0, whereas Android's Log.d returns the number of bytes written.
            return 0;
        }
    }
}

namespace Android.Telephony
{
    /// <summary>The phone's ids come from the settings ANDROID_IMEI (slot 0) and ANDROID_IMEI2 (slot 1).</summary>
    public class TelephonyManager
    {
        public string DeviceId => GetDeviceId(0);

        public string GetDeviceId(int slotIndex)
        {
            return slotIndex == 0
                ? Environment.GetEnvironmentVariable("ANDROID_IMEI") ?? "356938035643809"
                : Environment.GetEnvironmentVariable("ANDROID_IMEI2") ?? "356938035643817";
        }
    }
}
