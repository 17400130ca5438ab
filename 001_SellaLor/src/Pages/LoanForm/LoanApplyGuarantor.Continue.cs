/*
 * Handles the Continue tap on the first-guarantor loan page. It checks the form fields and the
 * chosen images in a fixed order and shows an alert for the first check that fails; if all pass,
 * it packs the entries into a JObject stored under "Guarantor1" in objAllInfo and moves to the
 * next page. Which documents are required, and which image keys are written, depend on
 * PageList[PageNo].pagetype and, for type 2, on loanType. Text is stored as typed when isZawGyi is
 * "unicode" and is passed through Converter.ZG2Uni otherwise. The page fields objAllInfo, PageList
 * and PageNo are read here, and objAllInfo is also written, as are the image name and path fields.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.LatestVersion;
using Plugin.Messaging;
using SellaLor.Localization;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using SellaLor.ViewModels;
using SellaLor.Converters;
using FFImageLoading.Forms;
using SellaLor.Util;
using SellaLor.Extensions;
using Newtonsoft.Json.Linq;
using System.Drawing;
using Image = Xamarin.Forms.Image;

namespace SellaLor.Pages.LoanForm
{
    public partial class LoanApplyGuarantor : ContentPage
    {

        /// <summary>
        /// Async void event handler, so the caller gets no task to await; errors raised inside the
        /// try below are caught and logged here.
        /// </summary>
        async void btnContinueGuarantor_Clicked(object sender, EventArgs e)
        {
            // The whole validation and save runs as the delegate handed to App.ExecuteIfConnected.
            await App.ExecuteIfConnected(async () =>
            {
                // The button is disabled and the loader shown for the whole run so a second tap
                // doesn't start a parallel pass; both are restored after the if-chain and again in
                // the catch.
                btnNext.IsEnabled = false;
                Loading.IsVisible = true;
                // Inclusive phone length bounds shared by the personal and the company phone: 6
                // characters fail, 7 and 20 pass, 21 fails. Length counts raw characters, so
                // spaces count too.
                int minphone = 7;
                int maxphone = 20;
                // Age is computed from the picker date before any check runs and is compared with
                // LoanRuleData.min_age and max_age further down.
                var age = DateOfBirthValidating.CalculateAge(dpkDateOfBirth.Date);
                try
                {
                    // Each else-if is one rule. Only the first failing rule shows its alert, then
                    // the chain ends and control drops to re-enabling the button, so reordering
                    // branches changes which message the user sees first. Blank means null, or
                    // nothing left after Trim.
                    if (txtGuarantor1Name.Text == null || txtGuarantor1Name.Text.Trim() == "")
                    {
                        // Trim is used only for the blank test; the untrimmed text is what gets
                        // stored in the JSON later.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_Name, OK);
                    }

                    else if (txtGuarantor1FatherName.Text == null || txtGuarantor1FatherName.Text.Trim() == "")
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_FatherName, OK);
                    }


                    else if (LoanApplyGuarantorViewModel.SelectedMaritalStatusIndex == -1)
                    {
                        // Pickers report -1 when nothing is chosen. Messages are built by joining
                        // localized pieces with the label text, here Guarantor1, the marital
                        // status label and PleaseFill.
                        await DisplayAlert(WaLoan, Guarantor1 + lblMaritalStatus.Text + PleaseFill, OK);
                    }

                    else if (dpkDateOfBirth.Date == DateTime.Now.Date)
                    {
                        // A birth date equal to today's date counts as not picked; this runs
                        // before the age rule so the user is asked to pick a date instead of being
                        // told the age is out of range.
                        await DisplayAlert(WaLoan, Guarantor1 + lblDOB.Text + PleaseFill, OK);
                    }

                    else if (age < LoanRuleData.min_age || age > LoanRuleData.max_age)
                    {
                        // Bounds are inclusive: with min_age 18 and max_age 60, ages 18 and 60
                        // pass while 17 and 61 fail. The message joins the localized words and
                        // both bounds with spaces.
                        await DisplayAlert(WaLoan, DOB + at + " " + Age + " " + LoanRuleData.min_age.ToString() + " " + from + " " + LoanRuleData.max_age.ToString() + " " + must_between, OK);
                    }


                    else if (LoanApplyGuarantorViewModel.SelectedNrcStateIndex == -1)
                    {
                        // The NRC is checked in four parts (state, township, status, serial) that
                        // are later joined into one NRC string.
                        await DisplayAlert(WaLoan, Guarantor1 + NRC + lblNrcState.Text + PleaseFill, OK);
                    }

                    else if (LoanApplyGuarantorViewModel.SelectedNrcTownship == null)
                    {
                        await DisplayAlert(WaLoan, Guarantor1 + NRC + lblNrcTownship.Text + PleaseFill, OK);
                    }

                    else if (LoanApplyGuarantorViewModel.SelectedNrcStatusIndex == -1)
                    {
                        await DisplayAlert(WaLoan, Guarantor1 + NRC + lblNrcStatus.Text + PleaseFill, OK);
                    }

                    else if (txtNrcNo.Text == null)
                    {
                        // Null is tested before Length so the next branch can read Length; an
                        // empty string is not null and falls through to the length rule.
                        await DisplayAlert(WaLoan, Guarantor1 + NRC + lblNrcSerial.Text + PleaseFill, OK);
                    }
                    else if (txtNrcNo.Text.Length < 6)
                    {
                        // The serial needs at least 6 characters, with no upper bound and no digit
                        // check: "12345" fails, while "123456" or any longer text passes.
                        await DisplayAlert(WaLoan, Guarantor1 + " " + NRC + lblNrcSerial.Text + " " + nrcTotalNo, OK);
                    }

                    else if (LoanApplyGuarantorViewModel.SelectedHighestEduIndex == -1)
                    {
                        await DisplayAlert(WaLoan, Guarantor1 + lblHighestEdu.Text + PleaseFill, OK);
                    }

                    else if (LoanApplyGuarantorViewModel.SelectedHouseOwnershipIndex == -1)
                    {
                        await DisplayAlert(WaLoan, Guarantor1 + lblHouseOwnership.Text + PleaseFill, OK);
                    }

                    else if (LoanApplyGuarantorViewModel.SelectedHomeTypeIndex == -1)
                    {
                        await DisplayAlert(WaLoan, Guarantor1 + lblHomeType.Text + PleaseFill, OK);
                    }

                    else if (LoanApplyGuarantorViewModel.SelectedState == null)
                    {
                        // State and township are model objects, not indexes, so null means
                        // unchosen; their names are appended to the address later, which relies on
                        // these checks having passed.
                        await DisplayAlert(WaLoan, Guarantor1 + Current + pickerState.Title + PleaseFill, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedTownship == null)
                    {
                        await DisplayAlert(WaLoan, Guarantor1 + Current + pickerTownship.Title + PleaseFill, OK);
                    }
                    else if (txtAddress.Text == null || txtAddress.Text.Trim() == "")
                    {
                        await DisplayAlert(WaLoan, Guarantor1 + Current + txtAddress.Placeholder + PleaseFill, OK);
                    }

                    else if (txtGuarantor1Relationship.Text == null || txtGuarantor1Relationship.Text.Trim() == "")
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_RS, OK);
                    }

                    else if (txtGuarantor1Phone.Text == null || txtGuarantor1Phone.Text.Trim() == "")
                    {
                        // Null or blank is caught here, so the length rule next reads Length on a
                        // non-null string.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_Phone, OK);
                    }
                    else if (txtGuarantor1Phone.Text.Length < minphone || txtGuarantor1Phone.Text.Length > maxphone)
                    {
                        // Reached when the phone text has fewer than 7 or more than 20 characters,
                        // measured on the untrimmed text.
                        await DisplayAlert(WaLoan, Invalid_1st_Guarantor_Phone, OK);
                    }
                    else if (txtGuarantor1CompanyName.Text == null || txtGuarantor1CompanyName.Text.Trim() == "")
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_CompanyName, OK);
                    }

                    else if (txtGuarantor1CompanyType.Text == null || txtGuarantor1CompanyType.Text.Trim() == "")
                    {
                        // Company name and company type are required for every page type; only the
                        // salary rule below depends on the type.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_CompanyType, OK);
                    }

                    else if ((txtGuarantor1Salary.Text == null || txtGuarantor1Salary.Text.Trim() == "") && PageList[PageNo].pagetype == 1)
                    {
                        // Salary is required only when the page type is 1, and it is written to
                        // the JSON only for that type.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_Salary, OK);
                    }

                    else if (txtGuarantor1CompanyPhone.Text == null || txtGuarantor1CompanyPhone.Text.Trim() == "")
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_CompanyPhone, OK);
                    }
                    else if (txtGuarantor1CompanyPhone.Text.Length < minphone || txtGuarantor1CompanyPhone.Text.Length > maxphone)
                    {
                        // Same 7 to 20 character range as the personal phone.
                        await DisplayAlert(WaLoan, Invalid_1st_Guarantor_CompanyPhone, OK);
                    }

                    else if (LoanApplyGuarantorViewModel.SelectedCompanyState == null)
                    {
                        // Company location messages are prefixed with the company-info label
                        // instead of Guarantor1.
                        await DisplayAlert(WaLoan, lblCompanyInfo.Text + pickerGuarantorCompanyState.Title + PleaseFill, OK);
                    }

                    else if (LoanApplyGuarantorViewModel.SelectedCompanyTownship == null)
                    {
                        await DisplayAlert(WaLoan, lblCompanyInfo.Text + pickerGuarantorCompanyTownship.Title + PleaseFill, OK);
                    }

                    else if (txtGuarantorCompanyAddress.Text == null || txtGuarantorCompanyAddress.Text.Trim() == "")
                    {
                        await DisplayAlert(WaLoan, lblCompanyInfo.Text + txtGuarantorCompanyAddress.Placeholder + PleaseFill, OK);

                    }

                    else if (imgHouseHoldPath == null && (PageList[PageNo].pagetype == 0))
                    {
                        // Document rules by page type: type 0 needs the household image, type 1
                        // the Q testimonial and type 2 the BNK testimonial. The NRC front and back
                        // images after these are checked whatever the type.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_HouseHold, OK);

                    }
                    else if (imgQTestimonialPath == null && PageList[PageNo].pagetype == 1)
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_Testimonial, OK);

                    }
                    else if (imgBNKTestimonialPath == null && PageList[PageNo].pagetype == 2)
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_BNKTestimonial, OK);

                    }
                    else if (imgNRCFrontPath == null)
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_NrcFront, OK);

                    }

                    else if (imgNRCBackPath == null)
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_NrcBack, OK);

                    }

                    else if (imgEmpCardFrontPath == null && PageList[PageNo].pagetype == 1)
                    {
                        // On page type 1 the employee card front is required whatever the
                        // loanType.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_ECardFront, OK);
                    }
                    else if (imgEmpCardFrontPath == null && PageList[PageNo].pagetype == 2)
                    {
                        // On page type 2 the same imgEmpCardFrontPath slot is checked for every
                        // loanType; only the wording changes, asking for the house-owner document
                        // when loanType is 2 and for the employee card otherwise.
                        if(loanType == 0)
                        {
                            await DisplayAlert(WaLoan, Fill_1st_Guarantor_ECardFront, OK);
                        }
                        else if(loanType == 2)
                        {
                            await DisplayAlert(WaLoan, Fill_1st_Guarantor_HouseOwner, OK);
                        }
                        else
                        {
                            await DisplayAlert(WaLoan, Fill_1st_Guarantor_ECardFront, OK);
                        }

                    }
                    else if (imgEmpCardBackPath == null && PageList[PageNo].pagetype == 1)
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_ECardBack, OK);
                    }
                    else if (imgEmpCardBackPath == null && PageList[PageNo].pagetype == 2)
                    {
                        // Mirrors the front-side rule: loanType 2 asks for the business-owner
                        // document in the imgEmpCardBackPath slot, and any other loanType asks for
                        // the employee card back.
                        if(loanType == 0)
                        {
                            await DisplayAlert(WaLoan, Fill_1st_Guarantor_ECardBack, OK);
                        }
                        else if(loanType == 2)
                        {
                            await DisplayAlert(WaLoan, Fill_1st_Guarantor_BusinessOwner, OK);
                        }
                        else
                        {
                            await DisplayAlert(WaLoan, Fill_1st_Guarantor_ECardBack, OK);
                        }

                    }
                    else if (imgPayslipPath == null && (PageList[PageNo].pagetype == 1 || (PageList[PageNo].pagetype == 2 && loanType == 0)))
                    {
                        // A payslip is needed for page type 1, and for page type 2 only when
                        // loanType is 0; the JSON below writes the payslip keys under the same
                        // conditions.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_Payslip, OK);
                    }
                    else if (imgNRCSelfiePath == null && PageList[PageNo].pagetype == 1)
                    {
                        // The NRC selfie is required only on page type 1.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_NRCSelfie, OK);

                    }

                    else
                    {
                        // All checks passed. A fresh JObject is built on each successful tap, and
                        // the required fields read below are non-blank or chosen because the chain
                        // above rejected those cases.
                        JObject guar = new JObject();


                        // JObject.Add throws if the key already exists, while the indexer replaces
                        // the value; every key goes through this test-then-Add-or-set pattern so
                        // either case is handled.
                        if(guar["Name"] == null)
                        {
                            // When isZawGyi is "unicode" the text is stored as typed; any other
                            // value sends it through Converter.ZG2Uni first. The same choice is
                            // applied to every free-text field below.
                            guar.Add("Name", isZawGyi == "unicode" ? txtGuarantor1Name.Text : Converter.ZG2Uni(txtGuarantor1Name.Text));
                        }
                        else
                        {
                            guar["Name"] = isZawGyi == "unicode" ? txtGuarantor1Name.Text : Converter.ZG2Uni(txtGuarantor1Name.Text);
                        }
                        if (guar["FatherName"] == null)
                        {
                            guar.Add("FatherName", isZawGyi == "unicode" ? txtGuarantor1FatherName.Text : Converter.ZG2Uni(txtGuarantor1FatherName.Text));
                        }
                        else
                        {
                            guar["FatherName"] = isZawGyi == "unicode" ? txtGuarantor1FatherName.Text : Converter.ZG2Uni(txtGuarantor1FatherName.Text);

                        }
                        // The spouse name is optional and was never validated: empty or null is
                        // stored as an empty string, so the key is present either way.
                        if(txtGuarantor1SpouseName.Text == "" || txtGuarantor1SpouseName.Text == null)
                        {
                            guar["SpouseName"] = Convert.ToString("");
                        }
                        else if (guar["SpouseName"] == null)
                        {
                            guar.Add("SpouseName", isZawGyi == "unicode" ? txtGuarantor1SpouseName.Text : Converter.ZG2Uni(txtGuarantor1SpouseName.Text));
                        }
                        else
                        {
                            guar["SpouseName"] = isZawGyi == "unicode" ? txtGuarantor1SpouseName.Text : Converter.ZG2Uni(txtGuarantor1SpouseName.Text);
                        }


                        // Maps status picker indexes 0 to 5 to a localized status text held in the
                        // page field NrcStatus. Any other index leaves NrcStatus with whatever
                        // value it already had; -1 was rejected by validation.
                        if (LoanApplyGuarantorViewModel.SelectedNrcStatusIndex == 0)
                        {
                            NrcStatus = TextResources.NRC_Citizen;
                        }
                        else if (LoanApplyGuarantorViewModel.SelectedNrcStatusIndex == 1)
                        {
                            NrcStatus = TextResources.NRC_AssociateCitizen;
                        }
                        else if (LoanApplyGuarantorViewModel.SelectedNrcStatusIndex == 2)
                        {
                            NrcStatus = TextResources.NRC_NaturalizedCitizen;
                        }

                        else if (LoanApplyGuarantorViewModel.SelectedNrcStatusIndex == 3)
                        {
                            NrcStatus = TextResources.NRC_NationalVerification;
                        }

                        else if (LoanApplyGuarantorViewModel.SelectedNrcStatusIndex == 4)
                        {
                            NrcStatus = TextResources.NRC_Monk;
                        }

                        else if (LoanApplyGuarantorViewModel.SelectedNrcStatusIndex == 5)
                        {
                            NrcStatus = TextResources.NRC_Nun;
                        }


                        // The state part is the 1-based picker position: index 0 gives "1", index
                        // 11 gives "12".
                        string prezi = (LoanApplyGuarantorViewModel.SelectedNrcStateIndex + 1).ToString();
                        // Reads SelectedNrcTownship, which the validation chain has already
                        // ensured is not null.
                        string township = LoanApplyGuarantorViewModel.SelectedNrcTownship.nrc_township_code.ToString();
                        string nrcstatus = NrcStatus;
                        string nrcno = txtNrcNo.Text;
                        // A slash follows only the state part: for state index 0, township code T,
                        // status text S and serial 123456 the result is "1/" + T + S + "123456",
                        // with no other separators.
                        string nrc = prezi + "/" + township + nrcstatus + nrcno;

                        if (guar["NRC"] == null)
                        {
                            guar.Add("NRC", nrc);
                        }
                        else
                        {
                            guar["NRC"] = nrc;
                        }


                        // gender is a page field and is stored as it stands.
                        if (guar["Gender"] == null)
                        {
                            guar.Add("Gender", gender);
                        }
                        else
                        {
                            guar["Gender"] = gender;
                        }

                        // Email is not validated; a blank or null entry is stored as an empty
                        // string so the key exists.
                        if (txtEmail.Text == "" || txtEmail.Text == null)
                        {
                            if (guar["Email"] == null)
                            {
                                guar.Add("Email", string.Empty);
                            }
                            else
                            {
                                guar["Email"] = string.Empty;
                            }
                        }
                        else if (guar["Email"] == null)
                        {
                            guar.Add("Email", txtEmail.Text);
                        }

                        if (guar["DOB"] == null)
                        {
                            // Day, abbreviated month and four-digit year, so 5 March 1990 becomes
                            // 05-Mar-1990 under an English culture; the month text follows the
                            // current culture.
                            guar.Add("DOB", dpkDateOfBirth.Date.ToString("dd-MMM-yyyy"));
                        }
                        else
                        {
                            guar["DOB"] = dpkDateOfBirth.Date.ToString("dd-MMM-yyyy");
                        }

                        // Education, marital status, house ownership and house type are stored as
                        // picker indexes, not texts, so their meaning depends on the order of the
                        // picker items.
                        if (guar["Education"] == null)
                        {
                            guar.Add("Education", LoanApplyGuarantorViewModel.SelectedHighestEduIndex);
                        }
                        else
                        {
                            guar["Education"] = LoanApplyGuarantorViewModel.SelectedHighestEduIndex;
                        }

                        if (guar["MaritalStatus"] == null)
                        {
                            guar.Add("MaritalStatus", LoanApplyGuarantorViewModel.SelectedMaritalStatusIndex);
                        }
                        else
                        {
                            guar["MaritalStatus"] = LoanApplyGuarantorViewModel.SelectedMaritalStatusIndex;
                        }

                        if (guar["HouseOwn"] == null)
                        {
                            guar.Add("HouseOwn", LoanApplyGuarantorViewModel.SelectedHouseOwnershipIndex);
                        }
                        else
                        {
                            guar["HouseOwn"] = LoanApplyGuarantorViewModel.SelectedHouseOwnershipIndex;
                        }

                        if (guar["HouseType"] == null)
                        {
                            guar.Add("HouseType", LoanApplyGuarantorViewModel.SelectedHomeTypeIndex);
                        }
                        else
                        {
                            guar["HouseType"] = LoanApplyGuarantorViewModel.SelectedHomeTypeIndex;

                        }

                        // Free text, township name and state name joined by the ၊ character. In
                        // the non-unicode case each of the three parts is converted on its own,
                        // and the separator is added unconverted.
                        if (guar["Address"] == null)
                        {
                            guar.Add("Address", isZawGyi == "unicode" ? txtAddress.Text + "၊" + LoanApplyGuarantorViewModel.SelectedTownship.township_name + "၊" + LoanApplyGuarantorViewModel.SelectedState.state_name : Converter.ZG2Uni(txtAddress.Text) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedTownship.township_name) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedState.state_name));

                        }
                        else
                        {
                            guar["Address"] = isZawGyi == "unicode" ? txtAddress.Text + "၊" + LoanApplyGuarantorViewModel.SelectedTownship.township_name + "၊" + LoanApplyGuarantorViewModel.SelectedState.state_name : Converter.ZG2Uni(txtAddress.Text) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedTownship.township_name) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedState.state_name);

                        }

                        if (guar["Relation"] == null)
                        {
                            guar.Add("Relation", isZawGyi == "unicode" ? txtGuarantor1Relationship.Text : Converter.ZG2Uni(txtGuarantor1Relationship.Text));

                        }
                        else
                        {
                            guar["Relation"] = isZawGyi == "unicode" ? txtGuarantor1Relationship.Text : Converter.ZG2Uni(txtGuarantor1Relationship.Text);


                        }

                        if (guar["Phone"] == null)
                        {
                            // Phone numbers get the same conversion choice as the other text
                            // fields.
                            guar.Add("Phone", isZawGyi == "unicode" ? txtGuarantor1Phone.Text : Converter.ZG2Uni(txtGuarantor1Phone.Text));

                        }
                        else
                        {
                            guar["Phone"] = isZawGyi == "unicode" ? txtGuarantor1Phone.Text : Converter.ZG2Uni(txtGuarantor1Phone.Text);

                        }

                        // The company name field goes under JobName and the company type field
                        // under JobPosition.
                        if (guar["JobName"] == null)
                        {
                            guar.Add("JobName", isZawGyi == "unicode" ? txtGuarantor1CompanyName.Text : Converter.ZG2Uni(txtGuarantor1CompanyName.Text));

                        }
                        else
                        {
                            guar["JobName"] = isZawGyi == "unicode" ? txtGuarantor1CompanyName.Text : Converter.ZG2Uni(txtGuarantor1CompanyName.Text);

                        }

                        if (guar["JobPosition"] == null)
                        {
                            guar.Add("JobPosition", isZawGyi == "unicode" ? txtGuarantor1CompanyType.Text : Converter.ZG2Uni(txtGuarantor1CompanyType.Text));

                        }
                        else
                        {
                            guar["JobPosition"] = isZawGyi == "unicode" ? txtGuarantor1CompanyType.Text : Converter.ZG2Uni(txtGuarantor1CompanyType.Text);

                        }

                        // Page-type image keys: type 1 writes salary plus Q testimonial, employee
                        // card, payslip and selfie keys; type 2 writes BNK testimonial and
                        // employee card keys, plus payslip keys for loanType 0; any other type, 0
                        // included, writes the household keys.
                        if (PageList[PageNo].pagetype == 1)
                        {

                            if (guar["Salary"] == null)
                            {
                                // Salary is stored as text; it is not parsed as a number.
                                guar.Add("Salary", isZawGyi == "unicode" ? txtGuarantor1Salary.Text : Converter.ZG2Uni(txtGuarantor1Salary.Text));

                            }
                            else
                            {
                                guar["Salary"] = isZawGyi == "unicode" ? txtGuarantor1Salary.Text : Converter.ZG2Uni(txtGuarantor1Salary.Text);
                            }


                            // Each image is stored twice, its name under a ...Name key and its
                            // path under a ...Path key, both taken from page fields.
                            if (guar["QTestimonialName"] == null)
                            {
                                guar.Add("QTestimonialName", imgQTestimonialName);
                            }
                            else
                            {
                                guar["QTestimonialName"] = imgQTestimonialName;
                            }


                            if (guar["EmpCardFrontName"] == null)
                            {
                                guar.Add("EmpCardFrontName", imgEmpCardFrontName);

                            }
                            else
                            {
                                guar["EmpCardFrontName"] = imgEmpCardFrontName;

                            }

                            if (guar["EmpCardBackName"] == null)
                            {
                                guar.Add("EmpCardBackName", imgEmpCardBackName);

                            }
                            else
                            {
                                guar["EmpCardBackName"] = imgEmpCardBackName;

                            }

                            if (guar["PayslipName"] == null)
                            {
                                guar.Add("PayslipName", imgPayslipName);

                            }
                            else
                            {
                                guar["PayslipName"] = imgPayslipName;

                            }

                            if (guar["NRCSelfieName"] == null)
                            {
                                guar.Add("NRCSelfieName", imgNRCSelfieName);
                            }
                            else
                            {
                                guar["NRCSelfieName"] = imgNRCSelfieName;
                            }

                            if (guar["QTestimonialPath"] == null)
                            {
                                guar.Add("QTestimonialPath", imgQTestimonialPath);
                            }
                            else
                            {
                                guar["QTestimonialPath"] = imgQTestimonialPath;
                            }

                            if (guar["EmpCardFrontPath"] == null)
                            {
                                guar.Add("EmpCardFrontPath", imgEmpCardFrontPath);

                            }
                            else
                            {
                                guar["EmpCardFrontPath"] = imgEmpCardFrontPath;

                            }

                            if (guar["EmpCardBackPath"] == null)
                            {
                                guar.Add("EmpCardBackPath", imgEmpCardBackPath);

                            }
                            else
                            {
                                guar["EmpCardBackPath"] = imgEmpCardBackPath;

                            }

                            if (guar["PayslipPath"] == null)
                            {
                                guar.Add("PayslipPath", imgPayslipPath);

                            }
                            else
                            {
                                guar["PayslipPath"] = imgPayslipPath;

                            }

                            if (guar["NRCSelfiePath"] == null)
                            {
                                guar.Add("NRCSelfiePath", imgNRCSelfiePath);
                            }
                            else
                            {
                                guar["NRCSelfiePath"] = imgNRCSelfiePath;
                            }
                        }

                        else if (PageList[PageNo].pagetype == 2)
                        {
                            // For loanType 0 the payslip keys are written, matching the validation
                            // that required a payslip in this case.
                            if (loanType == 0)
                            {
                                if (guar["PayslipName"] == null)
                                {
                                    guar.Add("PayslipName", imgPayslipName);
                                }
                                else
                                {
                                    guar["PayslipName"] = imgPayslipName;
                                }

                            

                                if (guar["PayslipPath"] == null)
                                {
                                    guar.Add("PayslipPath", imgPayslipPath);
                                }
                                else
                                {
                                    guar["PayslipPath"] = imgPayslipPath;
                                }
                            }

                            // Type 2 always writes the BNK testimonial keys, which validation
                            // required for this type.
                            if (guar["BNKTestimonialName"] == null)
                            {
                                guar.Add("BNKTestimonialName", imgBNKTestimonialName);
                            }
                            else
                            {
                                guar["BNKTestimonialName"] = imgBNKTestimonialName;
                            }

                            // The employee card keys are written for every loanType on type 2,
                            // including loanType 2, where those slots hold the house-owner and
                            // business-owner images checked above.
                            if (guar["EmpCardFrontName"] == null)
                            {
                                guar.Add("EmpCardFrontName", imgEmpCardFrontName);

                            }
                            else
                            {
                                guar["EmpCardFrontName"] = imgEmpCardFrontName;

                            }

                            if (guar["EmpCardBackName"] == null)
                            {
                                guar.Add("EmpCardBackName", imgEmpCardBackName);

                            }
                            else
                            {
                                guar["EmpCardBackName"] = imgEmpCardBackName;

                            }

                            if (guar["BNKTestimonialPath"] == null)
                            {
                                guar.Add("BNKTestimonialPath", imgBNKTestimonialPath);
                            }
                            else
                            {
                                guar["BNKTestimonialPath"] = imgBNKTestimonialPath;
                            }

                            if (guar["EmpCardFrontPath"] == null)
                            {
                                guar.Add("EmpCardFrontPath", imgEmpCardFrontPath);

                            }
                            else
                            {
                                guar["EmpCardFrontPath"] = imgEmpCardFrontPath;

                            }

                            if (guar["EmpCardBackPath"] == null)
                            {
                                guar.Add("EmpCardBackPath", imgEmpCardBackPath);

                            }
                            else
                            {
                                guar["EmpCardBackPath"] = imgEmpCardBackPath;

                            }
                        }

                        else
                        {
                            // Reached for page type 0 and for any type other than 1 or 2.
                            if (guar["HouseHoldName"] == null)
                            {
                                guar.Add("HouseHoldName", imgHouseHoldName);
                            }
                            else
                            {
                                guar["HouseHoldName"] = imgHouseHoldName;
                            }

                            if (guar["HouseHoldPath"] == null)
                            {
                                guar.Add("HouseHoldPath", imgHouseHoldPath);
                            }
                            else
                            {
                                guar["HouseHoldPath"] = imgHouseHoldPath;
                            }
                        }

                        // The company address uses the same join as the personal address, with the
                        // company township and state that validation required to be chosen.
                        if (guar["JobAddress"] == null)
                        {
                            guar.Add("JobAddress", isZawGyi == "unicode" ? txtGuarantorCompanyAddress.Text + "၊" + LoanApplyGuarantorViewModel.SelectedCompanyTownship.township_name + "၊" + LoanApplyGuarantorViewModel.SelectedCompanyState.state_name : Converter.ZG2Uni(txtGuarantorCompanyAddress.Text) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedCompanyTownship.township_name) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedCompanyState.state_name));

                        }
                        else
                        {
                            guar["JobAddress"] = isZawGyi == "unicode" ? txtGuarantorCompanyAddress.Text + "၊" + LoanApplyGuarantorViewModel.SelectedCompanyTownship.township_name + "၊" + LoanApplyGuarantorViewModel.SelectedCompanyState.state_name : Converter.ZG2Uni(txtGuarantorCompanyAddress.Text) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedCompanyTownship.township_name) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedCompanyState.state_name);

                        }

                        if (guar["JobPhoneNo"] == null)
                        {
                            // The company phone goes under JobPhoneNo.
                            guar.Add("JobPhoneNo", isZawGyi == "unicode" ? txtGuarantor1CompanyPhone.Text : Converter.ZG2Uni(txtGuarantor1CompanyPhone.Text));

                        }
                        else
                        {
                            guar["JobPhoneNo"] = isZawGyi == "unicode" ? txtGuarantor1CompanyPhone.Text : Converter.ZG2Uni(txtGuarantor1CompanyPhone.Text);

                        }



                        // NRC front and back names and paths are written for every page type,
                        // matching the NRC image checks that apply to every type.
                        if (guar["NRCFrontName"] == null)
                        {
                            guar.Add("NRCFrontName", imgNRCFrontName);
                        }
                        else
                        {
                            guar["NRCFrontName"] = imgNRCFrontName;
                        }

                        if (guar["NRCBackName"] == null)
                        {
                            guar.Add("NRCBackName", imgNRCBackName);
                        }
                        else
                        {
                            guar["NRCBackName"] = imgNRCBackName;
                        }

                        if (guar["NRCFrontPath"] == null)
                        {
                            guar.Add("NRCFrontPath", imgNRCFrontPath);
                        }
                        else
                        {
                            guar["NRCFrontPath"] = imgNRCFrontPath;
                        }

                        if (guar["NRCBackPath"] == null)
                        {
                            guar.Add("NRCBackPath", imgNRCBackPath);
                        }
                        else
                        {
                            guar["NRCBackPath"] = imgNRCBackPath;
                        }

                        // Guarantor1 in the shared objAllInfo is added on the first pass and
                        // replaced on later passes, so objAllInfo keeps a single Guarantor1 entry.
                        if (objAllInfo["Guarantor1"] == null)
                        {
                            objAllInfo.Add(new JProperty("Guarantor1", guar));
                        }
                        else
                        {
                            objAllInfo["Guarantor1"] = guar;
                        }

                        // A new PageDynamic is created with this page's Navigation and asked to
                        // show the entry at PageNo + 1 in PageList, carrying objAllInfo along.
                        PageDynamic pg = new PageDynamic(Navigation);
                        pg.NavigatePage(objAllInfo, PageList, PageNo + 1);
                    }

                    // Runs after a failed check and after navigation alike, so the button and
                    // loader are reset in both cases.
                    btnNext.IsEnabled = true;
                    Loading.IsVisible = false;
                }
                catch (Exception ex)
                {
                    btnNext.IsEnabled = true;
                    Loading.IsVisible = false;
                    // The exception is only written to the console; the user sees no alert, just
                    // the button re-enabled and the loader hidden.
                    Console.WriteLine(ex.Message);
                }
            });
        }
    }
}
