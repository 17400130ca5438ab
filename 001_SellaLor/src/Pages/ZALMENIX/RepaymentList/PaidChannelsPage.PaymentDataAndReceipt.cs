/*
 * Gathers the repayment details entered on this page into the shared PaymentData collection, and
 * lets the user attach a receipt photo from the gallery or the camera. The two button handlers
 * store the chosen photo's path and an encoded file name in page fields. GetPaymentData later
 * copies those fields into PaymentData, along with loan identifiers from the pending and repayment
 * models and the values of the date picker and text boxes. The receipt fields are therefore
 * current only if a photo handler ran before GetPaymentData; otherwise whatever values they hold
 * are copied.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SellaLor.Util;
using SellaLor.Models;
using SellaLor.Converters;
using Newtonsoft.Json;

namespace SellaLor.Pages.ZALMENIX.RepaymentList
{
    public partial class PaidChannelsPage : ContentPage
    {
        /// <summary>
        /// Fills twelve keys in PaymentData. For each key it calls Add when the indexer yields null
        /// and assigns through the indexer otherwise, so a later call overwrites entries instead of
        /// calling Add again. Nothing is validated here, so empty text boxes go in as they are.
        /// </summary>
        public void GetPaymentData()
        {
            if (PaymentData["ZALMENIXLoanID"] == null)
            {
                PaymentData.Add("ZALMENIXLoanID", ZALMENIXPendingModel.ZALMENIXLoanID);
            }
            else
            {
                PaymentData["ZALMENIXLoanID"] = ZALMENIXPendingModel.ZALMENIXLoanID;
            }

            if (PaymentData["InstallmentMonth"] == null)
            {
                PaymentData.Add("InstallmentMonth", LoanRepaymentModel.InstallmentMonth);
            }
            else
            {
                PaymentData["InstallmentMonth"] = LoanRepaymentModel.InstallmentMonth;
            }

            if (PaymentData["CustLoanID"] == null)
            {
                PaymentData.Add("CustLoanID", ZALMENIXPendingModel.customer_loanid);
            }
            else
            {
                PaymentData["CustLoanID"] = ZALMENIXPendingModel.customer_loanid;
            }

            if (PaymentData["MFIID"] == null)
            {
                PaymentData.Add("MFIID", ZALMENIXPendingModel.MFIID);
            }
            else
            {
                PaymentData["MFIID"] = ZALMENIXPendingModel.MFIID;
            }

            if (PaymentData["PaidChannel"] == null)
            {
                PaymentData.Add("PaidChannel", SelectedPaidChannel);
            }
            else
            {
                PaymentData["PaidChannel"] = SelectedPaidChannel;
            }

            if (PaymentData["PaidDate"] == null)
            {
                // The pattern yields a two-digit day, the current culture's abbreviated month name
                // and a four-digit year, joined by hyphens. Only the date part of the picker is
                // used.
                PaymentData.Add("PaidDate", dpkDateOfPayment.Date.ToString("dd-MMM-yyyy"));
            }
            else
            {
                PaymentData["PaidDate"] = dpkDateOfPayment.Date.ToString("dd-MMM-yyyy");
            }

            if (PaymentData["PaidAmount"] == null)
            {
                PaymentData.Add("PaidAmount", txtPaymentPaidAmount.Text);
            }
            else
            {
                PaymentData["PaidAmount"] = txtPaymentPaidAmount.Text;
            }

            if (PaymentData["PaidChannelCode"] == null)
            {
                // The selected payment service's bank name is stored unchanged when isZawGyi
                // equals "unicode", and is otherwise passed through Converter.ZG2Uni first. The
                // loan officer name below follows the same rule.
                PaymentData.Add("PaidChannelCode", isZawGyi == "unicode" ? PaidChannelsViewModel.SelectedPaymentService.BankName : Converter.ZG2Uni(PaidChannelsViewModel.SelectedPaymentService.BankName));
            }
            else
            {
                PaymentData["PaidChannelCode"] = isZawGyi == "unicode" ? PaidChannelsViewModel.SelectedPaymentService.BankName : Converter.ZG2Uni(PaidChannelsViewModel.SelectedPaymentService.BankName);
            }

            if (PaymentData["LoanOfficerName"] == null)
            {
                // The loan officer name is kept only when SelectedPaidChannel is 1. Any other
                // channel stores an empty string, so a name typed earlier for channel 1 does not
                // carry over.
                if (SelectedPaidChannel == 1)
                {
                    PaymentData.Add("LoanOfficerName", isZawGyi == "unicode" ? txtLoanOfficerName.Text : Converter.ZG2Uni(txtLoanOfficerName.Text));
                }
                else
                {
                    PaymentData.Add("LoanOfficerName", "");
                }
            }
            else
            {
                if (SelectedPaidChannel == 1)
                {
                    PaymentData["LoanOfficerName"] = isZawGyi == "unicode" ? txtLoanOfficerName.Text : Converter.ZG2Uni(txtLoanOfficerName.Text);
                }
                else
                {
                    PaymentData["LoanOfficerName"] = "";
                }

            }

            if (PaymentData["PaidTransactionID"] == null)
            {
                PaymentData.Add("PaidTransactionID", txtPaidTransactionID.Text);
            }
            else
            {
                PaymentData["PaidTransactionID"] = txtPaidTransactionID.Text;
            }

            if (PaymentData["ReceiptPhotoName"] == null)
            {
                PaymentData.Add("ReceiptPhotoName", imgPaymentReceiptName);
            }
            else
            {
                PaymentData["ReceiptPhotoName"] = imgPaymentReceiptName;
            }

            if (PaymentData["ReceiptPhotoPath"] == null)
            {
                PaymentData.Add("ReceiptPhotoPath", imgPaymentReceiptPath);
            }
            else
            {
                PaymentData["ReceiptPhotoPath"] = imgPaymentReceiptPath;
            }

        }

        /// <summary>
        /// Stops with an alert if picking is unsupported or no photo comes back. Otherwise it
        /// previews the photo and records its path, extension and encoded name. Any exception is
        /// caught and ignored, leaving whichever fields were set before the failing step.
        /// </summary>
        private async void BtnPickPhotoClicked(object sender, EventArgs e)
        {
            try
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Not Supported", "Your device does not currently support this functionality", OK);
                    return;
                }
                var objPhoto = await PickPhoto();

                if (objPhoto == null)
                {
                    await DisplayAlert(Waloan, @"Please choose a photo from your Gallery!", OK);
                    return;
                }

                imgPaymentReceiptPhoto.BackgroundColor = Color.Black;
                // The preview reads the photo through a stream factory, so the media file is
                // opened again whenever the image source asks for data.
                imgPaymentReceiptPhoto.Source = ImageSource.FromStream(() => { return objPhoto.GetStream(); });
                imgPaymentReceiptPath = objPhoto.Path;
                imgPaymentReceiptExtension = Path.GetExtension(objPhoto.Path);
                // The stored name is the PaymentReceiptImage prefix plus the photo's extension,
                // encoded as UTF-8 and then Base64. A 10-byte name, for example, becomes 4 ×
                // ceil(10/3) = 16 characters.
                imgPaymentReceiptName = PhotoName.PaymentReceiptImage + imgPaymentReceiptExtension;
                var plaintTestByte = Encoding.UTF8.GetBytes(imgPaymentReceiptName);
                imgPaymentReceiptName = Convert.ToBase64String(plaintTestByte);

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Mirrors the gallery handler with three differences: a null result returns silently with
        /// no alert, the preview is loaded from the file path, and an exception's message is
        /// written to the console.
        /// </summary>
        private async void BtnTakeCameraClicked(object sender, EventArgs e)
        {
            try
            {
                var objPhoto = await TakeAttachFilePhoto();

                if (objPhoto == null)
                {
                    return;
                }
                imgPaymentReceiptPhoto.BackgroundColor = Color.Black;
                imgPaymentReceiptPhoto.Source = ImageSource.FromFile(objPhoto.Path);
                imgPaymentReceiptPath = objPhoto.Path;
                imgPaymentReceiptExtension = Path.GetExtension(objPhoto.Path);
                imgPaymentReceiptName = PhotoName.PaymentReceiptImage + imgPaymentReceiptExtension;
                var plaintTestByte = Encoding.UTF8.GetBytes(imgPaymentReceiptName);
                imgPaymentReceiptName = Convert.ToBase64String(plaintTestByte);
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
            }
        }

        private async Task<MediaFile> PickPhoto()
        {
            // Initialize is awaited before the pick call, as it is before the capture call below.
            // Both helpers request a small photo at compression quality 60 and return the plugin's
            // result unchanged, including null.
            await CrossMedia.Current.Initialize();
            var photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                PhotoSize = PhotoSize.Small,
                CompressionQuality = 60
            });

            if (photo != null)
            {
                return photo;
            }
            else
            {
                return null;
            }
        }

        private async Task<MediaFile> TakeAttachFilePhoto()
        {
            await CrossMedia.Current.Initialize();
            var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                PhotoSize = PhotoSize.Small,
                CompressionQuality = 60
            });
            if (photo != null)
            {
                return photo;
            }
            else
            {
                return null;
            }
        }
    }
}
