/*
 * Captures the guarantor's document photos from the camera and records the guarantor's gender on
 * this loan-form page. Each camera handler awaits TakeAttachFilePhoto and shows the photo in its
 * preview image. It then keeps three values in the page's fields: the local file path, the file
 * extension, and a name built from a PhotoName constant plus that extension, stored Base64-encoded
 * as UTF-8. The gender taps set the shared gender flag and swap two check icons. Nothing is
 * uploaded here; the results live only in the page's fields.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SellaLor.Util;
using SellaLor.Models;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace SellaLor.Pages.LoanForm
{
    public partial class LoanApplyGuarantor : ContentPage
    {
        /// <summary>
        /// Drops focus as soon as the field gains it, so tapping this entry never leaves it
        /// focused.
        /// </summary>
        void ExtraApplyText_Focused(object sender, FocusEventArgs e)
        {
            ExtraApplyText.Unfocus();
        }
        /// <summary>
        /// The fields this button fills depend on the current page's type,
        /// PageList[PageNo].pagetype. Type 1 fills the QTestimonial fields, type 2 the
        /// BNKTestimonial fields, and any other type the household fields. All three show the photo
        /// in the same imgHouseholdPhoto preview and write imgHouseHoldExtension, so that extension
        /// holds the last photo taken on any of these pages. A PageNo outside PageList throws
        /// inside the try and is only logged.
        /// </summary>
        async void btnHouseHoldCamera_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {                
                var photo = await TakeAttachFilePhoto();

                // Null means no photo was taken, for example when the camera was closed, and every
                // field keeps its old value.
                if (photo == null)
                    return;

                if (PageList[PageNo].pagetype == 1)
                {
                    imgHouseholdPhoto.Source = ImageSource.FromFile(photo.Path);
                    imgQTestimonialPath = photo.Path;
                    imgHouseHoldExtension = Path.GetExtension(photo.Path);
                    imgQTestimonialName = PhotoName.GQTestimonialImage + imgHouseHoldExtension;
                    // The readable name is overwritten by its Base64 form. For example, a name of
                    // "a.jpg" becomes "YS5qcGc=". The path field still holds the real file
                    // location.
                    var plainTextBytes = Encoding.UTF8.GetBytes(imgQTestimonialName);
                    imgQTestimonialName = Convert.ToBase64String(plainTextBytes);
                }
                else if (PageList[PageNo].pagetype == 2)
                {
                    imgHouseholdPhoto.Source = ImageSource.FromFile(photo.Path);
                    imgBNKTestimonialPath = photo.Path;
                    imgHouseHoldExtension = Path.GetExtension(photo.Path);
                    imgBNKTestimonialName = PhotoName.GQTestimonialImage + imgHouseHoldExtension;
                    var plainTextBytes = Encoding.UTF8.GetBytes(imgBNKTestimonialName);
                    imgBNKTestimonialName = Convert.ToBase64String(plainTextBytes);
                }
                else
                {
                    imgHouseholdPhoto.Source = ImageSource.FromFile(photo.Path);
                    imgHouseHoldPath = photo.Path;
                    imgHouseHoldExtension = Path.GetExtension(photo.Path);
                    imgHouseHoldName = PhotoName.GHouseHoldImage + imgHouseHoldExtension;
                    var plainTextBytes = Encoding.UTF8.GetBytes(imgHouseHoldName);
                    imgHouseHoldName = Convert.ToBase64String(plainTextBytes);
                }
            }
            catch (Exception exc)
            {
                // Any failure is only written to the console and the user sees no message. Fields
                // assigned before the failure keep their new values.
                Console.WriteLine(exc.Message);
            }
        }
        /// <summary>
        /// The NRC front, NRC back, employee card front and back, payslip and NRC selfie handlers
        /// all follow this pattern. Each uses its own preview image, path, extension and name
        /// fields and its own PhotoName constant, and a cancelled capture changes nothing.
        /// </summary>
        async void btnNRCFrontCamera_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                var photo = await TakeAttachFilePhoto();

                if (photo == null)
                    return;

                imgNRCFrontPhoto.Source = ImageSource.FromFile(photo.Path);
                imgNRCFrontPath = photo.Path;
                imgNRCFrontExtension = Path.GetExtension(photo.Path);
                imgNRCFrontName = PhotoName.GNRCFrontImage + imgNRCFrontExtension;
                var plainTextBytes = Encoding.UTF8.GetBytes(imgNRCFrontName);
                // Only the encoded name stays in imgNRCFrontName.
                imgNRCFrontName = Convert.ToBase64String(plainTextBytes);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
            }
        }
        async void btnNRCBackCamera_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                var photo = await TakeAttachFilePhoto();

                if (photo == null)
                    return;

                imgNRCBackPhoto.Source = ImageSource.FromFile(photo.Path);
                imgNRCBackPath = photo.Path;
                imgNRCBackExtension = Path.GetExtension(photo.Path);
                imgNRCBackName = PhotoName.GNRCBackImage + imgNRCBackExtension;
                var plainTextBytes = Encoding.UTF8.GetBytes(imgNRCBackName);
                imgNRCBackName = Convert.ToBase64String(plainTextBytes);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
            }
        }
        async void btnEmpCardFrontCamera_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                var photo = await TakeAttachFilePhoto();

                if (photo == null)
                    return;

                imgEmpCardFrontPhoto.Source = ImageSource.FromFile(photo.Path);
                imgEmpCardFrontPath = photo.Path;
                imgEmpCardFrontExtension = Path.GetExtension(photo.Path);
                imgEmpCardFrontName = PhotoName.GECardFrontImage + imgEmpCardFrontExtension;
                var plainTextBytes = Encoding.UTF8.GetBytes(imgEmpCardFrontName);
                imgEmpCardFrontName = Convert.ToBase64String(plainTextBytes);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
            }
        }
        async void btnEmpCardBackCamera_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                var photo = await TakeAttachFilePhoto();

                if (photo == null)
                    return;

                imgEmpCardBackPhoto.Source = ImageSource.FromFile(photo.Path);
                imgEmpCardBackPath = photo.Path;
                imgEmpCardBackExtension = Path.GetExtension(photo.Path);
                imgEmpCardBackName = PhotoName.GECardBackImage + imgEmpCardBackExtension;
                var plainTextBytes = Encoding.UTF8.GetBytes(imgEmpCardBackName);
                imgEmpCardBackName = Convert.ToBase64String(plainTextBytes);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
            }
        }
        async void btnPayslipCamera_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                var photo = await TakeAttachFilePhoto();

                if (photo == null)
                    return;

                imgPayslipPhoto.Source = ImageSource.FromFile(photo.Path);
                imgPayslipPath = photo.Path;
                imgPayslipExtension = Path.GetExtension(photo.Path);
                imgPayslipName = PhotoName.GPayslipImage + imgPayslipExtension;
                var plainTextBytes = Encoding.UTF8.GetBytes(imgPayslipName);
                imgPayslipName = Convert.ToBase64String(plainTextBytes);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
            }
        }
        async void btnNRCSelfieCamera_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                var photo = await TakeAttachFilePhoto();

                if (photo == null)
                    return;

                imgNRCSelfiePhoto.Source = ImageSource.FromFile(photo.Path);
                imgNRCSelfiePath = photo.Path;
                imgNRCSelfieExtension = Path.GetExtension(photo.Path);
                imgNRCSelfieName = PhotoName.SelcaNrcImage + imgNRCSelfieExtension;
                var plainTextBytes = Encoding.UTF8.GetBytes(imgNRCSelfieName);
                imgNRCSelfieName = Convert.ToBase64String(plainTextBytes);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
            }
        }
        /// <summary>
        /// Initializes the media plugin before every capture, then opens the camera. It returns the
        /// captured file, or null when none was taken.
        /// </summary>
        async Task<MediaFile> TakeAttachFilePhoto()
        {
            await CrossMedia.Current.Initialize();

            // Photos are saved at the plugin's small size with compression quality 60 on its 0 to
            // 100 scale.
            var mediaOptions = new Plugin.Media.Abstractions.StoreCameraMediaOptions()
            {
                PhotoSize = PhotoSize.Small,
                CompressionQuality = 60
            };
            var selectedImageFile = await CrossMedia.Current.TakePhotoAsync(mediaOptions);

            // A null from TakePhotoAsync simply passes through as the result.
            if (selectedImageFile != null)
                return selectedImageFile;

            return null;
        }
        /// <summary>
        /// The gender flag is false for this choice and true for LadyTap. Each tap marks its own
        /// icon with check_circle_1.png and resets the other to check_circle.png, so only one shows
        /// as chosen.
        /// </summary>
        void GentlemanTap(System.Object sender, System.EventArgs e)
        {
            gender = false;
            imgGentlemanTap.Source = "check_circle_1.png";
            imgLadyTap.Source = "check_circle.png";
        }
        /// <summary>
        /// The mirror of GentlemanTap.
        /// </summary>
        void LadyTap(System.Object sender, System.EventArgs e)
        {
            gender = true;
            imgLadyTap.Source = "check_circle_1.png";
            imgGentlemanTap.Source = "check_circle.png";
        }
    }
}
