// Stand-in for ZXing.Net.Mobile.Forms: the scanner page decodes the image file the device handed, with the served ZXing.Net.
using System;
using System.IO;
using Plugin.Media;
using ImageFile = SixLabors.ImageSharp.Image;
using SixLabors.ImageSharp.PixelFormats;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool AutoRotate { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(Result result);

        readonly MobileBarcodeScanningOptions options;

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            this.options = options ?? new MobileBarcodeScanningOptions();
            // The overlay becomes the whole page and no camera preview is shown, unlike
            // ZXing.Net.Mobile, which lays the overlay over the live camera view.
            Content = customOverlay;
        }

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
            CrossMedia.Handed += OnHanded;
            OnHanded(null, EventArgs.Empty);
        }

        protected override void OnDisappearing()
        {
            CrossMedia.Handed -= OnHanded;
            IsScanning = false;
            base.OnDisappearing();
        }

        void OnHanded(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!IsScanning || CrossMedia.HandedFile == null)
                {
                    return;
                }
                var result = Decode(CrossMedia.TakeHandedFile(), options.AutoRotate);
                if (result != null)
                {
                    OnScanResult?.Invoke(result);
                }
            });
        }

        /// <summary>Reads the code in an image file; null when the file holds none.</summary>
        public static Result Decode(string path, bool autoRotate = true)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            using (var image = ImageFile.Load<Rgb24>(path))
            {
                var pixels = new byte[image.Width * image.Height * 3];
                image.CopyPixelDataTo(pixels);
                var source = new RGBLuminanceSource(pixels, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGB24);
                var reader = new BarcodeReaderGeneric { AutoRotate = autoRotate };
                reader.Options.TryHarder = true;
                return reader.Decode(source);
            }
        }
    }
}
