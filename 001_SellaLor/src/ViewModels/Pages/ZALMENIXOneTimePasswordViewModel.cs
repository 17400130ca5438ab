/*
 * Runs one CheckOTP call for the given MFIotp when the view model is built. _DataClient falls back
 * to a new ZALMENIXOne_Time_PasswordService when DependencyService has none registered. The
 * constructor keeps the task in Initialization, and the string reply lands in LoadItemsCommand,
 * which stays null until that task completes.
 */
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.Services.ZALMENIXOne_Time_Password;
using SellaLor.Services.MockData;
using SellaLor.ViewModels.Base;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using static SellaLor.Util.GlobalFunction;

namespace SellaLor.ViewModels.Pages
{
    public class ZALMENIXOneTimePasswordViewModel : BaseViewModel
    {
        #region Variable
        public IMFIOne_Time_PasswordService _DataClient = DependencyService.Get<IMFIOne_Time_PasswordService>() ?? new ZALMENIXOne_Time_PasswordService();
        public string C = "";
        #region Observable Collection
        public ObservableCollection<MFIotp> mfiotp { get; set; }
        #endregion
        #endregion
        #region Property

        /// <summary>
        /// Resolved again on every read, so without a registered IMockOTP each access returns a new
        /// MockOTP.
        /// </summary>
        public IMockOTP DataStore => DependencyService.Get<IMockOTP>() ?? new MockOTP();
        #endregion
        public string LoadItemsCommand { get; set; }

        public Task Initialization { get; private set; }
        public ZALMENIXOneTimePasswordViewModel(MFIotp otp) : base(null)
        {
           
            mfiotp = new ObservableCollection<MFIotp>();
            Title = "Registration";
            Initialization = InitializeAsync(otp);

        }

        private async Task InitializeAsync(MFIotp otp)
        {
            // A failing CheckOTP call is not caught here, so its exception surfaces through the
            // Initialization task.
            LoadItemsCommand = await _DataClient.CheckOTP(otp);
        }

    }
}
