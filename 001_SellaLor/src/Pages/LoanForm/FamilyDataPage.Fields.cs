/*
 * Field declarations for the income and expenditure form: section layouts, a label and an Editor
 * for each amount, a network status row, a Next button and a loading overlay. Being plain fields,
 * they stay null until assigned, so nothing may read them before that.
 */
using Xamarin.Forms;

namespace SellaLor.Pages.LoanForm
{
    // The controls FamilyDataPage's InitializeComponent builds and no piece declares.
    public partial class FamilyDataPage : ContentPage
    {
        StackLayout stkNetworkStatus, stackFamily, stackBusiness, stackFamilyExpenditure;
        Label lblNetwork, titleFamilyIncome, businessIncome, familyExpenditure, lblLoading;
        Label lblTotalFamilyIncome, lblTotalBusinessIncome, lblCapitalRaw, lblOtherCost, lblBusinessNetProfit;
        Label lblFood, lblEducationMedical, lblClothing, lblLightingWater, lblHouseRent, lblMiscellaneous;
        Editor entryTotalFamilyIncome, entryTotalBusinessIncome, entryCapitalRaw, entryOtherCost, entryBusinessNetProfit;
        Editor entryFood, entryEducationMedical, entryClothing, entryLightingWater, entryHouseRent, entryMiscellaneous, ExtraApplyText;
        Button btnNext;
        AbsoluteLayout loading;
    }
}
