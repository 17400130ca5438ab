/*
 * Holds one integer choice, ListPick, for a Telerik data form; it starts at 33 and raises a change
 * notification only when a different value is set.
 */
using SellaLor.Models;
using SellaLor.Services;
using SellaLor.ViewModels.Base;
using Telerik.XamarinForms.Common.DataAnnotations;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Pages
{
	public class NRCViewModel : BaseViewModel
    {
        IMFIListService _DataClient;

        /// <summary>
        /// DisplayOptions puts the editor first, across two columns, and DataSourceKey ties it to
        /// the data form source keyed "ListPick".
        /// </summary>
        [DisplayOptions(Group = "", Position = 1, ColumnSpan = 2, Header = "ListPick", PlaceholderText = "list pick")]
        [DataSourceKey("ListPick")]
        public int ListPick
        {
            get => this.listPick;
            set
            {
                if (this.listPick != value)
                {
                    this.listPick = value;
                    this.OnPropertyChanged(nameof(ListPick));
                }

            }
        }
    

        private int listPick = 33;

        public NRCViewModel()
            : base(null)
        {
            
        }
    }
}
