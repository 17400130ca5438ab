/*
 * Handles the Continue tap on a guarantor step of the loan form. It first checks the guarantor's
 * text boxes, pickers and attached document images in a fixed order; at the first gap it shows a
 * localized alert and stops. When every check passes, it packs the answers into a JSON object.
 * Which salary and document fields are required and written depends on PageList[PageNo].pagetype
 * and, for type 2, on loanType. The finished object is stored under "Guarantor2" in the shared
 * objAllInfo, which is then handed with PageList to PageDynamic to open page PageNo + 1.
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
    public partial class LoanApplyGuarantorPage2 : ContentPage
    {
        /// <summary>
        /// Event handler for the continue button, declared async void as Xamarin.Forms click
        /// handlers are. It reads the page's Entry, DatePicker and LoanApplyGuarantorViewModel
        /// state, and writes to the page-level objAllInfo, which is passed on to the next page.
        /// </summary>
        async void btnContinueGuarantor_Clicked(Object sender, EventArgs e)
        {
            // All work runs inside the async delegate handed to App.ExecuteIfConnected. Whether
            // the delegate runs at all is decided by that helper, not by this handler.
            await App.ExecuteIfConnected(async () =>
            {
                // Disables btnNext and shows the Loading indicator while the checks and the save
                // run. Both are restored at the end of the try block and again in the catch, so
                // they come back whether validation fails, navigation starts or an exception is
                // thrown.
                btnNext.IsEnabled = false;
                Loading.IsVisible = true;

                //Phone length
                int i = 7;
                // i and k bound both phone checks below, inclusive: 7 to 20 characters pass, so a
                // 6-character entry is rejected and a 20-character one is accepted. Length is
                // counted on the raw text, so leading or trailing spaces count toward it.
                int k = 20;

                // The age is computed once from the picked birth date, before any check runs. It
                // is compared inclusively with LoanRuleData.min_age and max_age further down.
                int age = DateOfBirthValidating.CalculateAge(dpkDateOfBirth.Date);

                // The checks form one else-if chain, so only the first unmet rule raises an alert.
                // The JSON is built and the next page opened only in the final else, once every
                // rule above has passed. The order of the branches is the order in which the user
                // is prompted.
                try
                {
                    //Guarantor
                    if (txtGuarantor1Name.Text == null || txtGuarantor1Name.Text.Trim() == "") //Guarantor (ဓါတ်ခံ) 1 ၏ --- အမည် ကို ဖြည့်ပါ။
                    {
                        // A text box counts as empty when its text is null or is blank after Trim.
                        // The same test is used for every required text box below.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_Name, OK);
                    }
                    else if (txtGuarantor1FatherName.Text == null || txtGuarantor1FatherName.Text.Trim() == "") //Guarantor 1 ၏ ခမည် ကို ဖြည့်ပါ။
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_FatherName, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedMaritalStatusIndex == -1)//Guarantor 1 ၏ အိမ်ထောင်စက် ရွေးချယ်ပါ။
                    {

                        // Picker selections are read from LoanApplyGuarantorViewModel, where an
                        // index of -1 means nothing is selected. The alert text is assembled from
                        // the Guarantor1 prefix, the field's label text and PleaseFill.
                        await DisplayAlert(WaLoan, Guarantor1 + lblMaritalStatus.Text + PleaseFill, OK);
                    }
                    else if (dpkDateOfBirth.Date == DateTime.Now.Date) //Guarantor 1 ၏ မွေးသက္ကရာဇ် ရွေးချယ်ပါ။
                    {
                        // A birth date equal to today's date is treated as not chosen, so the user
                        // must move the picker before the age rule is reached.
                        await DisplayAlert(WaLoan, Guarantor1 + lblDOB.Text + PleaseFill, OK);
                    }
                    else if (age < LoanRuleData.min_age || age > LoanRuleData.max_age)
                    {
                        // With min_age 18 and max_age 60, an age of 17 or 61 gets this alert,
                        // while 18 and 60 pass. The message is stitched from localized pieces,
                        // with the two limits inserted as text.
                        await DisplayAlert(WaLoan, DOB + at + " " + Age + " " + LoanRuleData.min_age.ToString() + " " + from + " " + LoanRuleData.max_age.ToString() + " " + must_between, OK);

                    }
                    else if (LoanApplyGuarantorViewModel.SelectedNrcStateIndex == -1) //Guarantor 1 ၏ NRC တိုင်းဒေသကြီး ရွေးချယ်ပါ။
                    {
                        // The NRC parts are checked in the order they are later joined: state
                        // index, township object, status index, then the serial number.
                        await DisplayAlert(WaLoan, Guarantor1 + NRC + lblNrcState.Text + PleaseFill, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedNrcTownship == null) //Guarantor 1 ၏ NRC မြို့နယ် ရွေးချယ်ပါ။
                    {
                        // The township is a whole object, checked for null, because its
                        // nrc_township_code is read later when the NRC string is built.
                        await DisplayAlert(WaLoan, Guarantor1 + NRC + lblNrcTownship.Text + PleaseFill, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedNrcStatusIndex == -1) //Guarantor 1 ၏ NRC အမျိုးအစား နိုင်ငံသား ရွေးချယ်ပါ။
                    {
                        await DisplayAlert(WaLoan, Guarantor1 + NRC + lblNrcStatus.Text + PleaseFill, OK);
                    }
                    else if (txtNrcNo.Text == null) //Guarantor 1 ၏ NRC အမှတ် 6 လုံး ရွေးချယ်ပါ။
                    {
                        // A null serial gets its own branch ahead of the Length test below, which
                        // would throw on null text.
                        await DisplayAlert(WaLoan, Guarantor1 + NRC + lblNrcSerial.Text + PleaseFill, OK);
                    }
                    else if (txtNrcNo.Text.Length < 6) //Guarantor 1 ၏ NRC အမှတ် 6 လုံး ရွေးချယ်ပါ။
                    {
                        // Only the minimum of six characters is enforced here; there is no upper
                        // length check. Text of six or more characters passes and is copied into
                        // the NRC string as entered.
                        await DisplayAlert(WaLoan, Guarantor1 + " " + NRC + lblNrcSerial.Text + " " + nrcTotalNo, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedHighestEduIndex == -1) //ပင်ရင်းမြင့်ဆုံး ပညာရည် အဆင့်အတန်းကို ရွေးချယ်ပါ။
                    {
                        await DisplayAlert(WaLoan, Guarantor1 + lblHighestEdu.Text + PleaseFill, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedHouseOwnershipIndex == -1) //နေထိုင်သည့်အိမ်ပိုင်ဆိုင်မှုကို ရွေးချယ်ပါ။
                    {
                        await DisplayAlert(WaLoan, Guarantor1 + lblHouseOwnership.Text + PleaseFill, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedHomeTypeIndex == -1) //ယခုနေထိုင်သည့်အိမ်အမျိုးအစားကို ရွေးချယ်ပါ။
                    {
                        await DisplayAlert(WaLoan, Guarantor1 + lblHomeType.Text + PleaseFill, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedState == null) //Guarantor 1 ၏ လက်ရှိတိုင်းဒေသကြီးကို ရွေးချယ်ပါ။
                    {
                        // The current state and township are object selections, checked for null
                        // rather than by index. Their state_name and township_name are read later
                        // to build the address.
                        await DisplayAlert(WaLoan, Guarantor1 + Current + pickerState.Title + PleaseFill, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedTownship == null) //Guarantor 1 ၏ လက်ရှိမြို့နယ် ကို ရွေးချယ်ပါ။
                    {
                        await DisplayAlert(WaLoan, Guarantor1 + Current + pickerTownship.Title + PleaseFill, OK);
                    }
                    else if (txtAddress.Text == null || txtAddress.Text.Trim() == "") //Guarantor 1 ၏ လက်ရှိလိပ်စာ ကို ဖြည့်ပါ။
                    {
                        await DisplayAlert(WaLoan, Guarantor1 + Current + txtAddress.Placeholder + PleaseFill, OK);
                    }
                    else if (txtGuarantor1Relationship.Text == null || txtGuarantor1Relationship.Text.Trim() == "") //Guarantor 1 ၏ တွဲဖက်မှု ကို ဖြည့်ပါ။
                    {
                        // For each free-text box that also has a length rule, the blank check
                        // comes before the length check, so Length is never read on null text.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_RS, OK);
                    }
                    else if (txtGuarantor1Phone.Text == null || txtGuarantor1Phone.Text.Trim() == "") //Guarantor 1 ၏ ဖုန်း ကို ဖြည့်ပါ။
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_Phone, OK);
                    }
                    else if (txtGuarantor1Phone.Text.Length < i || txtGuarantor1Phone.Text.Length > k)
                    {
                        await DisplayAlert(WaLoan, Invalid_1st_Guarantor_Phone, OK);
                    }
                    else if (txtGuarantor1CompanyName.Text == null || txtGuarantor1CompanyName.Text.Trim() == "") //Guarantor 1 ၏ ကုမ္ပဏီအမည် ကို ဖြည့်ပါ။
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_CompanyName, OK);
                    }
                    else if (txtGuarantor1CompanyType.Text == null || txtGuarantor1CompanyType.Text.Trim() == "") //Guarantor 1 ၏ ကုမ္ပများအမျိုးအစား ကို ဖြည့်ပါ။
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_CompanyType, OK);
                    }
                    else if ((txtGuarantor1Salary.Text == null || txtGuarantor1Salary.Text.Trim() == "") && PageList[PageNo].pagetype == 1) //Guarantor 1 ၏ လစာ ကို ဖြည့်ပါ။
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_Salary, OK);
                    }
                    else if (txtGuarantor1CompanyPhone.Text == null || txtGuarantor1CompanyPhone.Text.Trim() == "") //Guarantor 1 ၏ ကုမ္ပဏီ ဖုန်း ကို ဖြည့်ပါ။
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_CompanyPhone, OK);
                    }
                    else if (txtGuarantor1CompanyPhone.Text.Length < i || txtGuarantor1CompanyPhone.Text.Length > k)
                    {
                        await DisplayAlert(WaLoan, Invalid_1st_Guarantor_CompanyPhone, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedCompanyState == null) // ကုမ္ပဏီ တိုင်းဒေသကြီးကို ရွေးချယ်ပါ။
                    {
                        // The company state and township are object selections, checked for null.
                        // Their names are read later for the JobAddress text.
                        await DisplayAlert(WaLoan, lblCompanyInfo.Text + pickerGuarantorCompanyState.Title + PleaseFill, OK);
                    }
                    else if (LoanApplyGuarantorViewModel.SelectedCompanyTownship == null) // ကုမ္ပဏီ မြို့နယ် ကို ရွေးချယ်ပါ။
                    {
                        await DisplayAlert(WaLoan, lblCompanyInfo.Text + pickerGuarantorCompanyTownship.Title + PleaseFill, OK);
                    }
                    else if (txtGuarantorCompanyAddress.Text == null || txtGuarantorCompanyAddress.Text.Trim() == "") //ကုမ္ပဏီ လိပ်စာ ကို ဖြည့်ပါ။
                    {
                        await DisplayAlert(WaLoan, lblCompanyInfo.Text + txtGuarantorCompanyAddress.Placeholder + PleaseFill, OK);
                    }
                    else if (imgHouseHoldPath == null && PageList[PageNo].pagetype == 0) // အိမ်ထောင်စု မှတ်ပုံတင် ကို ရွေးချယ်ပါ။
                    {
                        // From here the required images depend on the page. Pagetype 0 requires
                        // the household image, 1 the Q testimonial, and 2 the BNK testimonial. The
                        // check is a null test on the matching path field.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_HouseHold, OK);
                    }
                    else if (imgQTestimonialPath == null && PageList[PageNo].pagetype == 1) // Q တရား မှတ်ပုံတင် ကို ရွေးချယ်ပါ။
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_Testimonial, OK);
                    }
                    else if (imgBNKTestimonialPath == null && PageList[PageNo].pagetype == 2) 
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_BNKTestimonial, OK);
                    }
                    else if (imgNRCFrontPath == null) // NRC မှတ်ပုံတင် ရှေ့ ကို ရွေးချယ်ပါ။
                    {
                        // The NRC front and back images are required on every page type.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_NrcFront, OK);
                    }
                    else if (imgNRCBackPath == null) // NRC မှတ်ပုံတင် နောက် ကို ရွေးချယ်ပါ။
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_NrcBack, OK);
                    }
                    else if (imgEmpCardFrontPath == null && PageList[PageNo].pagetype == 1) // ဝန်ထမ်းကတ် ရှေ့ ကို ရွေးချယ်ပါ။
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_ECardFront, OK);
                    }
                    else if (imgEmpCardFrontPath == null && PageList[PageNo].pagetype == 2) // ဝန်ထမ်းကတ် ရှေ့ ကို ရွေးချယ်ပါ။
                    {
                        // On pagetype 2 a missing front image gets a different alert depending on
                        // loanType. For loanType 2 the alert is Fill_1st_Guarantor_HouseOwner. For
                        // 0 and every other value it is the employee-card front message.
                        if(loanType == 0)
                        {
                            await DisplayAlert(WaLoan, Fill_1st_Guarantor_ECardFront, OK);
                        }else if(loanType == 2)
                        {
                            await DisplayAlert(WaLoan, Fill_1st_Guarantor_HouseOwner, OK);
                        }
                        else
                        {
                            await DisplayAlert(WaLoan, Fill_1st_Guarantor_ECardFront, OK);
                        }

                    }
                    else if (imgEmpCardBackPath == null && PageList[PageNo].pagetype == 1) // ဝန်ထမ်းကတ် နောက် ကို ရွေးချယ်ပါ။
                    {
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_ECardBack, OK);
                    }
                    else if (imgEmpCardBackPath == null && PageList[PageNo].pagetype == 2) // ဝန်ထမ်းကတ် နောက် ကို ရွေးချယ်ပါ။
                    {
                        // Mirrors the front-image branch for a missing back image on pagetype 2.
                        // For loanType 2 the alert is Fill_1st_Guarantor_BusinessOwner; for any
                        // other value it is the employee-card back message.
                        if (loanType == 0)
                        {
                            await DisplayAlert(WaLoan, Fill_1st_Guarantor_ECardBack, OK);
                        } else if (loanType == 2)
                        {
                            await DisplayAlert(WaLoan, Fill_1st_Guarantor_BusinessOwner, OK);
                        }
                        else
                        {
                            await DisplayAlert(WaLoan, Fill_1st_Guarantor_ECardBack, OK);
                        }
                    }
                    else if (imgPayslipPath == null && (PageList[PageNo].pagetype == 1 || (PageList[PageNo].pagetype == 2 && loanType == 0))) // Payslip ကို ရွေးချယ်ပါ။
                    {
                        // A payslip is required on pagetype 1, and on pagetype 2 only when
                        // loanType is 0. Pagetype 0, and pagetype 2 with any other loanType, pass
                        // without one. This matches where PayslipName and PayslipPath are written
                        // below.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_Payslip, OK);
                    }
                    else if (imgNRCSelfiePath == null && PageList[PageNo].pagetype == 1)
                    {
                        // The NRC selfie is required only for pagetype 1, the only branch that
                        // writes NRCSelfieName and NRCSelfiePath.
                        await DisplayAlert(WaLoan, Fill_1st_Guarantor_NRCSelfie, OK);
                    }
                    else
                    {
                        // The guarantor record is built as a new JObject on each successful pass.
                        // Every key is then written with an add-or-replace pattern. This keeps a
                        // key from being added twice, which JObject.Add rejects with an exception.
                        var OutputJsonObj = new JObject();

                        // The name and father name were both required to be non-blank above, so
                        // the values written here are never null or blank.
                        if (OutputJsonObj["Name"] == null) // name
                        {
                            // Free text is stored as typed when isZawGyi equals "unicode". For any
                            // other value it first goes through Converter.ZG2Uni. The same choice
                            // applies to each converted field below, including both phone numbers
                            // and the salary.
                            OutputJsonObj.Add("Name", (isZawGyi == "unicode") ? txtGuarantor1Name.Text : Converter.ZG2Uni(txtGuarantor1Name.Text));
                        }
                        else
                        {
                            OutputJsonObj["Name"] = (isZawGyi == "unicode") ? txtGuarantor1Name.Text : Converter.ZG2Uni(txtGuarantor1Name.Text);
                        }

                        if (OutputJsonObj["FatherName"] == null) // father name
                        {
                            OutputJsonObj.Add("FatherName", (isZawGyi == "unicode") ? txtGuarantor1FatherName.Text : Converter.ZG2Uni(txtGuarantor1FatherName.Text));
                        }
                        else
                        {
                            OutputJsonObj["FatherName"] = (isZawGyi == "unicode") ? txtGuarantor1FatherName.Text : Converter.ZG2Uni(txtGuarantor1FatherName.Text);
                        }

                        if (txtGuarantor1SpouseName.Text == "" || txtGuarantor1SpouseName.Text == null) // spouse name
                        {
                            // The spouse name is optional and is not checked above. A null or
                            // empty box is stored as an empty string through the indexer, and
                            // every branch here sets SpouseName, so the key is always present in
                            // the output.
                            OutputJsonObj["SpouseName"] = Convert.ToString("");
                        }
                        else if (OutputJsonObj["SpouseName"] == null)
                        {
                            OutputJsonObj.Add("SpouseName", (isZawGyi == "unicode") ? txtGuarantor1SpouseName.Text : Converter.ZG2Uni(txtGuarantor1SpouseName.Text));
                        }
                        else
                        {
                            OutputJsonObj["SpouseName"] = (isZawGyi == "unicode") ? txtGuarantor1SpouseName.Text : Converter.ZG2Uni(txtGuarantor1SpouseName.Text);
                        }

                        if (LoanApplyGuarantorViewModel.SelectedNrcStatusIndex == 0)
                        {
                            // Maps NRC status picker indexes 0 to 5 onto six TextResources strings
                            // and holds the result in the page field NrcStatus. The check above
                            // has already ruled out -1.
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

                        // The NRC is assembled as state number, slash, township code, status text
                        // and serial, with no separator around the status text. The state picker
                        // index is zero-based, so index 11 becomes "12". With township code T and
                        // serial 123456, the result is "12/" + T + NrcStatus + "123456".
                        string NrcFill = (LoanApplyGuarantorViewModel.SelectedNrcStateIndex + 1).ToString() + "/" + LoanApplyGuarantorViewModel.SelectedNrcTownship.nrc_township_code.ToString() + NrcStatus + txtNrcNo.Text;
                        if (OutputJsonObj["NRC"] == null) // nrc
                        {
                            OutputJsonObj.Add("NRC", NrcFill);
                        }
                        else
                        {
                            OutputJsonObj["NRC"] = NrcFill;
                        }

                        if (OutputJsonObj["Gender"] == null) // gender
                        {
                            // gender is a page field set outside this handler. It is stored as it
                            // stands, without the ZawGyi conversion.
                            OutputJsonObj.Add("Gender", gender);
                        }
                        else
                        {
                            OutputJsonObj["Gender"] = gender;
                        }

                        // Email is optional and is written as typed, without Converter.ZG2Uni. A
                        // null or empty box gives an empty string value.
                        if (txtEmail.Text == "" || txtEmail.Text == null) // email
                        {
                            if (OutputJsonObj["Email"] == null)
                            {
                                OutputJsonObj.Add("Email", string.Empty);
                            }
                            else
                            {
                                OutputJsonObj["Email"] = string.Empty;
                            }
                        }
                        else if (OutputJsonObj["Email"] == null)
                        {
                            OutputJsonObj.Add("Email", txtEmail.Text);
                        }

                        if (OutputJsonObj["DOB"] == null) // dob
                        {
                            // DOB is formatted with the "dd-MMM-yyyy" pattern under the current
                            // culture. For example, 5 March 1990 becomes "05-Mar-1990" in an
                            // English culture; the month abbreviation changes with the device
                            // culture.
                            OutputJsonObj.Add("DOB", dpkDateOfBirth.Date.ToString("dd-MMM-yyyy"));
                        }
                        else
                        {
                            OutputJsonObj["DOB"] = dpkDateOfBirth.Date.ToString("dd-MMM-yyyy");
                        }

                        if (OutputJsonObj["Education"] == null) // education
                        {
                            // Education, marital status, house ownership and house type are stored
                            // as zero-based picker indexes, not as the displayed text. Whatever
                            // reads them must map the numbers using the same item order as the
                            // pickers.
                            OutputJsonObj.Add("Education", LoanApplyGuarantorViewModel.SelectedHighestEduIndex);
                        }
                        else
                        {
                            OutputJsonObj["Education"] = LoanApplyGuarantorViewModel.SelectedHighestEduIndex;
                        }

                        if (OutputJsonObj["MaritalStatus"] == null) // maritalstatus
                        {
                            OutputJsonObj.Add("MaritalStatus", LoanApplyGuarantorViewModel.SelectedMaritalStatusIndex);
                        }
                        else
                        {
                            OutputJsonObj["MaritalStatus"] = LoanApplyGuarantorViewModel.SelectedMaritalStatusIndex;
                        }

                        if (OutputJsonObj["HouseOwn"] == null) // houseown
                        {
                            OutputJsonObj.Add("HouseOwn", LoanApplyGuarantorViewModel.SelectedHouseOwnershipIndex);
                        }
                        else
                        {
                            OutputJsonObj["HouseOwn"] = LoanApplyGuarantorViewModel.SelectedHouseOwnershipIndex;
                        }

                        if (OutputJsonObj["HouseType"] == null) // housetype
                        {
                            OutputJsonObj.Add("HouseType", LoanApplyGuarantorViewModel.SelectedHomeTypeIndex);
                        }
                        else
                        {
                            OutputJsonObj["HouseType"] = LoanApplyGuarantorViewModel.SelectedHomeTypeIndex;
                        }

                        if (OutputJsonObj["Address"] == null) // address
                        {
                            // The address joins the typed street text, the township name and the
                            // state name with the ၊ separator. For example, street A, township B
                            // and state C give "A၊B၊C". In the conversion case, each of the three
                            // parts is converted separately before joining.
                            OutputJsonObj.Add("Address", (isZawGyi == "unicode") ? txtAddress.Text + "၊" + LoanApplyGuarantorViewModel.SelectedTownship.township_name + "၊" + LoanApplyGuarantorViewModel.SelectedState.state_name : Converter.ZG2Uni(txtAddress.Text) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedTownship.township_name) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedState.state_name));
                        }
                        else
                        {
                            OutputJsonObj["Address"] = (isZawGyi == "unicode") ? txtAddress.Text + "၊" + LoanApplyGuarantorViewModel.SelectedTownship.township_name + "၊" + LoanApplyGuarantorViewModel.SelectedState.state_name : Converter.ZG2Uni(txtAddress.Text) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedTownship.township_name) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedState.state_name);
                        }

                        if (OutputJsonObj["Relation"] == null) // relation
                        {
                            // Relationship and the personal phone take the same ZawGyi choice as
                            // the name fields.
                            OutputJsonObj.Add("Relation", (isZawGyi == "unicode") ? txtGuarantor1Relationship.Text : Converter.ZG2Uni(txtGuarantor1Relationship.Text));
                        }
                        else
                        {
                            OutputJsonObj["Relation"] = (isZawGyi == "unicode") ? txtGuarantor1Relationship.Text : Converter.ZG2Uni(txtGuarantor1Relationship.Text);
                        }

                        if (OutputJsonObj["Phone"] == null) // phone
                        {
                            OutputJsonObj.Add("Phone", (isZawGyi == "unicode") ? txtGuarantor1Phone.Text : Converter.ZG2Uni(txtGuarantor1Phone.Text));
                        }
                        else
                        {
                            OutputJsonObj["Phone"] = (isZawGyi == "unicode") ? txtGuarantor1Phone.Text : Converter.ZG2Uni(txtGuarantor1Phone.Text);
                        }

                        if (OutputJsonObj["JobName"] == null) // jobname
                        {
                            // JobName takes the company name box and JobPosition takes the company
                            // type box.
                            OutputJsonObj.Add("JobName", (isZawGyi == "unicode") ? txtGuarantor1CompanyName.Text : Converter.ZG2Uni(txtGuarantor1CompanyName.Text));
                        }
                        else
                        {
                            OutputJsonObj["JobName"] = (isZawGyi == "unicode") ? txtGuarantor1CompanyName.Text : Converter.ZG2Uni(txtGuarantor1CompanyName.Text);
                        }

                        if (OutputJsonObj["JobPosition"] == null) // jobposition
                        {
                            OutputJsonObj.Add("JobPosition", (isZawGyi == "unicode") ? txtGuarantor1CompanyType.Text : Converter.ZG2Uni(txtGuarantor1CompanyType.Text));
                        }
                        else
                        {
                            OutputJsonObj["JobPosition"] = (isZawGyi == "unicode") ? txtGuarantor1CompanyType.Text : Converter.ZG2Uni(txtGuarantor1CompanyType.Text);
                        }

                        // Document fields are written per page type, in step with the image checks
                        // above. Pagetype 1 writes salary plus the Q testimonial, employee card,
                        // payslip and NRC selfie entries. Pagetype 2 writes the payslip (loanType
                        // 0 only), BNK testimonial and employee card entries. Every other pagetype
                        // writes the household image entries.
                        if (PageList[PageNo].pagetype == 1) // Salary
                        {
                            if (OutputJsonObj["Salary"] == null) // salary
                            {
                                // Salary is stored as a string, not parsed as a number, and takes
                                // the same ZawGyi choice as the other text.
                                OutputJsonObj.Add("Salary", (isZawGyi == "unicode") ? txtGuarantor1Salary.Text : Converter.ZG2Uni(txtGuarantor1Salary.Text));
                            }
                            else
                            {
                                OutputJsonObj["Salary"] = (isZawGyi == "unicode") ? txtGuarantor1Salary.Text : Converter.ZG2Uni(txtGuarantor1Salary.Text);
                            }

                            if (OutputJsonObj["QTestimonialName"] == null) // qtestimonialname
                            {
                                // Each image is recorded twice, as a name (imgXName) and a path
                                // (imgXPath). Only the path fields were checked above; the names
                                // are copied as they are.
                                OutputJsonObj.Add("QTestimonialName", imgQTestimonialName);
                            }
                            else
                            {
                                OutputJsonObj["QTestimonialName"] = imgQTestimonialName;
                            }

                            if (OutputJsonObj["EmpCardFrontName"] == null) // empcardfrontname
                            {
                                OutputJsonObj.Add("EmpCardFrontName", imgEmpCardFrontName);
                            }
                            else
                            {
                                OutputJsonObj["EmpCardFrontName"] = imgEmpCardFrontName;
                            }

                            if (OutputJsonObj["EmpCardBackName"] == null) // empcardbackname
                            {
                                OutputJsonObj.Add("EmpCardBackName", imgEmpCardBackName);
                            }
                            else
                            {
                                OutputJsonObj["EmpCardBackName"] = imgEmpCardBackName;
                            }

                            if (OutputJsonObj["PayslipName"] == null) // payslipname
                            {
                                OutputJsonObj.Add("PayslipName", imgPayslipName);
                            }
                            else
                            {
                                OutputJsonObj["PayslipName"] = imgPayslipName;
                            }
                            if (OutputJsonObj["NRCSelfieName"] == null) // nrcselfiename
                            {
                                OutputJsonObj.Add("NRCSelfieName", imgNRCSelfieName);
                            }
                            else
                            {
                                OutputJsonObj["NRCSelfieName"] = imgNRCSelfieName;
                            }

                            if (OutputJsonObj["QTestimonialPath"] == null) // qtestimonialpath
                            {
                                OutputJsonObj.Add("QTestimonialPath", imgQTestimonialPath);
                            }
                            else
                            {
                                OutputJsonObj["QTestimonialPath"] = imgQTestimonialPath;
                            }

                            if (OutputJsonObj["EmpCardFrontPath"] == null) // empcardfrontpath
                            {
                                OutputJsonObj.Add("EmpCardFrontPath", imgEmpCardFrontPath);
                            }
                            else
                            {
                                OutputJsonObj["EmpCardFrontPath"] = imgEmpCardFrontPath;
                            }

                            if (OutputJsonObj["EmpCardBackPath"] == null) // empcardbackpath
                            {
                                OutputJsonObj.Add("EmpCardBackPath", imgEmpCardBackPath);
                            }
                            else
                            {
                                OutputJsonObj["EmpCardBackPath"] = imgEmpCardBackPath;
                            }

                            if (OutputJsonObj["PayslipPath"] == null) // payslippath
                            {
                                OutputJsonObj.Add("PayslipPath", imgPayslipPath);
                            }
                            else
                            {
                                OutputJsonObj["PayslipPath"] = imgPayslipPath;
                            }

                            if (OutputJsonObj["NRCSelfiePath"] == null) // nrcselfiepath
                            {
                                OutputJsonObj.Add("NRCSelfiePath", imgNRCSelfiePath);
                            }
                            else
                            {
                                OutputJsonObj["NRCSelfiePath"] = imgNRCSelfiePath;
                            }
                        }
                        else if(PageList[PageNo].pagetype == 2)
                        {
                            //Payslip,EmpcardFront,Empcard Back
                            if(loanType == 0)
                            {
                                // On a pagetype 2 page, loanType 0 is the only case that required
                                // a payslip above, so only it writes the payslip keys.
                                if (OutputJsonObj["PayslipName"] == null) // payslipname
                                {
                                    OutputJsonObj.Add("PayslipName", imgPayslipName);
                                }
                                else
                                {
                                    OutputJsonObj["PayslipName"] = imgPayslipName;
                                }

                                if (OutputJsonObj["PayslipPath"] == null) // payslippath
                                {
                                    OutputJsonObj.Add("PayslipPath", imgPayslipPath);
                                }
                                else
                                {
                                    OutputJsonObj["PayslipPath"] = imgPayslipPath;
                                }
                            }
                            
                            if (OutputJsonObj["BNKTestimonialName"] == null) // bnktestimonialname
                            {
                                // The BNK testimonial and both employee-card images are written
                                // for every loanType on pagetype 2. This includes loanType 2,
                                // where the alerts above used house-owner and business-owner
                                // wording; the values still come from the imgEmpCard fields.
                                OutputJsonObj.Add("BNKTestimonialName", imgBNKTestimonialName);
                            }
                            else
                            {
                                OutputJsonObj["BNKTestimonialName"] = imgBNKTestimonialName;
                            }
                            if (OutputJsonObj["EmpCardFrontName"] == null) // empcardfrontname
                            {
                                OutputJsonObj.Add("EmpCardFrontName", imgEmpCardFrontName);
                            }
                            else
                            {
                                OutputJsonObj["EmpCardFrontName"] = imgEmpCardFrontName;
                            }

                            if (OutputJsonObj["EmpCardBackName"] == null) // empcardbackname
                            {
                                OutputJsonObj.Add("EmpCardBackName", imgEmpCardBackName);
                            }
                            else
                            {
                                OutputJsonObj["EmpCardBackName"] = imgEmpCardBackName;
                            }

                            if (OutputJsonObj["BNKTestimonialPath"] == null) // bnktestimonialpath
                            {
                                OutputJsonObj.Add("BNKTestimonialPath", imgBNKTestimonialPath);
                            }
                            else
                            {
                                OutputJsonObj["BNKTestimonialPath"] = imgBNKTestimonialPath;
                            }

                            if (OutputJsonObj["EmpCardFrontPath"] == null) // empcardfrontpath
                            {
                                OutputJsonObj.Add("EmpCardFrontPath", imgEmpCardFrontPath);
                            }
                            else
                            {
                                OutputJsonObj["EmpCardFrontPath"] = imgEmpCardFrontPath;
                            }

                            if (OutputJsonObj["EmpCardBackPath"] == null) // empcardbackpath
                            {
                                OutputJsonObj.Add("EmpCardBackPath", imgEmpCardBackPath);
                            }
                            else
                            {
                                OutputJsonObj["EmpCardBackPath"] = imgEmpCardBackPath;
                            }
                        }
                        else
                        {
                            //Householdname , householdpath
                            if (OutputJsonObj["HouseHoldName"] == null) // household name
                            {
                                // Runs for every pagetype other than 1 and 2. The household image
                                // path was required above for pagetype 0.
                                OutputJsonObj.Add("HouseHoldName", imgHouseHoldName);
                            }
                            else
                            {
                                OutputJsonObj["HouseHoldName"] = imgHouseHoldName;
                            }

                            if (OutputJsonObj["HouseHoldPath"] == null) // household path
                            {
                                OutputJsonObj.Add("HouseHoldPath", imgHouseHoldPath);
                            }
                            else
                            {
                                OutputJsonObj["HouseHoldPath"] = imgHouseHoldPath;
                            }
                        }

                        
                        if (OutputJsonObj["JobAddress"] == null) // job address
                        {
                            // JobAddress is joined the same way as Address, from the company
                            // address box, the company township name and the company state name,
                            // separated by ၊.
                            OutputJsonObj.Add("JobAddress", (isZawGyi == "unicode") ? txtGuarantorCompanyAddress.Text + "၊" + LoanApplyGuarantorViewModel.SelectedCompanyTownship.township_name + "၊" + LoanApplyGuarantorViewModel.SelectedCompanyState.state_name : Converter.ZG2Uni(txtGuarantorCompanyAddress.Text) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedCompanyTownship.township_name) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedCompanyState.state_name));
                        }
                        else
                        {
                            OutputJsonObj["JobAddress"] = (isZawGyi == "unicode") ? txtGuarantorCompanyAddress.Text + "၊" + LoanApplyGuarantorViewModel.SelectedCompanyTownship.township_name + "၊" + LoanApplyGuarantorViewModel.SelectedCompanyState.state_name : Converter.ZG2Uni(txtGuarantorCompanyAddress.Text) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedCompanyTownship.township_name) + "၊" + Converter.ZG2Uni(LoanApplyGuarantorViewModel.SelectedCompanyState.state_name);
                        }

                        if (OutputJsonObj["JobPhoneNo"] == null) // job phone
                        {
                            // The company phone takes the ZawGyi choice like the personal phone.
                            OutputJsonObj.Add("JobPhoneNo", (isZawGyi == "unicode") ? txtGuarantor1CompanyPhone.Text : Converter.ZG2Uni(txtGuarantor1CompanyPhone.Text));
                        }
                        else
                        {
                            OutputJsonObj["JobPhoneNo"] = (isZawGyi == "unicode") ? txtGuarantor1CompanyPhone.Text : Converter.ZG2Uni(txtGuarantor1CompanyPhone.Text);
                        }

                        if (OutputJsonObj["NRCFrontName"] == null) // nrcfrontname
                        {
                            // The NRC front and back names and paths are written for every page
                            // type, matching the NRC image checks above, which apply to all pages.
                            OutputJsonObj.Add("NRCFrontName", imgNRCFrontName);
                        }
                        else
                        {
                            OutputJsonObj["NRCFrontName"] = imgNRCFrontName;
                        }

                        if (OutputJsonObj["NRCBackName"] == null) // nrcbackname
                        {
                            OutputJsonObj.Add("NRCBackName", imgNRCBackName);
                        }
                        else
                        {
                            OutputJsonObj["NRCBackName"] = imgNRCBackName;
                        }

                        if (OutputJsonObj["NRCFrontPath"] == null) // nrcfrontpath
                        {
                            OutputJsonObj.Add("NRCFrontPath", imgNRCFrontPath);
                        }
                        else
                        {
                            OutputJsonObj["NRCFrontPath"] = imgNRCFrontPath;
                        }

                        if (OutputJsonObj["NRCBackPath"] == null) // nrcbackpath
                        {
                            OutputJsonObj.Add("NRCBackPath", imgNRCBackPath);
                        }
                        else
                        {
                            OutputJsonObj["NRCBackPath"] = imgNRCBackPath;
                        }
                        //End Guarantor

                        if (objAllInfo["Guarantor2"] == null)
                        {
                            // The finished record is stored in objAllInfo under "Guarantor2",
                            // replacing any record already held under that key, so the shared
                            // object keeps a single entry for it.
                            objAllInfo.Add(new JProperty("Guarantor2", OutputJsonObj));
                        }
                        else
                        {
                            objAllInfo["Guarantor2"] = OutputJsonObj;
                        }

                        // PageDynamic gets this page's Navigation and is asked to open index
                        // PageNo + 1 of PageList, carrying objAllInfo forward with the new
                        // Guarantor2 entry. How the page at that index is chosen and shown is
                        // decided inside PageDynamic.
                        var PD = new PageDynamic(Navigation);
                        PD.NavigatePage(objAllInfo, PageList, PageNo + 1);
                    }

                    // Reached both after an alert and after navigation has been started, so the
                    // button and spinner are restored on both paths.
                    btnNext.IsEnabled = true;
                    Loading.IsVisible = false;
                }
                catch (Exception ex)
                {
                    btnNext.IsEnabled = true;
                    Loading.IsVisible = false;
                    // Any exception in the checks, the JSON building or the navigation call only
                    // restores the button and spinner and writes the message to the console. The
                    // user sees no alert, and objAllInfo keeps whatever had already been written
                    // to it.
                    Console.WriteLine(ex.Message);
                }
            });
        }

    }
}
