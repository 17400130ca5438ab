/*
 * Supplies a command that opens the URL passed as its string parameter with Device.OpenUri; the
 * getter builds a new Command on every read.
 */
using System;
using System.Windows.Input;
using SellaLor.ViewModels.Base;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages
{
    public class ZALMENIXAboutViewModel : BaseViewModel
    {
        public ZALMENIXAboutViewModel()
            : base(null)
        {
        }

       public ICommand ClickCommand
        {
            get
            {
                return new Command<string>((url) =>
                {
                    
                    // A null or malformed url makes the Uri constructor throw.
                    Device.OpenUri(new Uri(url));
                });
            }

        }

        
    }
}
