/*
 * Checks the guarantor form on this loan page. When every check passes, it packs the entered
 * values into a JSON object, stores it under "Guarantor3" in the shared objAllInfo and moves on to
 * the next entry in PageList. The work runs inside a callback given to App.ExecuteIfConnected. It
 * disables btnNext and shows Loading while it runs, and restores both after an alert, after
 * navigation and in the catch. Validation is a single else-if chain, so each tap reports only the
 * first field that is missing or invalid. Which fields and images are required and written depends
 * on PageList[PageNo].pagetype and, for pagetype 2, on loanType.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Util;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.LoanForm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoanApplyGuarantorPage3 : ContentPage
    {
        /// <summary>
        /// Handles the Continue tap. It reads state shared with the rest of the partial page class:
        /// the img...Name and img...Path fields, gender, loanType, isZawGyi, PageList, PageNo and
        /// objAllInfo. It writes back only NrcStatus and objAllInfo.
        /// </summary>
        private async void btnContinueGuarantor_Clicked(object sender, EventArgs e)
        {
            // The whole body, including the button lock, is the callback handed to
            // App.ExecuteIfConnected; the handler does nothing outside it.
            await App.ExecuteIfConnected(async () =>
            {
                // Disabling btnNext before the first await stops a second tap from starting
                // another round of validation and navigation while an alert or the navigation is
                // still pending.
                btnNext.IsEnabled = false;
                Loading.IsVisible = true;
                // Inclusive length bounds used for both the guarantor phone and the company phone:
                // "0912345" (7 characters) passes and "091234" (6) fails. Length counts the raw
                // Text, so surrounding spaces count too.
                int MinPhone = 7, MaxPhone = 20;
                // Age is computed once, up front, from the picker date and reused by the range
                // check further down the chain.
                int age = DateOfBirthValidating.CalculateAge(dpkDateOfBirth.Date);

                try
                {
                    // The order of this chain is the order in which the user is told about
                    // problems: the first failing test shows its alert and the rest are skipped.
                    // Text fields count as empty when they are null or contain only whitespace,
                    // because Trim() == "" is tested after the null test.
                    if (txtGuarantor1Name.Text == null || txtGuarantor1Name.Text.Trim() == "")
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_Name, OK);
                    }
                    else if (txtGuarantor1FatherName.Text == null || txtGuarantor1FatherName.Text.Trim() == "")
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_FatherName, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedMaritalStatusIndex == -1)
                    {

                        // A picker index of -1 means nothing is selected; every Selected...Index
                        // test below uses the same convention. The message is built by joining a
                        // localized prefix, the on-screen label text and the PleaseFill suffix.
                        await DisplayAlert(WaLoan, Guarantor1 + lblMaritalStatus.Text + PleaseFill, OK);
                    }
                    else if (dpkDateOfBirth.Date == DateTime.Now.Date)
                    {
                        // A birth date equal to today's date is treated as not yet picked.
                        // DateTime.Now.Date drops the time of day, so only the calendar day is
                        // compared.
                        await DisplayAlert(WaLoan, Guarantor1 + lblDOB.Text + PleaseFill, OK);
                    }
                    else if (age < LoanRuleData.min_age || age > LoanRuleData.max_age)
                    {
                        // Both bounds are inclusive. If min_age were 20 and max_age 60, ages 20
                        // and 60 would pass while 19 and 61 would show this alert. This test is
                        // reached only after the picker has moved off today's date.
                        await DisplayAlert(WaLoan, DOB + at + " " + Age + " " + LoanRuleData.min_age.ToString() + " " + from + " " + LoanRuleData.max_age.ToString() + " " + must_between, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedNrcStateIndex == -1)
                    {
                        // The NRC parts are checked in the order they are later joined into the
                        // NRC string: state, township, status, serial number.
                        await DisplayAlert(WaLoan, Guarantor1 + NRC + lblNrcState.Text + PleaseFill, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedNrcTownship == null)
                    {
                        // The township is an object rather than an index, and its
                        // nrc_township_code is read when the NRC string is built. It therefore has
                        // to be non-null before the final else branch runs.
                        await DisplayAlert(WaLoan, Guarantor1 + NRC + lblNrcTownship.Text + PleaseFill, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedNrcStatusIndex == -1)
                    {

                        await DisplayAlert(WaLoan, Guarantor1 + NRC + lblNrcStatus.Text + PleaseFill, OK);
                    }
                    else if (txtNrcNo.Text == null)
                    {
                        // This null test must come before the Length test below, because reading
                        // Length on null would throw. An empty string passes this test and is then
                        // rejected by the length rule.
                        await DisplayAlert(WaLoan, Guarantor1 + NRC + lblNrcSerial.Text + PleaseFill, OK);
                    }
                    else if (txtNrcNo.Text.Length < 6)
                    {
                        // The serial number needs at least 6 characters and has no upper bound, so
                        // "12345" fails and "123456" passes. Nothing is trimmed here, so spaces
                        // count toward the length.
                        await DisplayAlert(WaLoan, Guarantor1 + " " + NRC + lblNrcSerial.Text + " " + nrcTotalNo, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedHighestEduIndex == -1)
                    {
                        // Education, house ownership and home type are later stored as raw picker
                        // indexes, so these tests ensure none of the stored values is -1.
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
                        // The current state and township are objects whose names are concatenated
                        // into Address later, so both must be non-null before that concatenation
                        // runs.
                        await DisplayAlert(WaLoan, Guarantor1 + Current + pickerState.Title + PleaseFill, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedTownship == null)
                    {
                        await DisplayAlert(WaLoan, Guarantor1 + Current + pickerTownship.Title + PleaseFill, OK);
                    }
                    else if (txtAddress.Text == null || txtAddress.Text.Trim() == "")
                    {
                        // The address is rejected when it is blank after trimming, but the stored
                        // Address uses the untrimmed text.
                        await DisplayAlert(WaLoan, Guarantor1 + Current + txtAddress.Placeholder + PleaseFill, OK);
                    }
                    else if (txtGuarantor1Relationship.Text == null || txtGuarantor1Relationship.Text.Trim() == "")
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_RS, OK);
                    }
                    else if (txtGuarantor1Phone.Text == null || txtGuarantor1Phone.Text.Trim() == "")
                    {
                        // The blank test comes before the length test below, so Length is never
                        // read on a null Text.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_Phone, OK);
                    }
                    else if (txtGuarantor1Phone.Text.Length < MinPhone || txtGuarantor1Phone.Text.Length > MaxPhone)
                    {
                        // A wrong length gets its own message, separate from the blank case; for
                        // example, a 5-character number shows Invalid_1st_Guarantor_Phone.
                        await DisplayAlert(WaLoan, Invalid_1st_Guarantor_Phone, OK);
                    }
                    else if (txtGuarantor1CompanyName.Text == null || txtGuarantor1CompanyName.Text.Trim() == "")
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_CompanyName, OK);
                    }
                    else if (txtGuarantor1CompanyType.Text == null || txtGuarantor1CompanyType.Text.Trim() == "")
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_CompanyType, OK);
                    }
                    else if ((txtGuarantor1Salary.Text == null || txtGuarantor1Salary.Text.Trim() == "") && PageList[PageNo].pagetype == 1)
                    {
                        // Salary is required only when pagetype is 1. For any other pagetype a
                        // blank salary passes, and the salary is also written to the JSON only for
                        // pagetype 1.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_Salary, OK);
                    }
                    else if (txtGuarantor1CompanyPhone.Text == null || txtGuarantor1CompanyPhone.Text.Trim() == "")
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_CompanyPhone, OK);
                    }
                    else if (txtGuarantor1CompanyPhone.Text.Length < MinPhone || txtGuarantor1CompanyPhone.Text.Length > MaxPhone)
                    {
                        // The company phone uses the same 7-to-20 character bounds as the
                        // guarantor phone, again counted on the untrimmed text.
                        await DisplayAlert(WaLoan, Invalid_1st_Guarantor_CompanyPhone, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedCompanyState == null)
                    {
                        // The company state and township must be non-null because JobAddress reads
                        // their names when it is assembled.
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
                    else if (imgHouseHoldPath == null && PageList[PageNo].pagetype == 0)
                    {
                        // From here on, picked images are checked through their path fields, and a
                        // null path means no image was chosen. The household image is demanded
                        // only for pagetype 0. The JSON, however, receives household fields for
                        // every pagetype other than 1 and 2.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_HouseHold, OK);
                    }
                    else if (imgQTestimonialPath == null && PageList[PageNo].pagetype == 1)
                    {
                        // Each testimonial image belongs to one pagetype: the Q testimonial to
                        // pagetype 1 here, the BNK testimonial to pagetype 2 below.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_Testimonial, OK);
                    }
                    else if (imgBNKTestimonialPath == null && PageList[PageNo].pagetype == 2)
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_BNKTestimonial, OK);
                    }
                    else if (imgNRCFrontPath == null)
                    {
                        // Both NRC images, front and back, are required whatever the pagetype.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_NrcFront, OK);
                    }
                    else if (imgNRCBackPath == null)
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_NrcBack, OK);
                    }
                    else if (imgEmpCardFrontPath == null && PageList[PageNo].pagetype == 1)			//datafitter type
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_ECardFront, OK);
                    }
                    else if (imgEmpCardFrontPath == null && PageList[PageNo].pagetype == 2)			//Business Type
                    {
                        // For pagetype 2 the message for a missing front image depends on
                        // loanType. loanType 2 gets the house-owner text; 0 and every other value
                        // get the employee-card text.
                        if (loanType == 0)          //Car Type
                        {
                            await DisplayAlert(WaLoan, Fill_1st_Guarantor_ECardFront, OK);
                        }
                        else if (loanType == 2)             //House Type
                        {
                            await DisplayAlert(WaLoan, Fill_1st_Guarantor_HouseOwner, OK);
                        }
                        else          //Other Type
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
                        // The back image follows the same loanType split, but loanType 2 shows the
                        // business-owner text here rather than the house-owner text used for the
                        // front image.
                        if (loanType == 0)          //Car Type
                        {
                            await DisplayAlert(WaLoan, Fill_1st_Guarantor_ECardBack, OK);
                        }
                        else if (loanType == 2)             //House Type
                        {
                            await DisplayAlert(WaLoan, Fill_1st_Guarantor_BusinessOwner, OK);
                        }
                        else          //Other Type
                        {
                            await DisplayAlert(WaLoan, Fill_1st_Guarantor_ECardBack, OK);
                        }
                    }
                    else if (imgPayslipPath == null && (PageList[PageNo].pagetype == 1 || (PageList[PageNo].pagetype == 2 && loanType == 0)))
                    {
                        // A payslip is required for pagetype 1, and for pagetype 2 only when
                        // loanType is 0; for example, pagetype 2 with loanType 2 skips this test.
                        // The payslip fields are written to the JSON in exactly these two cases.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_Payslip, OK);
                    }
                    else if (imgNRCSelfiePath == null && (PageList[PageNo].pagetype == 1))
                    {
                        // The selfie image is required only for pagetype 1, which is also the only
                        // branch that writes it to the JSON.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_NRCSelfie, OK);
                    }
                    else
                    {
                        // Reached only when every test above passed. A new JObject is built on
                        // each tap and later stored whole under Guarantor3, so values from an
                        // earlier tap are not carried into it.
                        JObject objGuarantor = new JObject();

                        if (objGuarantor["Name"] == null)
                        {
                            // Every key follows the same pattern: Add when the key is absent,
                            // indexer assignment otherwise. Text is stored unchanged when isZawGyi
                            // equals "unicode" and passed through Converter.ZG2Uni for any other
                            // value.
                            objGuarantor.Add("Name", (isZawGyi == "unicode") ? txtGuarantor1Name.Text : Converter.ZG2Uni(txtGuarantor1Name.Text));
                        }
                        else
                        {
                            objGuarantor["Name"] = (isZawGyi == "unicode") ? txtGuarantor1Name.Text : Converter.ZG2Uni(txtGuarantor1Name.Text);
                        }

                        if (objGuarantor["FatherName"] == null)
                        {
                            objGuarantor.Add("FatherName", (isZawGyi == "unicode") ? txtGuarantor1FatherName.Text : Converter.ZG2Uni(txtGuarantor1FatherName.Text));
                        }
                        else
                        {
                            objGuarantor["FatherName"] = (isZawGyi == "unicode") ? txtGuarantor1FatherName.Text : Converter.ZG2Uni(txtGuarantor1FatherName.Text);
                        }

                        // A null or empty spouse name is stored as an empty string, so SpouseName
                        // is always present. A whitespace-only name does not count as empty here
                        // and is stored like any other text.
                        if (txtGuarantor1SpouseName.Text == "" || txtGuarantor1SpouseName.Text == null)
                        {
                            objGuarantor["SpouseName"] = Convert.ToString("");
                        }
                        else
                        {
                            if (objGuarantor["SpouseName"] == null)
                            {
                                objGuarantor.Add("SpouseName", (isZawGyi == "unicode") ? txtGuarantor1SpouseName.Text : Converter.ZG2Uni(txtGuarantor1SpouseName.Text));
                            }
                            else
                            {
                                objGuarantor["SpouseName"] = (isZawGyi == "unicode") ? txtGuarantor1SpouseName.Text : Converter.ZG2Uni(txtGuarantor1SpouseName.Text);
                            }
                        }

                        // Maps status picker indexes 0 to 5 onto localized TextResources strings
                        // and keeps the result in the NrcStatus field, which is embedded in the
                        // NRC string.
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

                        // The NRC string is the state index plus one, a slash, the township's
                        // nrc_township_code, the status text and the typed serial number. For
                        // example, state index 11 gives the prefix "12/", which is then followed
                        // by the code, the status text and a serial such as "123456". Unlike the
                        // name fields, none of these parts goes through the converter.
                        String strNrc = (LoanApplyGuarantorViewModel.SelectedNrcStateIndex + 1).ToString() + "/" + LoanApplyGuarantorViewModel.SelectedNrcTownship.nrc_township_code.ToString() + NrcStatus + txtNrcNo.Text;

                        if (objGuarantor["NRC"] == null)
                        {
                            objGuarantor.Add("NRC", strNrc);
                        }
                        else
                        {
                            objGuarantor["NRC"] = strNrc;
                        }

                        if (objGuarantor["Gender"] == null)
                        {
                            // gender is a page field set outside this method and copied as it is.
                            objGuarantor.Add("Gender", gender);
                        }
                        else
                        {
                            objGuarantor["Gender"] = gender;
                        }

                        // Email is optional and not validated. Null or empty is stored as an empty
                        // string; any other text is stored as typed, without conversion.
                        if (txtEmail.Text == "" || txtEmail.Text == null)
                        {
                            if (objGuarantor["Email"] == null)
                            {
                                objGuarantor.Add("Email", string.Empty);
                            }
                            else
                            {
                                objGuarantor["Email"] = string.Empty;
                            }
                        }
                        else
                        {
                            if (objGuarantor["Email"] == null)
                            {
                                objGuarantor.Add("Email", txtEmail.Text);
                            }
                        }

                        if (objGuarantor["DOB"] == null)
                        {
                            // DOB uses the custom pattern dd-MMM-yyyy, so 5 March 1990 becomes
                            // "05-Mar-1990" under an English culture. MMM takes its abbreviated
                            // month names from the current culture.
                            objGuarantor.Add("DOB", dpkDateOfBirth.Date.ToString("dd-MMM-yyyy"));
                        }
                        else
                        {
                            objGuarantor["DOB"] = dpkDateOfBirth.Date.ToString("dd-MMM-yyyy");
                        }

                        if (objGuarantor["Education"] == null)
                        {
                            // Education, marital status, house ownership and house type are stored
                            // as integer picker indexes, not as displayed text, so the item order
                            // in each picker defines the values sent on.
                            objGuarantor.Add("Education", LoanApplyGuarantorViewModel.SelectedHighestEduIndex);
                        }
                        else
                        {
                            objGuarantor["Education"] = LoanApplyGuarantorViewModel.SelectedHighestEduIndex;
                        }

                        if (objGuarantor["MaritalStatus"] == null)
                        {
                            objGuarantor.Add("MaritalStatus", LoanApplyGuarantorViewModel.SelectedMaritalStatusIndex);
                        }
                        else
                        {
                            objGuarantor["MaritalStatus"] = LoanApplyGuarantorViewModel.SelectedMaritalStatusIndex;
                        }

                        if (objGuarantor["HouseOwn"] == null)
                        {
                            objGuarantor.Add("HouseOwn", LoanApplyGuarantorViewModel.SelectedHouseOwnershipIndex);
                        }
                        else
                        {
                            objGuarantor["HouseOwn"] = LoanApplyGuarantorViewModel.SelectedHouseOwnershipIndex;
                        }

                        if (objGuarantor["HouseType"] == null)
                        {
                            objGuarantor.Add("HouseType", LoanApplyGuarantorViewModel.SelectedHomeTypeIndex);
                        }
                        else
                        {
                            objGuarantor["HouseType"] = LoanApplyGuarantorViewModel.SelectedHomeTypeIndex;
                        }

                        if (objGuarantor["Address"] == null)
                        {
                            // Address joins the typed address, the township name and the state
                            // name, in that order, with the "၊" separator. In the converted branch
                            // each of the three parts is converted on its own and the separator is
                            // added unchanged.
                            objGuarantor.Add("Address", (isZawGyi == "unicode") ? txtAddress.Text + "၊" + LoanApplyGuarantorViewModel.SelectedTownship.township_name + "၊" + LoanApplyGuarantorViewModel.SelectedState.state_name : Converter.ZG2Uni(txtAddress.Text) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedTownship.township_name) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedState.state_name));
                        }
                        else
                        {
                            objGuarantor["Address"] = (isZawGyi == "unicode") ? txtAddress.Text + "၊" + LoanApplyGuarantorViewModel.SelectedTownship.township_name + "၊" + LoanApplyGuarantorViewModel.SelectedState.state_name : Converter.ZG2Uni(txtAddress.Text) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedTownship.township_name) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedState.state_name);
                        }

                        if (objGuarantor["Relation"] == null)
                        {
                            objGuarantor.Add("Relation", (isZawGyi == "unicode") ? txtGuarantor1Relationship.Text : Converter.ZG2Uni(txtGuarantor1Relationship.Text));
                        }
                        else
                        {
                            objGuarantor["Relation"] = (isZawGyi == "unicode") ? txtGuarantor1Relationship.Text : Converter.ZG2Uni(txtGuarantor1Relationship.Text);
                        }

                        if (objGuarantor["Phone"] == null)
                        {
                            // Phone numbers go through the same unicode-or-convert choice as the
                            // name fields, even though they were validated only by length.
                            objGuarantor.Add("Phone", (isZawGyi == "unicode") ? txtGuarantor1Phone.Text : Converter.ZG2Uni(txtGuarantor1Phone.Text));
                        }
                        else
                        {
                            objGuarantor["Phone"] = (isZawGyi == "unicode") ? txtGuarantor1Phone.Text : Converter.ZG2Uni(txtGuarantor1Phone.Text);
                        }

                        if (objGuarantor["JobName"] == null)
                        {
                            objGuarantor.Add("JobName", (isZawGyi == "unicode") ? txtGuarantor1CompanyName.Text : Converter.ZG2Uni(txtGuarantor1CompanyName.Text));
                        }
                        else
                        {
                            objGuarantor["JobName"] = (isZawGyi == "unicode") ? txtGuarantor1CompanyName.Text : Converter.ZG2Uni(txtGuarantor1CompanyName.Text);
                        }

                        if (objGuarantor["JobPosition"] == null)
                        {
                            objGuarantor.Add("JobPosition", (isZawGyi == "unicode") ? txtGuarantor1CompanyType.Text : Converter.ZG2Uni(txtGuarantor1CompanyType.Text));
                        }
                        else
                        {
                            objGuarantor["JobPosition"] = (isZawGyi == "unicode") ? txtGuarantor1CompanyType.Text : Converter.ZG2Uni(txtGuarantor1CompanyType.Text);
                        }

                        // The image fields written from here depend on pagetype. Pagetype 1 adds
                        // salary plus the Q testimonial, employee card, payslip and selfie images.
                        // Pagetype 2 adds the BNK testimonial and employee card images, plus the
                        // payslip when loanType is 0. Any other value adds the household image.
                        // Each image contributes a Name key and a Path key, taken from the
                        // matching img...Name and img...Path fields.
                        if (PageList[PageNo].pagetype == 1)         //datafitter type
                        {
                            if (objGuarantor["Salary"] == null)
                            {
                                // Salary is stored as the entered text, not parsed as a number;
                                // only non-blankness was checked above, and only for this
                                // pagetype.
                                objGuarantor.Add("Salary", (isZawGyi == "unicode") ? txtGuarantor1Salary.Text : Converter.ZG2Uni(txtGuarantor1Salary.Text));
                            }
                            else
                            {
                                objGuarantor["Salary"] = (isZawGyi == "unicode") ? txtGuarantor1Salary.Text : Converter.ZG2Uni(txtGuarantor1Salary.Text);
                            }

                            if (objGuarantor["QTestimonialName"] == null)
                            {
                                objGuarantor.Add("QTestimonialName", imgQTestimonialName);
                            }
                            else
                            {
                                objGuarantor["QTestimonialName"] = imgQTestimonialName;
                            }

                            if (objGuarantor["EmpCardFrontName"] == null)
                            {
                                objGuarantor.Add("EmpCardFrontName", imgEmpCardFrontName);
                            }
                            else
                            {
                                objGuarantor["EmpCardFrontName"] = imgEmpCardFrontName;
                            }

                            if (objGuarantor["EmpCardBackName"] == null)
                            {
                                objGuarantor.Add("EmpCardBackName", imgEmpCardBackName);
                            }
                            else
                            {
                                objGuarantor["EmpCardBackName"] = imgEmpCardBackName;
                            }

                            if (objGuarantor["PayslipName"] == null)
                            {
                                objGuarantor.Add("PayslipName", imgPayslipName);
                            }
                            else
                            {
                                objGuarantor["PayslipName"] = imgPayslipName;
                            }

                            if (objGuarantor["NRCSelfieName"] == null)
                            {
                                objGuarantor.Add("NRCSelfieName", imgNRCSelfieName);
                            }
                            else
                            {
                                objGuarantor["NRCSelfieName"] = imgNRCSelfieName;
                            }

                            // For pagetype 1, each of these paths (Q testimonial, both employee
                            // card sides, payslip, selfie) was required to be non-null by the
                            // chain above.
                            if (objGuarantor["QTestimonialPath"] == null)
                            {
                                objGuarantor.Add("QTestimonialPath", imgQTestimonialPath);
                            }
                            else
                            {
                                objGuarantor["QTestimonialPath"] = imgQTestimonialPath;
                            }

                            if (objGuarantor["EmpCardFrontPath"] == null)
                            {
                                objGuarantor.Add("EmpCardFrontPath", imgEmpCardFrontPath);
                            }
                            else
                            {
                                objGuarantor["EmpCardFrontPath"] = imgEmpCardFrontPath;
                            }

                            if (objGuarantor["EmpCardBackPath"] == null)
                            {
                                objGuarantor.Add("EmpCardBackPath", imgEmpCardBackPath);
                            }
                            else
                            {
                                objGuarantor["EmpCardBackPath"] = imgEmpCardBackPath;
                            }

                            if (objGuarantor["PayslipPath"] == null)
                            {
                                objGuarantor.Add("PayslipPath", imgPayslipPath);
                            }
                            else
                            {
                                objGuarantor["PayslipPath"] = imgPayslipPath;
                            }

                            if (objGuarantor["NRCSelfiePath"] == null)
                            {
                                objGuarantor.Add("NRCSelfiePath", imgNRCSelfiePath);
                            }
                            else
                            {
                                objGuarantor["NRCSelfiePath"] = imgNRCSelfiePath;
                            }
                        }
                        else if (PageList[PageNo].pagetype == 2)      //Business Type
                        {
                            // Within the pagetype 2 branch, the payslip is written only here, for
                            // loanType 0, matching the only pagetype 2 case in which the chain
                            // demanded it.
                            if (loanType == 0)      //Car Loan
                            {
                                if (objGuarantor["PayslipName"] == null)
                                {
                                    objGuarantor.Add("PayslipName", imgPayslipName);
                                }
                                else
                                {
                                    objGuarantor["PayslipName"] = imgPayslipName;
                                }

                                if (objGuarantor["PayslipPath"] == null)
                                {
                                    objGuarantor.Add("PayslipPath", imgPayslipPath);
                                }
                                else
                                {
                                    objGuarantor["PayslipPath"] = imgPayslipPath;
                                }
                            }

                            // The employee card front and back keys are written for every loanType
                            // under pagetype 2. That includes loanType 2, where the alerts above
                            // called these images house-owner and business-owner images.
                            if (objGuarantor["BNKTestimonialName"] == null)
                            {
                                objGuarantor.Add("BNKTestimonialName", imgBNKTestimonialName);
                            }
                            else
                            {
                                objGuarantor["BNKTestimonialName"] = imgBNKTestimonialName;
                            }

                            if (objGuarantor["EmpCardFrontName"] == null)
                            {
                                objGuarantor.Add("EmpCardFrontName", imgEmpCardFrontName);
                            }
                            else
                            {
                                objGuarantor["EmpCardFrontName"] = imgEmpCardFrontName;
                            }

                            if (objGuarantor["EmpCardBackName"] == null)
                            {
                                objGuarantor.Add("EmpCardBackName", imgEmpCardBackName);
                            }
                            else
                            {
                                objGuarantor["EmpCardBackName"] = imgEmpCardBackName;
                            }

                            if (objGuarantor["BNKTestimonialPath"] == null)
                            {
                                objGuarantor.Add("BNKTestimonialPath", imgBNKTestimonialPath);
                            }
                            else
                            {
                                objGuarantor["BNKTestimonialPath"] = imgBNKTestimonialPath;
                            }

                            if (objGuarantor["EmpCardFrontPath"] == null)
                            {
                                objGuarantor.Add("EmpCardFrontPath", imgEmpCardFrontPath);
                            }
                            else
                            {
                                objGuarantor["EmpCardFrontPath"] = imgEmpCardFrontPath;
                            }

                            if (objGuarantor["EmpCardBackPath"] == null)
                            {
                                objGuarantor.Add("EmpCardBackPath", imgEmpCardBackPath);
                            }
                            else
                            {
                                objGuarantor["EmpCardBackPath"] = imgEmpCardBackPath;
                            }
                        }
                        else
                        {
                            // This branch runs for every pagetype other than 1 and 2, while the
                            // household path was demanded above only when pagetype is 0.
                            if (objGuarantor["HouseHoldName"] == null)
                            {
                                objGuarantor.Add("HouseHoldName", imgHouseHoldName);
                            }
                            else
                            {
                                objGuarantor["HouseHoldName"] = imgHouseHoldName;
                            }

                            if (objGuarantor["HouseHoldPath"] == null)
                            {
                                objGuarantor.Add("HouseHoldPath", imgHouseHoldPath);
                            }
                            else
                            {
                                objGuarantor["HouseHoldPath"] = imgHouseHoldPath;
                            }
                        }

                        if (objGuarantor["JobAddress"] == null)
                        {
                            // JobAddress is assembled the same way as Address: the company
                            // address, company township name and company state name joined by "၊",
                            // each part converted separately when isZawGyi is not "unicode".
                            objGuarantor.Add("JobAddress", (isZawGyi == "unicode") ? txtGuarantorCompanyAddress.Text + "၊" + LoanApplyGuarantorViewModel.SelectedCompanyTownship.township_name + "၊" + LoanApplyGuarantorViewModel.SelectedCompanyState.state_name : Converter.ZG2Uni(txtGuarantorCompanyAddress.Text) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedCompanyTownship.township_name) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedCompanyState.state_name));
                        }
                        else
                        {
                            objGuarantor["JobAddress"] = (isZawGyi == "unicode") ? txtGuarantorCompanyAddress.Text + "၊" + LoanApplyGuarantorViewModel.SelectedCompanyTownship.township_name + "၊" + LoanApplyGuarantorViewModel.SelectedCompanyState.state_name : Converter.ZG2Uni(txtGuarantorCompanyAddress.Text) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedCompanyTownship.township_name) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedCompanyState.state_name);
                        }

                        if (objGuarantor["JobPhoneNo"] == null)
                        {
                            objGuarantor.Add("JobPhoneNo", (isZawGyi == "unicode") ? txtGuarantor1CompanyPhone.Text : Converter.ZG2Uni(txtGuarantor1CompanyPhone.Text));
                        }
                        else
                        {
                            objGuarantor["JobPhoneNo"] = (isZawGyi == "unicode") ? txtGuarantor1CompanyPhone.Text : Converter.ZG2Uni(txtGuarantor1CompanyPhone.Text);
                        }

                        // The NRC front and back names and paths are written for every pagetype,
                        // matching the checks that required both NRC images regardless of
                        // pagetype.
                        if (objGuarantor["NRCFrontName"] == null)
                        {
                            objGuarantor.Add("NRCFrontName", imgNRCFrontName);
                        }
                        else
                        {
                            objGuarantor["NRCFrontName"] = imgNRCFrontName;
                        }

                        if (objGuarantor["NRCBackName"] == null)
                        {
                            objGuarantor.Add("NRCBackName", imgNRCBackName);
                        }
                        else
                        {
                            objGuarantor["NRCBackName"] = imgNRCBackName;
                        }

                        if (objGuarantor["NRCFrontPath"] == null)
                        {
                            objGuarantor.Add("NRCFrontPath", imgNRCFrontPath);
                        }
                        else
                        {
                            objGuarantor["NRCFrontPath"] = imgNRCFrontPath;
                        }

                        if (objGuarantor["NRCBackPath"] == null)
                        {
                            objGuarantor.Add("NRCBackPath", imgNRCBackPath);
                        }
                        else
                        {
                            objGuarantor["NRCBackPath"] = imgNRCBackPath;
                        }

                        // The finished object is attached to the shared objAllInfo under
                        // Guarantor3. JObject.Add throws on a duplicate property name, so the
                        // indexer is used when the key already exists. As a result, tapping
                        // Continue again after coming back to this page replaces the earlier
                        // entry.
                        if (objAllInfo["Guarantor3"] == null)
                        {
                            objAllInfo.Add(new JProperty("Guarantor3", objGuarantor));
                        }
                        else
                        {
                            objAllInfo["Guarantor3"] = objGuarantor;
                        }

                        // Continues to position PageNo + 1 in PageList, passing the whole
                        // objAllInfo so later pages see this guarantor together with everything
                        // gathered before it.
                        var pc = new PageDynamic(Navigation);
                        pc.NavigatePage(objAllInfo, PageList, PageNo + 1);
                    }

                    // Reached after either an alert or navigation, so the button and spinner are
                    // restored on every path that does not throw. After a failed check the user
                    // stays on this page with Continue usable again.
                    btnNext.IsEnabled = true;
                    Loading.IsVisible = false;
                }
                catch (Exception ex)
                {
                    // On any exception inside the try, the button and spinner are restored the
                    // same way and only the exception message is written to the console; no alert
                    // is shown to the user.
                    btnNext.IsEnabled = true;
                    Loading.IsVisible = false;
                    Console.WriteLine(ex.Message);
                }
            });
        }
    }
}
