/*
 * Runs one check through the INewSMS service while the view model is built and keeps its string
 * reply.
 */
using SellaLor.Models;
using SellaLor.ViewModels.Base;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using SellaLor.Services.ZALMENIXPendingList;
using Telerik.XamarinForms.DataControls.ListView;
using Newtonsoft.Json.Linq;
using SellaLor.Services.MFISMS;

namespace SellaLor.ViewModels.Pages
{
    public class ZALMENIXPhoneChangeViewModel : BaseViewModel
    {
        public ObservableCollection<MFIotp> mfiotp { get; set; }
        public string status { get; set; }

        public string LoadItemsCommand { get; set; }
        public Task Initialization { get; private set; }
        public INewSMS _DataClient = DependencyService.Get<INewSMS>() ?? new NewSMS();


        public ZALMENIXPhoneChangeViewModel(MFIotp otp)
            : base(null)
        {

            // Because this runs in the constructor, the check happens once per instance, and
            // LoadItemsCommand holds its reply rather than a command.
            LoadItemsCommand = _DataClient.SMSChecker(otp);
        }


    }



}
