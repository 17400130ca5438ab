/*
 * Shows a Xamarin.Forms page with the navigation bar hidden and fills its two labels and start
 * button from localized text resources, converting each string with Converter.Uni2ZG unless the
 * global text setting is "unicode". The constructor keeps the loan, customer group and three id
 * lists it is given in fields.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SellaLor.Models;
using System.Collections.ObjectModel;
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Util;

namespace SellaLor.Pages.ZALMENIX.Verify
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerifyPage : ContentPage
    {
        Loan_Rule Transfer;
        CustomerGroupMemberModel CGModel;
        int Count;
        ObservableCollection<ZALMENIXLicenseAreaModel> LicenseArea;
        List<long> stidlist, twidlist, allstlist;

        public ObservableCollection<string> Items { get; set; }

        string isZawGyi = GlobalFunction.isZawGyi;

        /// <summary>
        /// The three lists are stored by reference, so changes the caller makes to them later are
        /// visible through these fields.
        /// </summary>
        public VerifyPage(Loan_Rule LoanData, List<long> stlist, List<long> twlist, List<long> alllist, CustomerGroupMemberModel cgData)
        {
            Transfer = LoanData;
            CGModel = cgData;
            stidlist = stlist;
            twidlist = twlist;
            allstlist = alllist;

            NavigationPage.SetHasNavigationBar(this, false);
            // InitializeComponent creates the named XAML elements Verify1, Verify2 and btn_Start,
            // so it must run before the texts below are assigned.
            InitializeComponent();

            Count = 0;
            // Only the exact string "unicode" keeps the resources unchanged; any other value,
            // including null, takes the converted branch.
            if (isZawGyi == "unicode")
            {
                Verify1.Text = TextResources.Company_Want_To_Know_More_about_You;
                Verify2.Text = TextResources.Would_You_Like_To_Fillup;
                btn_Start.Text = TextResources.Start_Now;
            }
            else
            {
                Verify1.Text = Converter.Uni2ZG(TextResources.Company_Want_To_Know_More_about_You);
                Verify2.Text = Converter.Uni2ZG(TextResources.Would_You_Like_To_Fillup);
                btn_Start.Text = Converter.Uni2ZG(TextResources.Start_Now);
            }
        }
        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
        }
    }
}
