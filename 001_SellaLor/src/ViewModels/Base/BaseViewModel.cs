/*
 * Base view model that gives pages a Navigation, a Title, an Icon and an IsBusy flag. The last
 * three raise PropertyChanged through BindableBase, and only when their value changes.
 */
using Xamarin.Forms;

namespace SellaLor.ViewModels.Base
{
    public class BaseViewModel : BindableBase
    {
        public BaseViewModel()
        {
        }

        /// <summary>
        /// Pages pass their Navigation here; MFICViewListViewModel passes null.
        /// </summary>
        public BaseViewModel(INavigation navigation)
        {
            Navigation = navigation;
        }

        public INavigation Navigation { get; set; }

        /// <summary>
        /// Starts empty, not null, so a bound title shows nothing until it is set.
        /// </summary>
        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        string icon;
        public string Icon
        {
            get { return icon; }
            set { SetProperty(ref icon, value); }
        }

        bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }
    }

    // the name some view models use for the same base
    public class ViewModelBase : BaseViewModel
    {
    }
}
