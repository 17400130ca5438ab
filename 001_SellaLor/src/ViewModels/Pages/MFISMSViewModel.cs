/*
 * Forwards a page's account requests (login, registration, password recovery, OTP code checks and
 * a password check) to an SMS service and keeps each reply in a public string field. Every Execute
 * method works the same way. It returns at once if IsBusy is set. Otherwise it sets IsBusy, clears
 * its result field, awaits one _DataClient call, stores the reply and clears IsBusy in finally.
 * Nothing is returned, so a caller awaits the method and then reads LoginStatus, RegisterStatus,
 * ForgetPasswordStatus, otpresult, pwresult or regresult. All methods share the one IsBusy flag,
 * so only one request runs at a time per instance.
 */
using SellaLor.Models;
using SellaLor.Services.MFISMS;
using SellaLor.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using SellaLor.Services.ZALMENIXPendingList;
using Telerik.XamarinForms.DataControls.ListView;
using Newtonsoft.Json.Linq;
using SellaLor.Converters;

namespace SellaLor.ViewModels.Pages
{
    public class MFISMSViewModel : BaseViewModel
    {
        public ObservableCollection<MFIotp> mfiotp { get; set; }
        public string status { get; set; }

        public string LoadItemsCommand { get; set; }
        public Task Initialization { get; private set; }
        /// <summary>
        /// Resolved once per instance. If DependencyService has no registration for ISMSservice,
        /// Get returns null and a new SMSservice is used instead.
        /// </summary>
        public ISMSservice _DataClient = DependencyService.Get<ISMSservice>() ?? new SMSservice();
        public string LoginStatus = "";
        public string RegisterStatus = "";
        public string ForgetPasswordStatus = "";
        /// <summary>
        /// Shared by the three OTP check methods, so it holds the reply of whichever of them
        /// finished last.
        /// </summary>
        public string otpresult = "";
        public string pwresult = "";
        public string regresult = "";

        public MFISMSViewModel()
            : base(null)
        {
            Title = "Registration";
        }
        public async Task ExecuteLoginItemsCommand(MFIotp OTP)
        {
            // A call made while any other Execute method on this instance is running returns
            // immediately and leaves LoginStatus unchanged.
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                // Cleared before the await. If Login throws, the catch absorbs it and the caller
                // reads an empty string rather than a reply from an earlier call.
                LoginStatus = "";
                LoginStatus = await _DataClient.Login(OTP);

            }
            catch (Exception ex)
            {

            }
            finally
            {
                // Runs after success and failure alike, so the busy flag is released whenever the
                // awaited call ends.
                IsBusy = false;
            }
        }

        public async Task ExecuteRegisterItemsCommand(MFIotp OTP)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                RegisterStatus = "";
                RegisterStatus = await _DataClient.SMSProviderWithoutOTP(OTP);

            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }
        public async Task ExecuteForgetPasswordItemsCommand(MFIotp OTP)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                ForgetPasswordStatus = "";
                ForgetPasswordStatus = await _DataClient.ForgetPassword(OTP);

            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }


        public async Task ExecuteOTPChangePhoneCommand(int customerid, string passcode)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                otpresult = "";
                // The reply is cast to string. If the cast or the call throws, the catch absorbs
                // it and otpresult keeps the empty string set just above.
                otpresult = (string)await _DataClient.CheckOTPCodeChangePhone(customerid, passcode);

            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task ExecuteOTPCheckPhoneRegisterCommand(int customerid, string passcode)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                otpresult = "";
                otpresult = (string)await _DataClient.CheckOTPCodeCheckPhoneRegister(customerid, passcode);

            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task ExecuteOTPForgetPasswordCommand(int customerid, string passcode)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                otpresult = "";
                otpresult = (string)await _DataClient.CheckOTPCodeForgetPassword(customerid, passcode);

            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task ExecuteCheckPasswordCommand(int customerid, string password)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                pwresult = "";
                pwresult = (string)await _DataClient.CheckPassword(customerid, password);

            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }
        public async Task ExecuteRegisterCommandWithoutOTP(JObject UserInfo)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {

                regresult = "";
                // UserInfo is passed through unchanged. regresult stays empty if the call throws.
                regresult = (string)await _DataClient.Register(UserInfo);

            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }

    }


}
