/*
 * Submits queued additional-info entries to the server and captures a photo with the device camera
 * for the page. Submission runs inside App.ExecuteIfConnected. It builds a JSON payload from
 * AdditionalInfoPageViewModel.SendAdditionalInfoList, sends it through
 * _DataClient.SaveAdditionalInfo, and returns to the root page on success. The camera handler
 * fills the page fields imgAddPhotoPath, imgAddPhotoExtension and imgAddPhotoName. During
 * submission, btnSubmit and the Loading overlay are toggled so only one request is started at a
 * time.
 */
using SellaLor.Models;
using SellaLor.Services.ZALMENIXPendingList;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX.PendingList
{
    public partial class AdditionalInfoPage : ContentPage
    {
        private async void btnSubmit_Clicked(object sender, EventArgs e)
        {

            await App.ExecuteIfConnected(async () =>
            {
                try
                {
                    // The button is disabled before any await so repeated taps cannot start a
                    // second submission; every exit path below turns it back on.
                    btnSubmit.IsEnabled = false;
                    // With an empty list the user is warned and no confirmation is asked.
                    if (AdditionalInfoPageViewModel.SendAdditionalInfoList.Count == 0)
                    {
                        await DisplayAlert(Vellelin, ChooseMsg, OK);
                        btnSubmit.IsEnabled = true;
                        return;
                    }
                    var action = await DisplayAlert(Vellelin, AdditonalInfoConfirmMsg, "Yes", "No");
                    if (action)
                    {
                        Loading.IsVisible = true;
                        JArray sendAdditionalInfoArray = new JArray();
                        foreach (var item in AdditionalInfoPageViewModel.SendAdditionalInfoList)
                        {
                            JObject sendAdditionalInfoObject = new JObject();
                            sendAdditionalInfoObject.Add("ImagePath", item.ImagePath);
                            
                            // Every entry carries the same MFIID and loan ID from
                            // customerNotificationModel, so one request can hold several entries
                            // for that loan.
                            sendAdditionalInfoObject.Add("mfiid", customerNotificationModel.MFIID);

                            sendAdditionalInfoObject.Add("ZALMENIXLoanID", customerNotificationModel.ZALMENIXLoanID);

                            // Only the exact value "unicode" sends the text unchanged; any other
                            // value passes title and description through
                            // Converters.Converter.ZG2Uni first.
                            if (isZawGyi == "unicode")
                            {
                                sendAdditionalInfoObject.Add("Title", item.SendTitle);
                                sendAdditionalInfoObject.Add("Description", item.SendDescription);
                            }
                            else
                            {
                                sendAdditionalInfoObject.Add("Title", Converters.Converter.ZG2Uni(item.SendTitle));
                                sendAdditionalInfoObject.Add("Description", Converters.Converter.ZG2Uni(item.SendDescription));
                            }

                            sendAdditionalInfoArray.Add(sendAdditionalInfoObject);
                        }

                        // The request body is a single object whose AdditionalInfoData property
                        // holds the array of entries.
                        JObject obj = new JObject();

                        if (obj["AdditionalInfoData"] == null)
                        {
                            obj.Add("AdditionalInfoData", sendAdditionalInfoArray);
                        }
                        else
                        {
                            obj["AdditionalInfoData"] = sendAdditionalInfoArray;
                        }
                        dynamic result = await _DataClient.SaveAdditionalInfo(obj);
                        // Only a status of "success" counts as saved; any other value shows the
                        // failure alert and leaves the user on the page with the list intact.
                        if (result.status.ToString() == "success")
                        {
                            await DisplayAlert(Vellelin, AdditonalInfoSuccessMsg, OK);
                            await Navigation.PopToRootAsync();
                        }
                        else
                        {
                            await DisplayAlert(Vellelin, AdditonalInfoFailMsg, OK);
                        }
                        Loading.IsVisible = false;
                    }
                    // Reached after either answer to the confirmation, hiding the overlay and
                    // re-enabling the button.
                    Loading.IsVisible = false;
                    btnSubmit.IsEnabled = true;
                }
                catch (Exception ex)
                {
                    // Any exception from building the payload or from the save call is logged and
                    // reported to the user as a failed submission.
                    Console.WriteLine(ex.Message);
                    Loading.IsVisible = false;
                    btnSubmit.IsEnabled = true;
                    await DisplayAlert(Vellelin, AdditonalInfoFailMsg, OK);
                }
            });

        }

        private async void btnAddPhotoCamera_Clicked(object sender, EventArgs e)
        {
            try
            {
                var file = await TakeAttachFilePhoto();
                // When the capture is cancelled, the preview and the stored photo fields keep
                // their previous values.
                if (file == null)
                    return;
                imgAddPhoto.BackgroundColor = Color.Black;
                imgAddPhoto.Source = ImageSource.FromFile(file.Path);

                imgAddPhotoPath = file.Path;
                //get image file extension
                imgAddPhotoExtension = System.IO.Path.GetExtension(file.Path);

                // If PhotoName.AddInfoImage were "x" and the photo ends in ".jpg", the name
                // becomes "x.jpg" and is then stored as the Base64 of its UTF-8 bytes, "eC5qcGc=".
                imgAddPhotoName = PhotoName.AddInfoImage + imgAddPhotoExtension;
                byte[] nameBytes = Encoding.UTF8.GetBytes(imgAddPhotoName);
                imgAddPhotoName = Convert.ToBase64String(nameBytes);
            }
            catch(Exception ex)
            {
                // Capture errors are only logged; the user sees no alert.
                Console.WriteLine(ex.Message);
            }
        }

        private async Task<MediaFile> TakeAttachFilePhoto()
        {
            // The media plugin is initialized before every capture, ahead of TakePhotoAsync.
            await CrossMedia.Current.Initialize();

            // Small size and quality 60 keep the captured image file light.
            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                PhotoSize = PhotoSize.Small,
                CompressionQuality = 60
            });
            if (file != null)
                return file;
            else return null;
        }
    }
}
