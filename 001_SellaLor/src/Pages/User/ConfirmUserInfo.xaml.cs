/*
 * Shows a confirmation screen with a user's name, NRC and phone number, read from a JSON object,
 * with captions and values converted to Zawgyi unless the global setting is "unicode". The
 * constructor stores the user data and loan rule and sets the captions. The Appearing handler
 * fills in the values. Edit goes back to the previous page, and Continue moves on to the one-time
 * page, passing the same data along.
 */
using Newtonsoft.Json.Linq;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Pages.ZALMENIX;
using SellaLor.Util;
using System;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.User
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmUserInfo : ContentPage
    {
        JObject UserInfo;
        Loan_Rule LoanRuleData;
        /// <summary>
        /// Copied from the global setting when the page is constructed, so changing the global
        /// later does not affect an already open page.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        public ConfirmUserInfo(JObject Data, Loan_Rule LRule)
        {
            this.UserInfo = Data;
            this.LoanRuleData = LRule;
            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            // Any value other than exactly "unicode" takes the Zawgyi branch.
            if (isZawGyi == "unicode")
            {
                lblName.Text = TextResources.Name;
                lblNIRC.Text = TextResources.NIRC;
                BtnContinue.Text = TextResources.Continue;
                BtnEdit.Text = TextResources.Edit;
                lblTitle.Text = TextResources.Confirm_User_Info;
                lblPhone.Text = TextResources.Phone;
            }
            else
            {
                lblName.Text = Converter.Uni2ZG(TextResources.Name);
                lblNIRC.Text = Converter.Uni2ZG(TextResources.NIRC);
                BtnContinue.Text = Converter.Uni2ZG(TextResources.Continue);
                BtnEdit.Text = Converter.Uni2ZG(TextResources.Edit);
                lblTitle.Text = Converter.Uni2ZG(TextResources.Confirm_User_Info);
                lblPhone.Text = Converter.Uni2ZG(TextResources.Phone);
            }

        }

        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            base.OnAppearing();

            try
            {
                // GetValue returns null for a missing key, so ToString throws and the catch below
                // handles it; fields filled before the failing key keep their values and later
                // ones stay unset.
                imgUserPhoto.Source = UserInfo.GetValue("UserProfilePhotoPath").ToString();
                if (isZawGyi == "unicode")
                {
                    txtUserName.Text = UserInfo.GetValue("Name").ToString();
                }
                else
                {
                    txtUserName.Text = Converter.Uni2ZG(UserInfo.GetValue("Name").ToString());
                }
                if (isZawGyi == "unicode")
                {
                    txtUserNrc.Text = UserInfo.GetValue("NRC").ToString();
                }
                else
                {
                    txtUserNrc.Text = Converter.Uni2ZG(UserInfo.GetValue("NRC").ToString());
                }
                if (isZawGyi == "unicode")
                {
                    // The prefix is added in front of the stored digits, so "123456789" is shown
                    // as "09123456789"; the Zawgyi branch converts only the stored part.
                    txtUserPhone.Text = "09" + UserInfo.GetValue("phoneNumber").ToString();
                }
                else
                {
                    txtUserPhone.Text = "09" + Converter.Uni2ZG(UserInfo.GetValue("phoneNumber").ToString());
                }
            }
            catch (Exception er)
            {
                Console.WriteLine(er.Message);
            }
        } 

        async void BtnEdit_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        async void BtnContinue_Clicked(object sender, EventArgs e)
        {
            MFIotp mFIotp = new MFIotp();
            // Each tap creates a new MFIotp and passes it with the unchanged user data and loan
            // rule.
            await Navigation.PushAsync(new ZALMENIXOneTimePage(UserInfo, this.LoanRuleData, mFIotp, null));
        }
    }
}
