/*
 * Saves a group photo for one customer group and tells the user how it went. A view binds
 * EncodeImg and Customer_groupID, then runs SaveGroupPhotoCommand, which sends both values to the
 * IGroupLoanService obtained from DependencyService. The reply's data.statuscode decides the
 * outcome. Success shows an alert and then pops the page. Failure shows an alert and leaves the
 * page open, and an exception shows the same failure alert. Alert text is passed through
 * Converter.Uni2ZG unless isZawGyi is "unicode".
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Services;
using SellaLor.Util;
using SellaLor.ViewModels.Base;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages
{
    public class GroupPhotoViewModel : BaseViewModel
    {
        public Command SaveGroupPhotoCommand { get; set; }

        public string EncodeImg
        {
            get { return encodeImg; }
            set { SetProperty(ref encodeImg, value); }
        }
        public long Customer_groupID
        {
            get { return customer_groupID; }
            set { SetProperty(ref customer_groupID, value); }
        }
        private Page myPage;
        /// <summary>
        /// Copied from GlobalFunction.isZawGyi once, when the view model is created, so a later
        /// change to the global does not affect this instance.
        /// </summary>
        private string isZawGyi = GlobalFunction.isZawGyi;
        private IGroupLoanService _DataClient;
        private string encodeImg = "";
        private long customer_groupID = 0;

        public GroupPhotoViewModel(Page myPage) : base(null)
        {
             this.myPage = myPage;
            _DataClient = DependencyService.Get<IGroupLoanService>();

            //Command

            SaveGroupPhotoCommand = new Command(async () => await ExecuteSaveGroupPhotoCommand());
        }

        /// <summary>
        /// IsBusy keeps the command from running twice at once: a second tap during a save returns
        /// at once. The finally block clears the flag on every path, including exceptions.
        /// </summary>
        private async Task ExecuteSaveGroupPhotoCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;


            try
            {

                dynamic result = await _DataClient.SaveGroupPhoto(EncodeImg, Customer_groupID);
                // The reply is read as dynamic, so a missing "data" or "statuscode" key fails at
                // run time and lands in the catch block, which shows the failure alert. Only the
                // string "1" counts as success; for example "0" takes the failure branch.
                if (result["data"]["statuscode"].ToString() == "1")
                {
                    if (isZawGyi == "unicode")
                    {
                        String Waloan = TextResources.Group_Photo_Save_Success;
                        String ok = TextResources.OK;
                        await myPage.DisplayAlert("Waloan", Waloan, ok);
                    }
                    else
                    {
                        String Waloan =Converter.Uni2ZG( TextResources.Group_Photo_Save_Success);
                        String ok = Converter.Uni2ZG(TextResources.OK);
                        await myPage.DisplayAlert("Waloan", Waloan, ok);
                    }
                    // Because DisplayAlert is awaited first, the page is popped only after the
                    // user dismisses the success alert.
                    await myPage.Navigation.PopAsync();
                }
                else
                {
                    if (isZawGyi == "unicode")
                    {
                        String Waloan = TextResources.Group_Photo_Save_Fail;
                        String ok = TextResources.OK;
                        await myPage.DisplayAlert("Waloan", Waloan, ok);
                    }
                    else
                    {
                        String Waloan = Converter.Uni2ZG( TextResources.Group_Photo_Save_Fail);
                        String ok = Converter.Uni2ZG(TextResources.OK);
                        await myPage.DisplayAlert("Waloan", Waloan, ok);
                    }

                }

            }
            catch (Exception)
            {
                String Waloan = isZawGyi == "unicode" ? TextResources.Group_Photo_Save_Fail : Converter.Uni2ZG(TextResources.Group_Photo_Save_Fail);
                String ok = isZawGyi == "unicode" ? TextResources.OK : Converter.Uni2ZG(TextResources.OK);
                await myPage.DisplayAlert("Waloan", Waloan, ok);
            }

            finally
            {
                IsBusy = false;
            }



        }
    }
}
