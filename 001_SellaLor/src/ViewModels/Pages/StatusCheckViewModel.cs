/*
 * Checks an OTP status and registers a user through ISMSservice. The constructor runs StatusCheck
 * synchronously and keeps its result in status. ExecuteRegisterCommand posts the user info and
 * stores the returned text in resultStatus.
 */
using SellaLor.Models;
using SellaLor.Pages.ZALMENIX;
using SellaLor.Services.MFISMS;
using SellaLor.Util;
using SellaLor.ViewModels.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages
{
    public class StatusCheckViewModel: BaseViewModel
    {
        public ObservableCollection<MFIotp> mfiotp { get; set; }

        /// <summary>
        /// DependencyService.Get returns null when no implementation is registered, so a new
        /// SMSservice is used instead.
        /// </summary>
        public ISMSservice _DataClient = DependencyService.Get<ISMSservice>() ?? new SMSservice();

        public string status { get; set; }

        public string resultStatus = "";

        public Task Initialization { get; private set; }

        public StatusCheckViewModel(MFIotp otp)
            : base(null)
        {
            status = _DataClient.StatusCheck(otp);
        }

        public async Task ExecuteRegisterCommand(JObject UserInfo)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // Reset before the call, so a failed registration leaves it empty rather than
                // holding an earlier result.
                resultStatus = "";
                dynamic retOBJ = await _DataClient.Register(UserInfo);
                // The dynamic result is cast to string; any other type throws and is caught.
                resultStatus = (string)retOBJ;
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
