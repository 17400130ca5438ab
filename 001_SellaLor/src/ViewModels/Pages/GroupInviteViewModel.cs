/*
 * Sends a group invitation through IJoinGroupService and keeps the service's answer in SMSResult,
 * toggling Visible around the call so that an activity indicator can be shown.
 */
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages
{
    public class GroupInviteViewModel : BaseViewModel
    {
        public ObservableCollection<CustomerGroupModel> CustomerGroupModelList { get; set; }
        private IJoinGroupService _DataClient;
        public CustomerGroupModel CustomerGroupModel { get; set; }
        public Command InviteGroupItemsCommand { get; set; }
        public GroupInviteModel SMSResult { get; set; }
        public string InvitedPhone;


        private bool visible;
        public bool Visible
        {
            get { return visible; }
            set { SetProperty(ref visible, value); }
        }

        public GroupInviteViewModel(GroupInviteModel groupInviteModel) : base(null) 
        {
            _DataClient = DependencyService.Get<IJoinGroupService>();
            CustomerGroupModel = new CustomerGroupModel();
            SMSResult = new GroupInviteModel();
            
            // The model passed to the constructor is captured by this lambda, so every run of the
            // command sends that same instance.
            InviteGroupItemsCommand = new Command(async () => await ExecuteInviteGroupItemsCommand(groupInviteModel));
            
        }


       private async Task ExecuteInviteGroupItemsCommand(GroupInviteModel inviteModel)
        {

            if (IsBusy)
                return;
            IsBusy = true;
            Visible = true;

            try
            {


               
               // SMSResult starts as an empty model and is replaced only when this call completes.
               // On an exception it keeps its earlier value, and the finally block still resets
               // Visible and IsBusy.
               SMSResult = await _DataClient.InviteGroup(inviteModel);
                

            }
            catch (Exception)
            {
                
                return;

            }
            finally
            {
                Visible = false;
                IsBusy = false;
               

            }
        }

       



    }

}
