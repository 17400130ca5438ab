/*
 * Exposes a menu-group list for binding and tracks a selected group.
 */
using SellaLor.Models.Local;
using SellaLor.ViewModels.Base;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages {
    public class ApplicationMenuListPageViewModel : ViewModelBase {

        private ApplicationMenuGroup selectedInfo;
        public ApplicationMenuGroup SelectedInfo {
            get {
                return selectedInfo;
            }
            set {
                // The change is raised only when the new value differs by !=, so setting the same
                // group again raises nothing.
                if (selectedInfo != value) {
                    selectedInfo = value;
                    OnPropertyChanged("SelectedInfo");
                }
            }
        }
        /// <summary>
        /// Reads ApplicationMenuInfoData.ApplicationMenuList on every access and holds no field of
        /// its own.
        /// </summary>
        public ObservableCollection<ApplicationMenuGroup> _ApplicationMenuList {
            get {
                return ApplicationMenuInfoData.ApplicationMenuList;
            }
        }
    }
}
