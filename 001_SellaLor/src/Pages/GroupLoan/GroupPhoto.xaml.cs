/*
 * Shows a page where a group photo is taken with the device camera and passed to
 * GroupPhotoViewModel for saving. The constructor copies the group id and the type and lock flags
 * from the member model, sets localized texts, and shows the existing photo or a camera
 * placeholder. Tapping the photo checks the lock and type flags, then takes a small photo, stores
 * its file path and enables the save button. Saving sends the path and group id to the view model,
 * runs its command and disables the button.
 */
using System;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.GroupLoan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupPhoto : ContentPage
    {
        /// <summary>
        /// Holds the file path of the last captured photo, not encoded image data. It stays null
        /// until a photo is taken.
        /// </summary>
        string _encodeImg;
        string checkLeader;
        string Waloan, OK, CheckLeader;
        GroupPhotoViewModel _groupPhotoViewModel;
        long customer_groupid = 0;
        /// <summary>
        /// Must be true for the camera to open. When it is false, the tap shows the CheckLeader
        /// message instead.
        /// </summary>
        bool type = false;
        /// <summary>
        /// When true, every tap only shows the "Group is lock..." alert, whatever type is.
        /// </summary>
        bool _islock = false;

        /// <summary>
        /// Only the exact value "unicode" keeps resource texts unchanged. Any other value sends
        /// each label and alert text through Converter.Uni2ZG.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        public GroupPhoto(CustomerGroupMemberModel objGP)
        {
            InitializeComponent();
            customer_groupid = objGP.customer_groupid;
            type = objGP.type;
            _islock = objGP.islocked;
            // The view model gets a reference to this page and is kept in a field so the save
            // handler can set its properties later.
            BindingContext = _groupPhotoViewModel = new GroupPhotoViewModel(this);
              if (isZawGyi == "unicode")
            {
                Title = TextResources.Group_Photo;
                takeGroupPhoto.Text = TextResources.Take_Group_Photo;
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                CheckLeader = TextResources.Check_Leader_OrNot;
                saveGroupPhoto.Text = TextResources.Save_Password;
            }
            else
            {
                Title = Converter.Uni2ZG(TextResources.Group_Photo);
                takeGroupPhoto.Text = Converter.Uni2ZG(TextResources.Take_Group_Photo);
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
                CheckLeader = Converter.Uni2ZG(TextResources.Check_Leader_OrNot);
                saveGroupPhoto.Text = Converter.Uni2ZG(TextResources.Save_Password);
            }
            if (objGP != null)
            {
                // A stored photo is shown as is. Without one, CameraBtn.png acts as the tap
                // target.
                if ((objGP.groupPhoto) != null)
                    groupPhoto.Source = objGP.groupPhoto;
                else
                    groupPhoto.Source = "CameraBtn.png";
            }
            else
                groupPhoto.Source = "CameraBtn.png";
        }

        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();

            // Connectivity is read only when the page appears, so the banner does not change while
            // the page stays open.
            var access = Connectivity.NetworkAccess;
            if (access == NetworkAccess.Internet)
            {
                lblNetwork.Text = "";
                stkNetworkStatus.IsVisible = false;
            }
            else
            {
                lblNetwork.Text = "No Internet Connection...";
                stkNetworkStatus.IsVisible = true;
            }
        }
        async void Tapped_GroupPhoto(object sender, EventArgs e)
        {
            try
            {
                if (!_islock)
                {
                    if (type)
                    {
                        // The media plugin is initialized before its camera capability flags are
                        // read.
                        await CrossMedia.Current.Initialize();

                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await DisplayAlert("No Camera", "No camera available.", "OK");
                            return;
                        }

                        var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                        {
                            PhotoSize = PhotoSize.Small,
                            CompressionQuality = 60,
                        });

                        // A null file leaves the previous image, path and button state unchanged.
                        if (file != null)
                        {
                            // The factory reopens the photo file each time the image source asks
                            // for a stream.
                            groupPhoto.Source = ImageSource.FromStream(() => { return file.GetStream(); });
                            _encodeImg = file.Path;
                            saveGroupPhoto.IsEnabled = true;
                        }
                    }
                    else
                    {
                        await DisplayAlert(Waloan, CheckLeader, OK);
                    }
                }
                else
                {
                    await DisplayAlert(Waloan, "Group is lock...", OK);
                }
            }
            catch (Exception)
            {
            }
        }

        private async void SaveGroupPhoto_Clicked(object sender, EventArgs e)
        {
            await App.ExecuteIfConnected(async () => 
            {
                try
                {
                    // The path and group id are assigned before Execute(null), which passes no
                    // parameter of its own.
                    _groupPhotoViewModel.EncodeImg = _encodeImg;
                    _groupPhotoViewModel.Customer_groupID = customer_groupid;
                    _groupPhotoViewModel.SaveGroupPhotoCommand.Execute(null);
                    // After Execute returns, the button is disabled, so another save needs a new
                    // photo from Tapped_GroupPhoto.
                    saveGroupPhoto.IsEnabled = false;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            });
        }
    }
}
