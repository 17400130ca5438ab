/*
 * Field declarations for the family member form: NRC pickers and entry, a date picker, gender
 * images, and editors for name, occupation, relationship and phone. They also include a Telerik
 * RadListView for the members added, plus Add and Next buttons.
 */
using SellaLor.Util;
using Telerik.XamarinForms.DataControls;
using Xamarin.Forms;

namespace SellaLor.Pages.LoanForm
{
    // The controls FamilyMemberInfoPage's InitializeComponent builds and no piece declares; WaLoan is the VelleLin text.
    public partial class FamilyMemberInfoPage : ContentPage
    {
        StackLayout stkNetworkStatus, stkFamilyMember;
        Label lblNetwork, lblName, lblGender, lblDOB, lblNIRC, lblNrcState, lblNrcTownship, lblNrcStatus, lblNrcSerial;
        Label lblEconomicRelation, lblOccupation, lblRelationship, lblPhone, lblLoading;
        Editor txtFamilyMemberName, txtFamilyMemberOccupation, txtFamilyMemberRelationship, txtFamilyMemberPhone, ExtraApplyText;
        Entry txtNrcNo;
        Image imgGentlemanTap, imgLadyTap;
        DatePicker dpkDateOfBirth;
        CustomPicker pickerNrcState, pickerNrcTownship, pickerNrcStatus, pickerEconomicRelation;
        RadListView listViewFamilyInfo;
        Button btnAdd, btnNext;
        AbsoluteLayout Loading;

        /// <summary>
        /// An expression body, so every read returns VelleLin's value at that moment rather than
        /// one copied at construction.
        /// </summary>
        string WaLoan => VelleLin;
    }
}
