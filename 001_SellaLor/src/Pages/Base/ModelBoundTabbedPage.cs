/*
 * Abstract base for tabbed pages bound to a BaseViewModel subtype. ViewModel gives typed reads of
 * the binding context and yields null when the context is another type. The new BindingContext
 * setter hides the base property, so only TViewModel values can be assigned through it.
 */
using Xamarin.Forms;
using SellaLor.ViewModels.Base;

namespace SellaLor.Pages.Base
{
    public abstract class ModelBoundTabbedPage<TViewModel> : TabbedPage
        where TViewModel : BaseViewModel
    {
        protected TViewModel ViewModel
        {
            get { return base.BindingContext as TViewModel; }
        }

        public new TViewModel BindingContext
        {
            set
            {
                base.BindingContext = value;
                OnPropertyChanged("BindingContext");
            }
        }

        protected ModelBoundTabbedPage()
        {

        }
    }
}
