/*
 * Handles the employment step of the loan application. The Continue handler checks the employment
 * inputs, stores them as an EmployeeInfo object in the shared objAllInfo and moves to the next
 * dynamic page. The QR scan handler decides which branch Continue takes: a successful scan that is
 * not blacklisted hides stackQRdata and saves the raw scan text in qrResult, while a failed or
 * blacklisted scan shows stackQRdata again. Page fields such as salary, qrResult,
 * QRblackListStatus and objAllInfo carry state between the handlers. A camera photo helper and a
 * digits-only text filter support the form's inputs.
 */
using SellaLor.Converters;
using SellaLor.Models;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace SellaLor.Pages.LoanForm
{
    public partial class LoanApplyForm : ContentPage
    {
        /// <summary>
        /// Checks whichever employment section is showing, builds a new EmployeeInfo JObject from
        /// the inputs and moves to page PageNo + 1. Each failed check shows one alert and returns,
        /// so the user sees only the first problem found, in the order the checks are written.
        /// </summary>
        private async void btnContinueEmp_Clicked(object sender, EventArgs e)
        {
            // The whole body runs as the delegate handed to App.ExecuteIfConnected.
            await App.ExecuteIfConnected(async () =>
            {
                try
                {
                    // Disabling the button stops a second tap from starting another round of
                    // checks and navigation while alerts are awaited. The finally block re-enables
                    // it on every exit, including the early returns after alerts.
                    btnNext1.IsEnabled = false;
                    // An empty box counts as 0. Non-numeric or out-of-range text makes
                    // Convert.ToInt64 throw, and the catch only logs it, so salary keeps whatever
                    // value it held before this tap.
                    try
                    {
                        if (txtSalary.Text == null || txtSalary.Text == "")
                        {
                            salary = 0;
                        }
                        else
                        {
                            salary = Convert.ToInt64(txtSalary.Text);
                        }
                    }
                    catch (Exception exc) { Console.WriteLine(exc.Message); }
                    // Collects any error text for the eligible-file attachments. It only blocks
                    // continuing when LoanEligibleModel has entries, as the checks further down
                    // show.
                    string errClassCollateral = checkEligibleFile();
                    string msg = "";
                    msg = errClassCollateral;
                    // The scan handler hides stackQRdata after a valid scan, so a visible stack
                    // means no usable QR code. This branch checks the manually typed company
                    // details, and the else branch handles the scanned case.
                    if (stackQRdata.IsVisible) //NC
                    {
                        if (txtCompanyName.Text == null || txtCompanyName.Text.Trim() == "")
                        {
                            await DisplayAlert(Waloan, FillCompanyName, OK);
                            return;
                        }
                        else
                        {
                            // A company name that is filled in is still refused when NCFlag is 1
                            // and newCompanyflag is true.
                            if (NCFlag == 1 && newCompanyflag == true)
                            {
                                await DisplayAlert(Waloan, InvalidCompanyName, OK);
                                return;
                            }
                        }

                        // blackListStatus covers the manually entered company. The scanned branch
                        // uses QRblackListStatus, which is set by the scan handler.
                        if (blackListStatus)
                        {
                            await DisplayAlert(Waloan, InvalidBlackListStatus, OK);
                            return;
                        }
                        if (txtEnrollNo.Text == null || txtEnrollNo.Text.Trim() == "")
                        {
                            await DisplayAlert(Waloan, FillEnrollNo, OK);
                            return;
                        }
                        // Today and any future date both fail; only a join date strictly before
                        // today's date passes.
                        if (txtDateOfJoin.Date >= DateTime.Now.Date)
                        {
                            await DisplayAlert(Waloan, InvalidDOJ, OK);
                            return;
                        }
                        if (txtSalary.Text == null || txtSalary.Text.Trim() == "")
                        {
                            await DisplayAlert(Waloan, FillSalary, OK);
                            return;
                        }
                        // Uses the salary parsed at the top of the handler. For example, salary
                        // 300000 with min_income 500000 is refused, while 500000 passes because
                        // the test is strictly less-than.
                        if (salary < loanRuleData.min_income)
                        {
                            await DisplayAlert(Waloan, SalaryNotCompatible, OK);
                            return;
                        }
                        if (txtCurrentDesignation.Text == null || txtCurrentDesignation.Text.Trim() == "")
                        {
                            await DisplayAlert(Waloan, FillCurrentDesignation, OK);
                            return;
                        }
                        // The selected state and township are read below for their names and IDs,
                        // so these null checks must stay ahead of the JSON building.
                        if (LoanApplyFormViewModel.SelectedState == null)
                        {
                            await DisplayAlert(Waloan, Your + Current + pickerState.Title + Please_fill, OK);
                            return;
                        }
                        if (LoanApplyFormViewModel.SelectedTownship == null)
                        {
                            await DisplayAlert(Waloan, Your + Current + pickerTownship.Title + Please_fill, OK);
                            return;
                        }
                        if (txtCompanyAddress.Text == null || txtCompanyAddress.Text.Trim() == "")
                        {
                            await DisplayAlert(Waloan, FillCompanyAddress, OK);
                            return;
                        }
                        // Attachment errors only block when eligible-file rules exist. With an
                        // empty LoanEligibleModel, any text from checkEligibleFile is ignored.
                        if (LoanApplyFormViewModel.LoanEligibleModel.Count > 0 && errClassCollateral != "")
                        {
                            await DisplayAlert(Waloan, msg, OK);
                            return;
                        }
                        else
                        {
                            // The object is created on each tap, so EmployeeInfo carries only the
                            // values written in this pass.
                            JObject objCollateral = new JObject();

                            // An empty verificationID is sent as "-1"; any other value passes
                            // through unchanged.
                            if (objCollateral["CompanyVerificationID"] == null)
                                objCollateral.Add("CompanyVerificationID", verificationID != "" ? verificationID : "-1");
                            else
                                objCollateral["CompanyVerificationID"] = verificationID != "" ? verificationID : "-1";

                            // qrResult is whatever the scan handler last stored. A later malformed
                            // or blacklisted scan does not clear it.
                            if (objCollateral["QRresult"] == null)
                                objCollateral.Add("QRresult", qrResult);
                            else
                                objCollateral["QRresult"] = qrResult;

                            // DOE is the join date as four-digit year, month and day.
                            // PayslipPeriod below is the current month as two-digit month, dash
                            // and four-digit year, read from the device clock at the moment of the
                            // tap.
                            if (objCollateral["DOE"] == null)
                                objCollateral.Add("DOE", txtDateOfJoin.Date.ToString("yyyy-MM-dd"));
                            else
                                objCollateral["DOE"] = txtDateOfJoin.Date.ToString("yyyy-MM-dd");

                            if (objCollateral["PayslipPeriod"] == null)
                                objCollateral.Add("PayslipPeriod", DateTime.Now.ToString("MM-yyyy"));
                            else
                                objCollateral["PayslipPeriod"] = DateTime.Now.ToString("MM-yyyy");

                            // _eligibleFileListData is attached as it stands, next to the text
                            // fields.
                            if (objCollateral["eligibleFiles"] == null)
                                objCollateral.Add("eligibleFiles", _eligibleFileListData);
                            else
                                objCollateral["eligibleFiles"] = _eligibleFileListData;

                            if (objCollateral["EnrollNumber"] == null)
                                objCollateral.Add("EnrollNumber", txtEnrollNo.Text);
                            else
                                objCollateral["EnrollNumber"] = txtEnrollNo.Text;

                            // Salary goes out as the raw box text, not as the parsed long value.
                            if (objCollateral["Salary"] == null)
                                objCollateral.Add("Salary", txtSalary.Text);
                            else
                                objCollateral["Salary"] = txtSalary.Text;

                            if (objCollateral["State"] == null)
                                objCollateral.Add("State", LoanApplyFormViewModel.SelectedState.state_name.ToString());
                            else
                                objCollateral["State"] = LoanApplyFormViewModel.SelectedState.state_name.ToString();

                            if (objCollateral["StateID"] == null)
                                objCollateral.Add("StateID", LoanApplyFormViewModel.SelectedState.stateid);
                            else
                                objCollateral["StateID"] = LoanApplyFormViewModel.SelectedState.stateid;

                            if (objCollateral["TownShip"] == null)
                                objCollateral.Add("TownShip", LoanApplyFormViewModel.SelectedTownship.township_name.ToString());
                            else
                                objCollateral["TownShip"] = LoanApplyFormViewModel.SelectedTownship.township_name.ToString();

                            if (objCollateral["TownShipID"] == null)
                                objCollateral.Add("TownShipID", LoanApplyFormViewModel.SelectedTownship.townshipid);
                            else
                                objCollateral["TownShipID"] = LoanApplyFormViewModel.SelectedTownship.townshipid;

                            // When isZawGyi equals "unicode", the free-text fields are stored as
                            // typed. For any other value, they pass through Converter.ZG2Uni
                            // first.
                            if (isZawGyi == "unicode")
                            {
                                if (objCollateral["EmployeeName"] == null)
                                    objCollateral.Add("EmployeeName", employeeName);
                                else
                                    objCollateral["EmployeeName"] = employeeName;

                                if (objCollateral["CurrentDesignation"] == null)
                                    objCollateral.Add("CurrentDesignation", txtCurrentDesignation.Text);
                                else
                                    objCollateral["CurrentDesignation"] = txtCurrentDesignation.Text;

                                if (objCollateral["CompanyName"] == null)
                                    objCollateral.Add("CompanyName", txtCompanyName.Text);
                                else
                                    objCollateral["CompanyName"] = txtCompanyName.Text;

                                // The address is built from the typed street text, then the
                                // township name, then the state name. The parts are joined by the
                                // separator character in the literals and closed with the end mark
                                // shown.
                                if (objCollateral["CompanyAddress"] == null)
                                    objCollateral.Add("CompanyAddress", txtCompanyAddress.Text + "၊" + LoanApplyFormViewModel.SelectedTownship.township_name.ToString() + "၊" + LoanApplyFormViewModel.SelectedState.state_name.ToString() + "။");
                                else
                                    objCollateral["CompanyAddress"] = txtCompanyAddress.Text + "၊" + LoanApplyFormViewModel.SelectedTownship.township_name.ToString() + "၊" + LoanApplyFormViewModel.SelectedState.state_name.ToString() + "။";
                            }
                            else
                            {
                                if (objCollateral["EmployeeName"] == null)
                                    objCollateral.Add("EmployeeName", Converter.ZG2Uni(employeeName));
                                else
                                    objCollateral["EmployeeName"] = Converter.ZG2Uni(employeeName);

                                if (objCollateral["CurrentDesignation"] == null)
                                    objCollateral.Add("CurrentDesignation", Converter.ZG2Uni(txtCurrentDesignation.Text));
                                else
                                    objCollateral["CurrentDesignation"] = Converter.ZG2Uni(txtCurrentDesignation.Text);

                                if (objCollateral["CompanyName"] == null)
                                    objCollateral.Add("CompanyName", Converter.ZG2Uni(txtCompanyName.Text));
                                else
                                    objCollateral["CompanyName"] = Converter.ZG2Uni(txtCompanyName.Text);

                                // Here the whole joined address, separators included, goes through
                                // the conversion as one string.
                                if (objCollateral["CompanyAddress"] == null)
                                    objCollateral.Add("CompanyAddress", Converter.ZG2Uni(txtCompanyAddress.Text + "၊" + LoanApplyFormViewModel.SelectedTownship.township_name.ToString() + "၊" + LoanApplyFormViewModel.SelectedState.state_name.ToString() + "။"));
                                else
                                    objCollateral["CompanyAddress"] = Converter.ZG2Uni(txtCompanyAddress.Text + "၊" + LoanApplyFormViewModel.SelectedTownship.township_name.ToString() + "၊" + LoanApplyFormViewModel.SelectedState.state_name.ToString() + "။");
                            }


                            // EmployeeInfo replaces any earlier value in objAllInfo, so tapping
                            // Continue again after coming back overwrites the section instead of
                            // adding a second one.
                            if (objAllInfo["EmployeeInfo"] == null)
                                objAllInfo.Add(new JProperty("EmployeeInfo", objCollateral));
                            else
                                objAllInfo["EmployeeInfo"] = objCollateral;

                            // Hands objAllInfo, PageList and the next page index to PageDynamic,
                            // which performs the move to the following step.
                            PageDynamic page = new PageDynamic(Navigation);
                            page.NavigatePage(objAllInfo, PageList, PageNo + 1);
                        }
                    }
                    else
                    {
                        // Scanned path: company name, enroll number, join date and salary are not
                        // checked here, and the blacklist flag comes from the match made during
                        // the scan.
                        if (QRblackListStatus)
                        {
                            await DisplayAlert(Waloan, InvalidBlackListStatus, OK);
                            return;
                        }

                        if (txtCurrentDesignation.Text == null || txtCurrentDesignation.Text == "")
                        {
                            await DisplayAlert(Waloan, FillCurrentDesignation, OK);
                            return;
                        }
                        if (LoanApplyFormViewModel.SelectedState == null)
                        {
                            await DisplayAlert(Waloan, Your + Current + pickerState.Title + Please_fill, OK);
                            return;
                        }
                        if (LoanApplyFormViewModel.SelectedTownship == null)
                        {
                            await DisplayAlert(Waloan, Your + Current + pickerTownship.Title + Please_fill, OK);
                            return;
                        }
                        if (txtCompanyAddress.Text == null || txtCompanyAddress.Text.Trim() == "")
                        {
                            await DisplayAlert(Waloan, FillCompanyAddress, OK);
                            return;
                        }
                        // Same rule as the manual branch: attachment errors only stop the flow
                        // when eligible-file rules are present.
                        if (LoanApplyFormViewModel.LoanEligibleModel.Count > 0 && errClassCollateral != "")
                        {
                            await DisplayAlert(Waloan, msg, OK);
                            return;
                        }
                        else
                        {
                            // Unlike the manual branch, this object carries MFIID from zalmenixId
                            // and optionId from loanRuleData. It sends verificationID without the
                            // "-1" substitution and writes empty strings for the company name,
                            // enroll number, salary and company address.
                            JObject objCollateral = new JObject();

                            if (objCollateral["MFIID"] == null)
                                objCollateral.Add("MFIID", zalmenixId);
                            else
                                objCollateral["MFIID"] = zalmenixId;

                            if (objCollateral["optionId"] == null)
                                objCollateral.Add("optionId", loanRuleData.option_id);
                            else
                                objCollateral["optionId"] = loanRuleData.option_id;

                            if (objCollateral["CompanyVerificationID"] == null)
                                objCollateral.Add("CompanyVerificationID", verificationID);
                            else
                                objCollateral["CompanyVerificationID"] = verificationID;

                            if (objCollateral["QRresult"] == null)
                                objCollateral.Add("QRresult", qrResult);
                            else
                                objCollateral["QRresult"] = qrResult;

                            if (objCollateral["CompanyName"] == null)
                                objCollateral.Add("CompanyName", "");
                            else
                                objCollateral["CompanyName"] = "";

                            if (objCollateral["EnrollNumber"] == null)
                                objCollateral.Add("EnrollNumber", "");
                            else
                                objCollateral["EnrollNumber"] = "";

                            if (objCollateral["Salary"] == null)
                                objCollateral.Add("Salary", "");
                            else
                                objCollateral["Salary"] = "";

                            if (objCollateral["State"] == null)
                                objCollateral.Add("State", LoanApplyFormViewModel.SelectedState.state_name.ToString());
                            else
                                objCollateral["State"] = LoanApplyFormViewModel.SelectedState.state_name.ToString();

                            if (objCollateral["StateID"] == null)
                                objCollateral.Add("StateID", LoanApplyFormViewModel.SelectedState.stateid);
                            else
                                objCollateral["StateID"] = LoanApplyFormViewModel.SelectedState.stateid;

                            if (objCollateral["TownShip"] == null)
                                objCollateral.Add("TownShip", LoanApplyFormViewModel.SelectedTownship.township_name.ToString());
                            else
                                objCollateral["TownShip"] = LoanApplyFormViewModel.SelectedTownship.township_name.ToString();

                            if (objCollateral["TownShipID"] == null)
                                objCollateral.Add("TownShipID", LoanApplyFormViewModel.SelectedTownship.townshipid);
                            else
                                objCollateral["TownShipID"] = LoanApplyFormViewModel.SelectedTownship.townshipid;

                            if (objCollateral["CompanyAddress"] == null)
                                objCollateral.Add("CompanyAddress", "");
                            else
                                objCollateral["CompanyAddress"] = "";

                            if (objCollateral["DOE"] == null)
                                objCollateral.Add("DOE", txtDateOfJoin.Date.ToString("yyyy-MM-dd"));
                            else
                                objCollateral["DOE"] = txtDateOfJoin.Date.ToString("yyyy-MM-dd");

                            // In this branch EmployeeName is stored unconverted, whatever the
                            // value of isZawGyi.
                            if (objCollateral["EmployeeName"] == null)
                                objCollateral.Add("EmployeeName", employeeName);
                            else
                                objCollateral["EmployeeName"] = employeeName;

                            if (objCollateral["PayslipPeriod"] == null)
                                objCollateral.Add("PayslipPeriod", DateTime.Now.ToString("MM-yyyy"));
                            else
                                objCollateral["PayslipPeriod"] = DateTime.Now.ToString("MM-yyyy");

                            if (objCollateral["eligibleFiles"] == null)
                                objCollateral.Add("eligibleFiles", _eligibleFileListData);
                            else
                                objCollateral["eligibleFiles"] = _eligibleFileListData;

                            // Only CurrentDesignation follows the isZawGyi choice in this branch.
                            if (isZawGyi == "unicode")
                            {
                                if (objCollateral["CurrentDesignation"] == null)
                                    objCollateral.Add("CurrentDesignation", txtCurrentDesignation.Text);
                                else
                                    objCollateral["CurrentDesignation"] = txtCurrentDesignation.Text;

                            }
                            else
                            {
                                if (objCollateral["CurrentDesignation"] == null)
                                    objCollateral.Add("CurrentDesignation", Converter.ZG2Uni(txtCurrentDesignation.Text));
                                else
                                    objCollateral["CurrentDesignation"] = Converter.ZG2Uni(txtCurrentDesignation.Text);
                            }



                            // Replaces any earlier EmployeeInfo, the same as in the manual branch.
                            if (objAllInfo["EmployeeInfo"] == null)
                                objAllInfo.Add(new JProperty("EmployeeInfo", objCollateral));
                            else
                                objAllInfo["EmployeeInfo"] = objCollateral;

                            PageDynamic page = new PageDynamic(Navigation);
                            page.NavigatePage(objAllInfo, PageList, PageNo + 1);
                        }
                    }
                }
                catch (Exception ewe)
                {
                    // Any exception inside the handler is only logged to the console. The step
                    // stops without an alert, and finally still re-enables the button.
                    Console.WriteLine(ewe.Message);
                }
                finally
                {
                    btnNext1.IsEnabled = true;
                }
            });
        }
        /// <summary>
        /// Opens a ZXing scanner page. Its result handler decides whether the scanned code replaces
        /// the manual company fields and sets the state that btnContinueEmp_Clicked reads.
        /// </summary>
        private async void btnScanQRcodeCamera_Clicked(object sender, EventArgs e)
        {

            try
            {
                // This empty layout is passed to the scanner page as its overlay content.
                StackLayout stackLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                scanPage = new ZXingScannerPage(new ZXing.Mobile.MobileBarcodeScanningOptions
                {
                    AutoRotate = true

                }, stackLayout);

                // Turning IsScanning off first stops the scanner from reporting more codes while
                // this one is handled. The UI changes and PopAsync calls are posted to the main
                // thread.
                scanPage.OnScanResult += (result) =>
                {
                    scanPage.IsScanning = false;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // For example, text "A|B" splits into two parts. A code is accepted only
                        // with at least two parts, where the first has exactly 10 characters and
                        // the second exactly 171; parts after the second are not checked.
                        string[] substr = result.Text.Split('|');
                        if (substr.Length > 1 && substr[0].Length == 10 && substr[1].Length == 171)
                        {
                            // Compares the first part with each CompanyVerificationID in _Company.
                            // QRblackListStatus changes only on a match, so when nothing matches
                            // it keeps its value from an earlier scan.
                            for (int i = 0; i < _Company.Count; i++)
                            {
                                if (_Company[i].CompanyVerificationID.Equals(substr[0]))
                                {
                                    QRblackListStatus = _Company[i].BlackListStatus;

                                    // Blacklisted company: the form goes back to manual entry,
                                    // with stackQRdata shown and the scan prompt and icon
                                    // restored. The scanner is popped before the alert, so the
                                    // alert appears on the form.
                                    if (QRblackListStatus)
                                    {
                                        txtQRstatus.Text = ScanQRCode;
                                        imgScanQRcodeCamera.Source = "qr_code_scan.png";
                                        stackQRdata.IsVisible = true;
                                        await Navigation.PopAsync();
                                        await DisplayAlert(Waloan, InvalidBlackListStatus, OK);
                                    }
                                }
                            }

                            // Accepted code: the full raw text is kept in qrResult and the manual
                            // section is hidden. Designation and address are cleared so they are
                            // entered again, and the status shows the already-scanned text.
                            if (QRblackListStatus == false)
                            {
                                qrResult = result.Text;
                                stackQRdata.IsVisible = false;
                                txtCurrentDesignation.Text = "";
                                txtCompanyAddress.Text = "";
                                imgScanQRcodeCamera.Source = "qrcodesample.png";
                                txtQRstatus.Text = AlreadyScannedQRCode;
                                await Navigation.PopAsync();
                            }
                        }
                        else
                        {
                            // Malformed code: the form returns to manual entry, the scanner closes
                            // and the wrong-code alert shows. qrResult is left as it was.
                            txtQRstatus.Text = ScanQRCode;
                            imgScanQRcodeCamera.Source = "qr_code_scan.png";
                            stackQRdata.IsVisible = true;
                            await Navigation.PopAsync();
                            await DisplayAlert(Waloan, WrongQRCode, OK);
                        }

                    });
                };

                // The page is pushed only after the result handler is attached, so the first
                // decoded code already reaches the handler.
                await Navigation.PushAsync(scanPage);
            }
            catch (Exception ex)
            {
                // Errors while building or pushing the scanner are only logged, and the form stays
                // as it was.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Takes a small photo with compression quality 60 using the device camera. Returns the
        /// MediaFile, or null when TakePhotoAsync yields no file.
        /// </summary>
        private async Task<MediaFile> TakeAttachFilePhoto()
        {            
            // Initialize must complete before TakePhotoAsync is called.
            await CrossMedia.Current.Initialize();
            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
            {
                PhotoSize = PhotoSize.Small,
                CompressionQuality = 60
            });
            if (file != null)
                return file;
            else
                return null;
        }

        /// <summary>
        /// Keeps an Editor digits-only by removing every other character; for example, "12a3"
        /// becomes "123". Setting Text raises TextChanged again with the cleaned value, which then
        /// matches and is left alone. A null NewTextValue makes Regex throw, and the empty catch
        /// swallows it.
        /// </summary>
        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The Editor text is rewritten only when a non-digit is present, so "123" passes
                // untouched. Empty text does not match the pattern and is replaced with an empty
                // string.
                if (!(System.Text.RegularExpressions.Regex.IsMatch(e.NewTextValue, "^[0-9]+$", RegexOptions.CultureInvariant)))
                {
                    (sender as Editor).Text = System.Text.RegularExpressions.Regex.Replace(e.NewTextValue, "[^0-9]", string.Empty);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
